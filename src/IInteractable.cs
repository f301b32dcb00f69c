using UnityEngine;

/// <summary>
/// A map object the player walks up to and works on: a resource, a crafting station or a quest
/// giver.
/// </summary>
public interface IInteractable
{
    Vector3 GetPosition();
    InteractionResult Interact();
    InteractionResult AddProgress(Player player);
    Object HighlightTarget();
    void AnimateFeedback();
    /// <summary>
    /// The kind of work this target takes, which decides the tool worn and the too-weak message.
    /// </summary>
    InteractionResult GetType();
}
