/*
 * Mirrors the items in an EquipmentPresenter's slots onto the player's sprite renderers, attack
 * projectile and durability handling. UpdateEquipment reads every slot into private fields and
 * sprite lists. Each frame, LateUpdate swaps the animator's body, hand and weapon frames for the
 * matching frames of the equipped armor and weapon. The Damage methods wear items down. When an
 * item breaks, they re-read the presenter, refresh player stats and report the break. Listeners
 * learn of changes through OnEqupmentUpdated, which carries a CreateReport snapshot, and through
 * OnAmmoCountUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEquipment : MonoBehaviour
{
    public Player Player;

    [Header("Renderers")]
    public PlayerAttacking Attacking;
    public SpriteRenderer Weapon;
    public SpriteRenderer PickAxe;
    public SpriteRenderer Axe;
    public SpriteRenderer Armor;
    public SpriteRenderer Hands;
    
    public SpriteRenderer Helmet;
    public Sprite defaultHead;

    /// <summary>
    /// Frame list of the equipped body armor, indexed by the number at the end of the animator's
    /// sprite names; null or empty turns body overrides off.
    /// </summary>
    private List<Sprite> playerSprites;
    /// <summary>
    /// Frames of the equipped weapon, chosen by weaponAnimationIndex.
    /// </summary>
    private List<Sprite> weaponSprites;

    private Item weapon;
    private Item axe;
    private Item pickAxe;
    /// <summary>
    /// Helmet, body and mobility items, in that order; CreateReport reads them by position 0, 1 and
    /// 2.
    /// </summary>
    private List<Item> armors;
    private Item ammo;

    /// <summary>
    /// Set from outside through SetWeaponIndex.
    /// </summary>
    private int weaponAnimationIndex;
    private EquipmentPresenter presenter;

    public event Action<EquipmentReport> OnEqupmentUpdated;
    public event Action<int> OnAmmoCountUpdated;

    public bool HasRangedWeapon => weapon != null && weapon.HasTag(ItemTag.RangedWeapon);
    /// <summary>
    /// True when the weapon's projectile shot type is Radial.
    /// </summary>
    public bool HasHeavyWeapon => weapon != null && weapon.Type.Projectile.Type == ShotType.Radial;
    public SkillType WeaponCombatSkill => weapon?.Type?.CombatSkill;

    private void Start()
    {
        // Binds to the first EquipmentPresenter in the scene; with none, UpdateEquipment stores
        // null and the item fields stay empty.
        UpdateEquipment(FindObjectOfType<EquipmentPresenter>());
    }

    /// <summary>
    /// Runs after Unity's animation step, so the overrides replace the sprites the animator just
    /// set for this frame; hands are restyled only while their object is active.
    /// </summary>
    private void LateUpdate()
    {
        ArmorOverride(Armor);

        if (Hands.gameObject.activeSelf)
        {
            ArmorOverride(Hands);
        }

        WeaponOverride();
    }

    private void WeaponOverride()
    {
        // Without weapon frames, or with an index past them, the weapon keeps its world sprite.
        if (weaponSprites == null || weaponAnimationIndex >= weaponSprites.Count)
        {
            return;
        }
        
        Weapon.sprite = weaponSprites[weaponAnimationIndex];
    }
    
    private void ArmorOverride(SpriteRenderer target)
    {
        if (playerSprites == null || playerSprites.Count <= 0)
        {
            return;
        }

        // Takes the number after the last underscore of the current sprite's name as a frame
        // index: a sprite named walk_3 maps to playerSprites[3]. Names without a trailing number,
        // or numbers past the list, leave the animator's sprite in place.
        var parts = target.sprite.name.Split('_');

        if (!int.TryParse(parts[parts.Length - 1], out int index))
        {
            return;
        }

        if (index >= playerSprites.Count)
        {
            return;
        }
        
        target.sprite = playerSprites[index];
    }

    /// <summary>
    /// Takes a plain Object so it can be wired as a callback; anything that isn't an
    /// EquipmentPresenter becomes null and only clears the stored presenter.
    /// </summary>
    public void UpdateSprites(UnityEngine.Object obj)
    {
        UpdateEquipment(obj as EquipmentPresenter);
    }

    public void UpdateEquipment(EquipmentPresenter caller)
    {
        // Kept even when null, because the Damage methods pass it back in here after a break.
        presenter = caller;

        if (caller == default)
        {
            return;
        }

        weapon = caller.Weapon.Content;
        weaponSprites = caller.Weapon.Content?.Type?.AnimationOverrideSprites;
        axe = caller.Axe.Content;
        pickAxe = caller.Pick.Content;
        ammo = caller.Ammo.Content;
        
        armors = new List<Item>
        {
            caller.Helmet.Content,
            caller.Armor.Content,
            caller.Mobility.Content
        };

        Attacking.SetWeaponProjectile(weapon?.Type?.Projectile);

        Weapon.sprite = weapon?.Type?.WorldSprite;
        PickAxe.sprite = caller.Pick.Content?.Type?.WorldSprite;
        Axe.sprite = caller.Axe.Content?.Type?.WorldSprite;

        // Only the body armor supplies animation frames; with no helmet the head falls back to
        // defaultHead.
        playerSprites = caller.Armor.Content?.Type?.AnimationOverrideSprites;
        var headSprite = caller.Helmet.Content?.Type?.WorldSprite;
        Helmet.sprite = headSprite ?? defaultHead;

        OnEqupmentUpdated?.Invoke(CreateReport());
    }

    public void ShowWeapon()
    {
        Weapon.gameObject.SetActive(true);
        PickAxe.gameObject.SetActive(false);
        Axe.gameObject.SetActive(false);
    }

    public void ShowAxe()
    {
        Weapon.gameObject.SetActive(false);
        PickAxe.gameObject.SetActive(false);
        Axe.gameObject.SetActive(true);
    }

    public void ShowPickAxe()
    {
        Weapon.gameObject.SetActive(false);
        PickAxe.gameObject.SetActive(true);
        Axe.gameObject.SetActive(false);
    }

    public void DamageWeapon(int amount)
    {
        // A true result from ReduceDurability counts as a break; a missing item yields false, so
        // nothing happens.
        if (weapon?.ReduceDurability(amount) ?? false)
        {
            UpdateEquipment(presenter);
            Player.UpdateStats();
            EquipmentBroke("weapon");
        }
    }

    public void DamageArmors(int amount)
    {
        // UpdateEquipment assigns a new armors list instead of changing this one, so the loop
        // keeps walking the list it started with; each piece that breaks triggers its own refresh
        // and message.
        foreach (var armor in armors)
        {
            if (armor?.ReduceDurability(amount) ?? false)
            {
                UpdateEquipment(presenter);
                Player.UpdateStats();
                EquipmentBroke("armor");
            }
        }
    }
    
    public void DamagePick(int amount)
    {
        if (pickAxe?.ReduceDurability(amount) ?? false)
        {
            UpdateEquipment(presenter);
            Player.UpdateStats();
            EquipmentBroke("pickaxe");
        }
    }

    public void DamageAxe(int amount)
    {
        if (axe?.ReduceDurability(amount) ?? false)
        {
            UpdateEquipment(presenter);
            Player.UpdateStats();
            EquipmentBroke("axe");
        }
    }

    public void EquipmentBroke(string name)
    {
        Player.WriteLine($"My {name} broke!");
        GooglePlayGames.PlayGamesPlatform.Instance.Events?.IncrementEvent("YOUR_EVENT_ID_EQUIPMENT_BROKE", 1);
        DebugText.ReportEventCount("YOUR_EVENT_ID_EQUIPMENT_BROKE");
    }

    public bool TrySpendAmmo()
    {
        // An empty or missing ammo stack refuses the shot and tells the player; otherwise one unit
        // is spent and listeners get the new count.
        if (ammo == null || ammo.Count == 0)
        {
            Player.WriteLine("I'm out of ammo!");
            return false;
        }

        ammo.RemoveOne();
        OnAmmoCountUpdated?.Invoke(ammo.Count);

        return true;
    }

    public void SetWeaponIndex(int index)
    {
        weaponAnimationIndex = index;
    }

    /// <summary>
    /// Snapshot of which slots hold an item; needs armors to have been filled by an UpdateEquipment
    /// call with a presenter.
    /// </summary>
    public EquipmentReport CreateReport()
    {
        var report = new EquipmentReport();

        report.Weapon = weapon == null ? GearStatus.Empty : GearStatus.Equipped;
        report.Pickaxe = pickAxe == null ? GearStatus.Empty : GearStatus.Equipped;
        report.Axe = axe == null ? GearStatus.Empty : GearStatus.Equipped;
        report.Helmet = armors[0] == null ? GearStatus.Empty : GearStatus.Equipped;
        report.Body = armors[1] == null ? GearStatus.Empty : GearStatus.Equipped;
        report.Boots = armors[2] == null ? GearStatus.Empty : GearStatus.Equipped;
        report.AmmoCount = ammo?.Count ?? 0;

        report.RangedWeapon = HasRangedWeapon;

        return report;
    }
}
