/*
 * World object that opens the crafting panel on interaction and removes recipe materials from the
 * inventory when a craft is paid for. Interact plays a sound, raises the open event with itself
 * and enables the hit feedback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Crafting2Station : MonoBehaviour, IInteractable {

    public Crafting2RecipyCollection RecipyCollection;

    [Header("Game Events")]
    public GameEvent OpenCrafting2Station;
    public GameEvent AddItemToInventory;

    public AudioClipGroup InteractSound;

    /// <summary>
    /// A station without a recipe collection disables itself, since the presenter reads that
    /// collection's name and items.
    /// </summary>
    void Start() {
        if (RecipyCollection == null) {
            gameObject.SetActive(false);
        }
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public InteractionResult Interact() {
        InteractSound?.Play();
        OpenCrafting2Station.Raise(this);
        AnimateFeedback();
        return InteractionResult.Done;
    }

    public InteractionResult AddProgress(Player player) {
        return InteractionResult.Done;
    }

    public Object HighlightTarget() {
        return GetComponent<SpriteRenderer>();
    }

    public void AnimateFeedback() {
        GetComponent<HitFeedback>().enabled = true;
    }

    InteractionResult IInteractable.GetType() {
        return InteractionResult.Done;
    }

    /// <summary>
    /// Each recipe cost is removed once with the multiplier applied. A null item pays nothing.
    /// </summary>
    public void PayResourceCost(ItemType item, int multiplier) {
        if (item == null) {
            return;
        }
        for (int i = 0; i < item.Crafting2Recipy.Count; i++) {
            ItemType.MaterialCost cost = item.Crafting2Recipy[i];
            Services.Inventory.Remove(cost, multiplier);
        }
    }
}
