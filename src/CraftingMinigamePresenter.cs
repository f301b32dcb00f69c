/*
 * Runs a crafting minigame. Init fills a grid of hexes with random bonuses from the item's bonus
 * collection, the Roll coroutine pops hexes at random until three remain, and Finish turns those
 * three into the crafted item's bonuses. A reroll, paid with a free reroll, space juice or a
 * rewarded ad, resets the same grid and replays the pops. rollRoutine stops two rolls from running
 * at once. DebugText prints short status lines, including Play Games event counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Events;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[Serializable]
public class StatIconPair
{
    public StatType Type;
    public Sprite Icon;
}

public class DebugText : MonoBehaviour
{
    public Text msg;

    void WriteLine(string text)
    {
        msg.text = text;
    }

    /// <summary>
    /// Writes to the first DebugText found in the scene, and does nothing when none exists.
    /// </summary>
    public static void Write(string text)
    {
        DebugText debugText = FindObjectOfType<DebugText>();
        if (debugText == null)
            return;

        debugText.WriteLine(text);
    }

    /// <summary>
    /// Fetches the event from Play Games, reading the cache or the network, and writes its current
    /// count. It stops without output when the player is not signed in or there is no events
    /// client.
    /// </summary>
    public static void ReportEventCount(string eventId)
    {
        PlayGamesPlatform platform = PlayGamesPlatform.Instance;
        if (!platform.IsAuthenticated())
        {
            return;
        }

        IEventsClient eventsClient = platform.Events;
        if (eventsClient == null)
            return;

        eventsClient.FetchEvent(GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, eventId, OnEventFetched);
    }

    private static void OnEventFetched(GooglePlayGames.BasicApi.ResponseStatus status, IEvent result)
    {
        if (status != GooglePlayGames.BasicApi.ResponseStatus.Success)
        {
            return;
        }

        Write($"{result.Name} count: {result.CurrentCount}");
    }
}

public class CraftingMinigamePresenter : MonoBehaviour
{
    public ItemType CraftedItem;
    public Sprite MissIcon;
    public int minStatHexes;
    public int maxStatHexes;
    public int levelsPerBonusHex;
    public int JuiceRerollCost;

    public float cooldown = 0.25f;

    public List<CraftingHex> hexes;
    public List<Text> StatLines;
    public CombatStatCard CombatStatCardPrefab;
    public ItemDetailsPresenter ItemPresenter;

    [Header("Buttons")]
    public Button AdRerollButton;
    public Button FreeRerollButton;
    public Text FreeRerollButtonText;
    public Button JuiceRerollButton;
    public Text JuiceRerollButtonText;
    public Button FinishButton;

    [Header("Feedback")]
    public AudioClipGroup PopHitSound;
    public ParticleGroup PopHitParticle;
    public AudioClipGroup PopMissSound;
    public ParticleGroup PopMissParticle;

    public AudioClipGroup ResultHitSound;
    public AudioClipGroup ResultMissSound;
    public AudioClipGroup RollSound;
    public AudioClipGroup FinishSound;

    [Header("Graphics")]
    public Sprite InactiveButtonSprite;

    /// <summary>
    /// Hexes still in play during a roll. Each pop removes one, and the hexes that remain become
    /// the result.
    /// </summary>
    List<CraftingHex> active;
    /// <summary>
    /// Hexes kept after the last roll. Finish reads them and ResetAndReroll clears them, so
    /// RollGrid must run first to create the list.
    /// </summary>
    List<CraftingHex> selected;
    List<CraftingHex> discarded;
    /// <summary>
    /// Non-null while Roll runs. RollGrid and ResetAndReroll both return early while it is set.
    /// </summary>
    Coroutine rollRoutine;

    /// <summary>
    /// Reset by Init and set by AdReroll, so the ad reroll can be used at most once per craft.
    /// </summary>
    bool adWatched;

    public void Init(ItemType item)
    {
        if (item == null)
        {
            return;
        }

        CraftedItem = item;
        adWatched = false;

        HideButtons();

        int level = Services.Profile.GetSkill(item.CraftSkill)?.Level ?? 0;
        // Integer division: level 7, CraftLevel 3 and levelsPerBonusHex 2 give (7 - 3) / 2 = 2
        // extra hexes, while level 1 gives -1. levelsPerBonusHex must not be zero.
        int levelBonus = (level - item.CraftLevel) / levelsPerBonusHex;

        // Integer Range excludes its upper bound, hence the + 1: min 2 and max 4 draw 2, 3 or 4
        // before the level bonus is added. Hexes past that count get a null stat, and the icon is
        // null when the prefab has no pair for the bonus type.
        int freeHexes = UnityEngine.Random.Range(minStatHexes, maxStatHexes + 1) + levelBonus;
        for (int i = 0; i < hexes.Count; i++)
        {
            if (i < freeHexes)
            {
                CombatStat bonus = CraftedItem.BonusCollection.Bonuses.GetRandom();
                hexes[i].SetBonus(bonus, CombatStatCardPrefab.icons.Find(pair => pair.Type == bonus.Type)?.Icon);
            }
            else
            {
                hexes[i].SetBonus(null, null);
            }
        }

        FinishButton.gameObject.SetActive(false);
        gameObject.SetActive(true);

        StatLinesActive(false);

        RollGrid();
    }

    void ShowButtons()
    {
        int rerolls = Services.Profile.Rerolls;

        // The ad button replaces the free button only when free rerolls are used up and the ad has
        // not been used for this craft.
        if (rerolls <= 0 && !adWatched)
        {
            AdRerollButton.gameObject.SetActive(true);
            FreeRerollButton.gameObject.SetActive(false);
        }
        else
        {
            AdRerollButton.gameObject.SetActive(false);
            FreeRerollButton.gameObject.SetActive(true);
        }

        JuiceRerollButton.gameObject.SetActive(true);
        FinishButton.gameObject.SetActive(true);

        FreeRerollButton.interactable = (rerolls > 0);
        // A null override sprite restores the button's normal image, and the inactive sprite marks
        // a button that cannot be used.
        FreeRerollButton.GetComponent<Image>().overrideSprite = rerolls <= 0 ? InactiveButtonSprite : null;
        AdRerollButton.interactable = !adWatched && Advertisement.IsReady();
        AdRerollButton.GetComponent<Image>().overrideSprite = !adWatched ? null : InactiveButtonSprite;
        JuiceRerollButton.interactable = Services.Profile.Juice >= JuiceRerollCost;
        JuiceRerollButton.GetComponent<Image>().overrideSprite = Services.Profile.Juice >= JuiceRerollCost ? null : InactiveButtonSprite;

        FreeRerollButtonText.text = $"{rerolls} FREE";
        JuiceRerollButtonText.text = $"{JuiceRerollCost}";
    }

    void HideButtons()
    {
        FreeRerollButton.gameObject.SetActive(false);
        AdRerollButton.gameObject.SetActive(false);
        JuiceRerollButton.gameObject.SetActive(false);
        FinishButton.gameObject.SetActive(false);
    }

    public void Finish()
    {
        FinishSound.Play(transform);
        // Only hexes with a stat become bonuses, so three kept misses produce an item with no
        // bonuses.
        List<CombatStat> stats = selected.FindAll(hex => hex.Stat != null).Select(hex => hex.Stat).ToList();

        Item craftedItem = CraftedItem.CreateItem();
        craftedItem.Bonuses = stats;
        Services.Inventory?.AddItem(craftedItem);
        gameObject.SetActive(false);

        ItemPresenter.DisplayItem(craftedItem, null);

        Services.Profile.AddExp(CraftedItem.CraftSkill, CraftedItem.CraftExp);

        // Qualities 0 to 3 each increment their own Play Games event. Any other quality reports
        // nothing.
        switch (craftedItem.GetQuality())
        {
            case 0:
                PlayGamesPlatform.Instance?.Events?.IncrementEvent("PLAY_GAMES_EVENT_ID_QUALITY_0", 1);
                DebugText.ReportEventCount("PLAY_GAMES_EVENT_ID_QUALITY_0");
                break;
            case 1:
                PlayGamesPlatform.Instance?.Events?.IncrementEvent("PLAY_GAMES_EVENT_ID_QUALITY_1", 1);
                DebugText.ReportEventCount("PLAY_GAMES_EVENT_ID_QUALITY_1");
                break;
            case 2:
                PlayGamesPlatform.Instance?.Events?.IncrementEvent("PLAY_GAMES_EVENT_ID_QUALITY_2", 1);
                DebugText.ReportEventCount("PLAY_GAMES_EVENT_ID_QUALITY_2");
                break;
            case 3:
                PlayGamesPlatform.Instance?.Events?.IncrementEvent("PLAY_GAMES_EVENT_ID_QUALITY_3", 1);
                DebugText.ReportEventCount("PLAY_GAMES_EVENT_ID_QUALITY_3");
                break;
        }
          
        FindObjectOfType<GameLoader>()?.CalledSave();
    }

    public void RollGrid()
    {
        if (rollRoutine != null)
        {
            return;
        }

        RollSound.Play(transform);

        foreach (CraftingHex hex in hexes)
        {
            hex.gameObject.SetActive(true);
        }

        active = new List<CraftingHex>(hexes);
        selected = new List<CraftingHex>();
        discarded = new List<CraftingHex>();

        rollRoutine = StartCoroutine(Roll(3));
    }

    public void AdReroll()
    {
        // The flag is set before the readiness check, so the ad option counts as used for this
        // craft even when no ad is shown.
        adWatched = true;

        if (Advertisement.IsReady())
        {
            Advertisement.Show("rewardedVideo", new ShowOptions()
            {
                resultCallback = OnAdShown
            });
        }
    }

    public void FreeReroll()
    {
        if (Services.Profile.RemoveReroll())
        {
            ResetAndReroll();
        }
    }

    public void JuiceReroll()
    {
        if (Services.Profile.RemoveSpaceJuice(JuiceRerollCost))
        {
            ResetAndReroll();
        }
    }

    void OnAdShown(ShowResult showResult)
    {
        // Finished grants two stored rerolls and rerolls right away without spending one. Skipped
        // rerolls with no grant, Failed does nothing, and any other value throws.
        switch (showResult)
        {
            case ShowResult.Failed:
                break;
            case ShowResult.Skipped:
                ResetAndReroll();
                break;
            case ShowResult.Finished:
                Services.Profile.AddReroll(2);

                ResetAndReroll();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(showResult), showResult, null);
        }
    }

    public void ResetAndReroll()
    {
        if (rollRoutine != null)
        {
            return;
        }

        // Unlike RollGrid, this path does not reactivate hex objects or create the lists, so
        // RollGrid must already have run.
        for (int i = 0; i < hexes.Count; i++)
        {
            hexes[i].Reset();
        }

        selected.Clear();
        active = new List<CraftingHex>(hexes);
        rollRoutine = StartCoroutine(Roll(3));
        PlayGamesPlatform.Instance.Events?.IncrementEvent("PLAY_GAMES_EVENT_ID_REROLL", 1);
        DebugText.ReportEventCount("PLAY_GAMES_EVENT_ID_REROLL");
    }

    /// <summary>
    /// Pops random hexes until keep remain, waiting cooldown seconds before each pop; increaseCd
    /// stays 0, so the wait never grows. With 7 hexes and keep 3, it makes four pops. Surviving hex
    /// i writes StatLines[i], so StatLines needs at least keep entries.
    /// </summary>
    IEnumerator Roll(int keep)
    {
        HideButtons();
        StatLinesActive(false);

        float startCd = cooldown;
        float increaseCd = 0f;

        while (active.Count > keep)
        {
            startCd += increaseCd;
            yield return new WaitForSeconds(startCd);
            CraftingHex select = active.GetRandom();
            select.popOut.enabled = true;

            if (select.Stat != null)
            {
                PopHitSound?.Play(this.transform);
                PopHitParticle?.Play(select.gameObject.transform.position);
            }
            else
            {
                PopMissSound?.Play(this.transform);
                PopMissParticle?.Play(select.gameObject.transform.position);
            }

            active.Remove(select);
        }

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < active.Count; i++)
        {
            CraftingHex hex = active[i];
            hex.Select();
            string line = hex.Stat?.ToString();

            StatLines[i].text = !string.IsNullOrEmpty(line) ? line : "Miss";

            selected.Add(hex);
            if (string.IsNullOrEmpty(line))
            {
                ResultMissSound?.Play(this.transform);
            }
            else
            {
                ResultHitSound?.Play(this.transform);
            }
        }

        StatLinesActive(true);

        // Clearing the routine before ShowButtons lets RollGrid and ResetAndReroll start a new
        // roll.
        rollRoutine = null;
        AdRerollButton.interactable = Advertisement.IsReady();
        ShowButtons();
    }

    /// <summary>
    /// Showing the lines also plays each line's ScaleAnimation, so every stat line needs that
    /// component.
    /// </summary>
    void StatLinesActive(bool value)
    {
        for (int i = 0; i < StatLines.Count; i++)
        {
            StatLines[i].gameObject.SetActive(value);

            if (value)
            {
                StatLines[i].GetComponent<ScaleAnimation>().Play();
            }
        }
    }
}
