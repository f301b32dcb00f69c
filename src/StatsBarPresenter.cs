/*
 * Drives the HUD counters for health, essence, juice and ammo, plus markers for gear slots that
 * are not equipped. `Init` writes the current values, then subscribes to the profile, player and
 * equipment events so later changes update the texts. `CleanUp` removes those subscriptions; it
 * runs on every re-`Init` and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsBarPresenter : MonoBehaviour
{
    [Header("Counters")]
    [SerializeField] Text Health;
    [SerializeField] Text Essence;
    [SerializeField] Text Juice;
    [SerializeField] Text Ammo;
    [SerializeField] Image AmmoIcon;

    [Header("Notifications")]
    [SerializeField] GameObject Weapon;
    [SerializeField] GameObject Pickaxe;
    [SerializeField] GameObject Axe;
    [SerializeField] GameObject Helmet;
    [SerializeField] GameObject Body;
    [SerializeField] GameObject Boots;

    PlayerProfile profile;
    Player player;

    public void Init(PlayerProfile targetProfile, Player targetPlayer)
    {
        // A null argument leaves any earlier binding in place.
        if( targetProfile == null || targetPlayer == null )
        {
            return;
        }

        // Unsubscribes from the previous profile and player, so that calling `Init` again neither
        // doubles the handlers nor keeps listening to stale objects.
        CleanUp();

        profile = targetProfile;
        player = targetPlayer;
        SetEssence(profile.Essence);
        SetJuice(profile.Juice);
        SetHealth(player.GetHealth());
        SetEquipment(player.Equipment.CreateReport());

        profile.EssenceUpdated += SetEssence;
        profile.JuiceUpdated += SetJuice;
        player.HealthUpdate += SetHealth;
        player.Equipment.OnEqupmentUpdated += SetEquipment;
        player.Equipment.OnAmmoCountUpdated += SetAmmoCount;
    }

    void OnDestroy()
    {
        CleanUp();
    }

    void CleanUp()
    {
        // The fields are null before the first `Init`, so the checks guard a destroy that happens
        // earlier.
        if( profile != null )
        {
            profile.JuiceUpdated -= SetJuice;
            profile.EssenceUpdated -= SetEssence;
        }

        if( player != null )
        {
            player.HealthUpdate -= SetHealth;
            player.Equipment.OnEqupmentUpdated -= SetEquipment;
            player.Equipment.OnAmmoCountUpdated -= SetAmmoCount;
        }
    }

    public void SetHealth(int hp)
    {
        Health.text = hp.ThousandsFormat();
    }

    public void SetEssence(int essence)
    {
        Essence.text = essence.ThousandsFormat();
    }

    public void SetJuice(int juice)
    {
        Juice.text = juice.ThousandsFormat();
    }

    public void SetEquipment(EquipmentReport report)
    {
        // A marker shows for every status other than `Equipped`, so it is visible for any other
        // `GearStatus` value.
        Weapon.SetActive(report.Weapon != GearStatus.Equipped);
        Axe.SetActive(report.Axe != GearStatus.Equipped);
        Pickaxe.SetActive(report.Pickaxe != GearStatus.Equipped);
        Helmet.SetActive(report.Helmet != GearStatus.Equipped);
        Body.SetActive(report.Body != GearStatus.Equipped);
        Boots.SetActive(report.Boots != GearStatus.Equipped);
        // The ammo icon and counter appear only while a ranged weapon is reported.
        AmmoIcon.gameObject.SetActive(report.RangedWeapon);
        Ammo.gameObject.SetActive(report.RangedWeapon);
        Ammo.text = report.AmmoCount.ThousandsFormat();
    }

    public void SetAmmoCount(int count)
    {
        Ammo.text = count.ThousandsFormat();
    }
}
