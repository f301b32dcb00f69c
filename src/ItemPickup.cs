/*
 * Drives a dropped item in the world. On start it slides to a random point 0.8 to 1.2 units away
 * while bouncing along DropBounce, then enables its pickup trigger. The first collider with an
 * ItemCollector to enter becomes the collector, and the item speeds toward it until it arrives, is
 * collected and is destroyed. If the collector cannot take the item, the drop restarts from the
 * current position.
 */
using System;
using UnityEngine;

public class ItemPickup : MonoBehaviour
{
    public Item items;
    public AnimationCurve DropBounce;
    public float DropSpeedMultiplier = 1;

    [Header("References")]
    public SpriteRenderer Renderer;
    public Transform bouncyPart;
    public Collider pickupArea;

    private Vector3 startLocation;
    private Vector3 dropLocation;
    private float dropProgress;

    public ItemCollector collector;
    public float PickupAcceleration = 1;
    private float pickupVelocity;

    private float spriteHeight;

    public AudioClipGroup CollectSound;
    public AudioClipGroup CantCollectSound;

    void Start()
    {
        Renderer.sprite = items.Type?.Icon;
        // Sprite height in world units; half of it is added to the bounce so the sprite's bottom
        // edge, not its centre, rests at the curve's value. An item with no icon bounces from the
        // ground.
        if (Renderer.sprite != null)
            spriteHeight = Renderer.sprite.rect.height / Renderer.sprite.pixelsPerUnit;

        InitDropSequence();
    }

    void InitDropSequence()
    {
        var normDir = UnityEngine.Random.insideUnitCircle.normalized;
        dropLocation = transform.position + UnityEngine.Random.Range(0.8f, 1.2f) * new Vector3(normDir.x, 0, normDir.y); // assuming elevation is constant
        startLocation = transform.position;
        // Keeps the item from being collected mid-flight; AnimateDrop enables the area again when
        // the drop finishes.
        pickupArea.enabled = false;
        collector = null;
        dropProgress = 0;

        pickupVelocity = 0;
    }

    void Update()
    {
        if (dropProgress < 1)
        {
            AnimateDrop();
        }
        else
        {
            if (collector != null)
            {
                AnimatePickup();
            }
        }
    }

    void AnimateDrop()
    {
        transform.position = Vector3.Lerp(startLocation, dropLocation, dropProgress);
        bouncyPart.localPosition = new Vector3(0, DropBounce.Evaluate(dropProgress) + spriteHeight / 2, 0);
        // The drop lasts 1 / DropSpeedMultiplier seconds, e.g. 0.5 s at a multiplier of 2.
        dropProgress += Time.deltaTime * DropSpeedMultiplier;
        if (dropProgress >= 1)
            pickupArea.enabled = true;
    }


    void AnimatePickup()
    {
        if(!collector.CanCollect(items))
        {
            CantCollectSound?.Play(transform.position);
            InitDropSequence();
            return;
        }

        // pickupVelocity is used as a per-frame step and grows every frame. At acceleration 1 and
        // 60 frames per second, the step reaches 1 unit per frame after one second.
        pickupVelocity += PickupAcceleration * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, collector.transform.position, pickupVelocity);
        // MoveTowards lands exactly on the target once the step covers the remaining distance, and
        // this comparison detects that.
        if(Vector3.Distance(transform.position, collector.transform.position) <= float.Epsilon)
        {
            CollectSound?.Play(transform.position);
            collector.Collect(items);
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        collector = other.GetComponent<ItemCollector>();
        // Disabling the area once a collector is found stops later colliders from replacing it.
        // Colliders without an ItemCollector leave the area open.
        pickupArea.enabled = (collector == null);
    }
}
