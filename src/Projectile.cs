/*
 * Declares a component whose start and per-frame hooks do nothing.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
