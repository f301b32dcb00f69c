/*
 * Drags an item icon from one inventory slot to another by following the pointer, tracking the
 * slot under it, and handing the source and target to the item on release. StartDragging fills in
 * the drag state and activates the object, OnDrag moves it and updates the target, and DropItem
 * ends the drag on end-drag or when no touches remain. An equipment panel that was opened
 * automatically for the drag is closed again on drop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class ItemDraggingHandler : MonoBehaviour, IDragHandler, IPointerEnterHandler, IEndDragHandler
{
    [Header("References")]
    [Tooltip("Must be attached to the canvas of the targeted graphics.")]
    [SerializeField] GraphicRaycaster raycaster;
    [SerializeField] Image itemImage;
    [SerializeField] EquipmentPresenter equipmentPresenter;

    Item draggedItem;
    ItemSlot targetedSlot;
    ItemSlot sourceSlot;

    /// <summary>
    /// Cleared and refilled on each drag event.
    /// </summary>
    List<RaycastResult> results = new List<RaycastResult>();

    /// <summary>
    /// Set only when StartDragging opened the equipment panel itself, so DropItem closes only a
    /// panel it opened.
    /// </summary>
    bool openedPanel;

    public void StartDragging(UnityEngine.Object source)
    {
        StartDragging(source as ItemSlot);
    }

    public void StartDragging(ItemSlot slot)
    {
        if(slot == null)
        {
            return;
        }

        transform.position = slot.transform.position;
        sourceSlot = slot;
        targetedSlot = null;
        draggedItem = slot.Content;
        // draggedItem is set before activation so OnEnable can show its icon; with a null item,
        // OnEnable switches the object off again.
        gameObject.SetActive(true);

        BankPresenter bankPanel = FindObjectOfType<BankPresenter>();
        if (draggedItem.Type.IsEquipment && !equipmentPresenter.IsOpen && !bankPanel.IsOpen)
        {
            openedPanel = true;
            
            equipmentPresenter.OpenPanel();
        }
    }

    void DropItem()
    {
        if (equipmentPresenter.IsOpen)
        {
            equipmentPresenter.SetFocus(null);
        }

        targetedSlot?.RemoveFocus();
        gameObject.SetActive(false);
        // targetedSlot is null when the pointer never passed over a slot; the item's Interact
        // handles that case.
        draggedItem.Interact(sourceSlot, targetedSlot);
        if (openedPanel)
        {
            equipmentPresenter.ClosePanel();
            openedPanel = false;
        }
    }

    void Update()
    {
        // Update runs only while the drag object is active, so lifting every finger ends the drag
        // even without an end-drag event.
        if(Input.touchCount == 0)
        {
            DropItem();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
        if (equipmentPresenter.IsOpen)
        {
            equipmentPresenter.SetFocus(draggedItem.Type);
        }

        results.Clear();
        raycaster.Raycast(eventData, results);
        // Several hits can be slots, and the last new slot in the results becomes the target. Any
        // BankTab under the pointer is clicked, so hovering a tab switches tabs during the drag.
        for(int i = 0; i < results.Count; i++)
        {
            var slot = results[i].gameObject.GetComponent<ItemSlot>();
            if (slot != null && targetedSlot != slot)
            {
                targetedSlot?.RemoveFocus();
                targetedSlot = slot;
                targetedSlot.SetFocus(draggedItem.Type);
            }

            var tab = results[i].gameObject.GetComponent<BankTab>();
            if(tab != null)
            {
                tab.OnTabClicked();
            }
        }
    }

    void OnEnable()
    {
        if (draggedItem == null)
        {
            gameObject.SetActive(false);
            return;
        }

        itemImage.sprite = draggedItem.Type?.Icon;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Makes this object the drag target when the pointer enters it, so drag events keep
        // reaching it.
        eventData.pointerDrag = gameObject;
        ExecuteEvents.dragHandler.Invoke(this, eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DropItem();
    }
}
