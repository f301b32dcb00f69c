/*
 * Drives the player's work on an IInteractable. Interact starts an interaction and picks the tool
 * animation from its result. Progress advances the current Target one step, wearing the tool used
 * or reporting low strength. Interact returns true while work continues, and Progress returns true
 * once the target reports Done.
 */
using System;
using UnityEngine;

public class PlayerInteracter : MonoBehaviour
{
    public IInteractable Target;

    [Header("References")] 
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private PlayerEquipment equipment;

    [SerializeField]
    private Player player;

    /// <summary>
    /// Done clears Target and returns false. Hits return true, and axe and pickaxe hits also
    /// trigger the attack animation and show that tool. Any other result, such as StrengthTooLow,
    /// throws.
    /// </summary>
    public bool Interact(IInteractable interactable)
    {
        switch (interactable.Interact())
        {
            case InteractionResult.Done:
                Target = null;
                return false;
            case InteractionResult.WeaponHit:
                return true;
            case InteractionResult.AxeHit:

                animator.SetTrigger("Attack");
                equipment.ShowAxe();
                return true;
            case InteractionResult.PickaxeHit:

                animator.SetTrigger("Attack");
                equipment.ShowPickAxe();
                return true;
        }

        throw new ArgumentOutOfRangeException();
    }

    public bool Progress()
    {
        // The value from Target.GetType() is compared with AxeHit and PickaxeHit to pick the tool;
        // Target must be set before calling.
        var interactionType = Target.GetType();
        var result = Target.AddProgress(player);

        if (result == InteractionResult.StrengthTooLow)
        {
            if (interactionType == InteractionResult.AxeHit)
            {
                player.WriteLine("Cutting strength too low!");
            }

            if (interactionType == InteractionResult.PickaxeHit)
            {
                player.WriteLine("Mining strength too low!");
            }
        }
        else
        {
            // Any result other than StrengthTooLow, Done included, wears the matching tool by one
            // durability point.
            if (interactionType == InteractionResult.AxeHit)
            {
                player.Equipment.DamageAxe(1);
            }

            if (interactionType == InteractionResult.PickaxeHit)
            {
                player.Equipment.DamagePick(1);
            }
        }

        if (result == InteractionResult.Done)
        {
            // Clears the pending attack trigger so a swing queued by an earlier hit doesn't play
            // after the target is finished.
            animator.ResetTrigger("Attack");
            return true;
        }

        return false;
    }
}
