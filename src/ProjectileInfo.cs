/*
 * Per-shot projectile data: effects, speed and damage set in the inspector, plus runtime fields
 * that are not serialized. Tick moves the shot along Direction at Speed per second. It then tests
 * for a hit on an enemy or on the player, depending on who fired it, and returns true when the
 * shot should end.
 */
using UnityEngine;

[System.Serializable]
public class ProjectileInfo {
    public ParticleGroup AttackParticle;
    public ParticleGroup ProjectileParticle;
    public ParticleGroup HitParticle;
    public AudioClipGroup AttackSound;
    public AudioClipGroup HitSound;
    public float Speed;
    public ShotType Type;
    public int Damage = 1;

    [System.NonSerialized]
    public Vector3 Direction;
    [System.NonSerialized]
    public Transform Transform;
    [System.NonSerialized]
    public bool ShotByPlayer;
    [System.NonSerialized]
    public ParticleSystem PS;
    [System.NonSerialized]
    public float TimeToLive;

    public Vector3 MovementDelta {
        get { return Speed * Direction * Time.deltaTime; }
    }

    //Returns true if hit something
    public bool Tick(EnemySystem enemySystem, Player player) {
        // The shot moves before the hit test, so hits are checked at the new position.
        Transform.position += MovementDelta;

        if (ShotByPlayer) {
            Enemy enemy = enemySystem.GetClosest(Transform.position, 0.5f);
            if (enemy != null) {
                HitParticle?.Play(Transform.position);
                HitSound?.Play(Transform.position);
                enemy.Hurt(Damage);
                return true;
            }
        } else {
            // A squared distance under 0.15 is a hit radius of about 0.39 units around the
            // player's center.
            float sqrDistance = Transform.position.SqrDistance(player.CenterPosition);
            if (sqrDistance < 0.15f) {
                HitParticle?.Play(Transform.position);
                HitSound?.Play(Transform.position);
                player.Hurt(Damage);
                return true;
            }
        }
        // Lifetime counts down only on frames without a hit. The shot ends once it drops below
        // zero.
        TimeToLive -= Time.deltaTime;
        return TimeToLive < 0;
    }

}
