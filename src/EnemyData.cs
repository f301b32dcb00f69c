/*
 * Holds per-enemy-type tuning and drop tables read by Enemy: health, experience, attack and
 * movement values, respawn delay, animator and loot lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RareDrop
{
	public ItemType LootType;
	/// <summary>
	/// Percent chance per death, compared against a roll from 0 to 100.
	/// </summary>
	public float Chance;
}

[System.Serializable]
public class CommonDrop
{
	public ItemType LootType;
	/// <summary>
	/// The x-to-y count, inclusive at both ends.
	/// </summary>
	public Vector2Int MinMaxCount;
}

[CreateAssetMenu(menuName = "Game/EnemyData")]
public class EnemyData : ScriptableObject
{
	public int Level;
	public int KillExp;
	public int MaxHealth;
	public int RespawnSeconds;
	public float AttackRange;

	[Tooltip("100 = 1 attack/second")]
	public int AttackSpeed;
	public float MoveSpeed;

	public ProjectileInfo AttackInfo;
	public RuntimeAnimatorController AnimatorController;

	public List<RareDrop> RareLoot;
	public List<CommonDrop> CommonLoot;
}
