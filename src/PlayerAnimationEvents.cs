/*
 * Receives animation events from the player's animator and forwards them to targeting, equipment
 * sprite swaps and footstep effects.
 */
using UnityEngine;

public class PlayerAnimationEvents : MonoBehaviour
{
    public PlayerTargeting Targeting;
    public PlayerEquipment Equipment;
    public Animator Animator;

    [Header("Sounds & Particle Effects")]
    public AudioClipGroup FootstepSound;
    public ParticleGroup FootstepParticle;

    public void HitFeedback()
    {
        Targeting.OnHitAnimation();
    }

    public void FootHitGround()
    {
        FootstepSound?.Play(transform.position);
        FootstepParticle?.Play(transform.position);
    }

    public void BowSprite(int i)
    {
        Equipment.SetWeaponIndex(i);
    }

    public void ResetSpeed()
    {
        // Restores normal playback after PlayerAttacking.Tick speeds the animator up for attack
        // speed.
        Animator.speed = 1;
    }
}
