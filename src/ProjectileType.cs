/*
 * Asset holding the prefab used for a projectile's visuals.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game/ProjectileType")]
public class ProjectileType : ScriptableObject {
    public GameObject VisualsPrefab;
}
