/*
 * Drives the crafting panel for one station. It fills a grid with recipe cards from the station's
 * collection. Selecting a card shows the item's icon, stats, material costs, skill requirement and
 * experience gain. Cards and stat lines come from two object pools whose enable and disable
 * callbacks keep recipyCards and statTextCards matching what is on screen. Craft pays the cost
 * through the station, then either adds the items to the inventory directly or closes the panel
 * and starts the minigame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Crafting2Presenter : MonoBehaviour {

    [Header("Prefabs")]
    public Crafting2RecipyCard CardPrefab;
    public Text TextLinePrefab;

    [Header("Item Info")]
    public Text ItemName;
    public Image Icon;
    public Transform ItemStats;
    public GameObject QuantityArea;
    public Text CountText;

    [Header("UI Elements")]
    public CraftingMinigamePresenter minigame;
    public ItemDetailsPresenter itemPresenter;
    public GameObject CraftingPanel;
    public Text BenchTitle;
    public Button CraftButton;
    public Text CraftText;
    public Transform CardsGrid;
    public List<Crafting2CostCard> Materials;
    public ScaleAnimation openingAnimation;
    public Text SkillText;
    public Image SkillIcon;
    public Text ExpText;
    public Color UnavailableColor;
    public Color DisabledColor;

    /// <summary>
    /// Filled and emptied only by the pool callbacks EnableCard and DisableCard.
    /// </summary>
    List<Crafting2RecipyCard> recipyCards;
    List<Text> statTextCards;
    ObjectPool<Crafting2RecipyCard> recipyCardPool;
    ObjectPool<Text> textCardPool;

    ItemType craftedItem;
    Crafting2Station activeStation;
    Crafting2RecipyCard activeCard;

    int quantity;

    public AudioClipGroup CloseSound;

    void Start() {
        recipyCardPool = new ObjectPool<Crafting2RecipyCard>(EnableCard, DisableCard, CardPrefab);
        textCardPool = new ObjectPool<Text>((text) => {
            text.transform.SetParent(ItemStats);
            text.transform.localScale = Vector3.one;
            text.gameObject.SetActive(true);
            statTextCards.Add(text);
        }, (text) => {
            text.gameObject.SetActive(false);
            statTextCards.Remove(text);
        }, TextLinePrefab);
        recipyCards = new List<Crafting2RecipyCard>();
        statTextCards = new List<Text>();
    }

    /// <summary>
    /// Overload taking a plain Object, the type Crafting2Station raises its open event with.
    /// Anything that is not a station becomes null, which only clears the cards.
    /// </summary>
    public void PresentStation(Object obj) {
        PresentStation(obj as Crafting2Station);
    }

    public void PresentStation(Crafting2Station station, bool animate=true) {
        ClearCards();
        if (station == null) {
            return;
        }
        CraftingPanel.SetActive(true);
        if (animate) {
            openingAnimation?.Play();
        }
        BenchTitle.text = station.RecipyCollection.name;
        // Each pooled card is added to recipyCards by EnableCard, which is why the list is
        // non-empty below.
        for (int i = 0; i < station.RecipyCollection.Items.Count; i++) {
            ItemType item = station.RecipyCollection.Items[i];
            Crafting2RecipyCard card = recipyCardPool.Get();
            card.Populate(item, this);
        }
        // The first card is auto-selected only when animating. The refresh after a direct craft
        // passes false and reselects the previous card itself.
        if (recipyCards.Count > 0 && animate) {
            Select(recipyCards[0]);
        }
        activeStation = station;
    }

    public void Close() {
        CraftingPanel.SetActive(false);
        ClearCards();
        CloseSound?.Play();
    }

    /// <summary>
    /// SetQuantity(1) runs before DisplayMaterials and the exp text, so both use the reset
    /// quantity.
    /// </summary>
    public void Select(Crafting2RecipyCard card) {
        for (int i = 0; i < recipyCards.Count; i++) {
            recipyCards[i].SetSelect(recipyCards[i] == card);
        }
        activeCard = card;
        craftedItem = card.Item;
        Icon.sprite = craftedItem.Icon;
        ItemName.text = craftedItem.name;
        QuantityArea.SetActive(craftedItem.Crafting2NoMinigame);
        SetQuantity(1);
        
        UpdateItemStats();
        bool hasMaterials = DisplayMaterials();
        // With no Player in the scene the skill level counts as 0.
        Player player = FindObjectOfType<Player>();
        int current = player?.GetSkillLevel(craftedItem.CraftSkill) ?? 0;
        ExpText.text = "+" + (quantity * craftedItem.CraftExp) + "exp";
        SkillIcon.sprite = craftedItem.CraftSkill?.Icon;
        SkillText.text = string.Concat(craftedItem.CraftSkill?.name, " level ", current, " / ", craftedItem.CraftLevel);
        if (current >= craftedItem.CraftLevel) {
            SkillText.color = Color.white;
        } else {
            SkillText.color = UnavailableColor;
        }
        UpdateCraftingButton(hasMaterials);
    }

    /// <summary>
    /// The button is usable only when every shown material is met and the player's skill reaches
    /// CraftLevel.
    /// </summary>
    void UpdateCraftingButton(bool hasMaterials) {
        Player player = FindObjectOfType<Player>();
        int current = player?.GetSkillLevel(craftedItem.CraftSkill) ?? 0;
        if (hasMaterials && current >= craftedItem.CraftLevel) {
            CraftButton.interactable = true;
            CraftText.color = Color.white;
        } else {
            CraftButton.interactable = false;
            CraftText.color = DisabledColor;
        }
    }

    /// <summary>
    /// Costs fill the Materials cards in order, scaled by quantity, and leftover cards are hidden.
    /// The result is true only if every populated card's requirement is met.
    /// </summary>
    private bool DisplayMaterials() {
        bool result = true;
        for (int i = 0; i < Materials.Count; i++) {
            if (i < craftedItem.Crafting2Recipy.Count) {
                ItemType.MaterialCost cost = craftedItem.Crafting2Recipy[i];
                Materials[i].Populate(cost, quantity);
                result &= Materials[i].RequirementMet;
            } else {
                Materials[i].Hide();
            }
        }
        return result;
    }

    /// <summary>
    /// One stat can produce two lines, an added value and an increased value. Empty texts produce
    /// none.
    /// </summary>
    private void UpdateItemStats() {
        ClearStatCards();
        for (int i = 0; i < craftedItem.Stats.Count; i++) {
            CombatStat stat = craftedItem.Stats[i];
            string result = stat.AddedValueText();
            if (!string.IsNullOrEmpty(result)) {
                Text text = textCardPool.Get();
                text.text = result;
            }
            result = stat.IncreasedValueText();
            if (!string.IsNullOrEmpty(result)) {
                Text text = textCardPool.Get();
                text.text = result;
            }
        }
    }

    public void Craft() {
        activeStation.PayResourceCost(craftedItem, quantity);
        if (craftedItem.Crafting2NoMinigame) {
            // CreateItem gives one craft's output. Its Count is multiplied by quantity, a copy
            // goes to the inventory, and the original is shown in the details.
            Item item = craftedItem.CreateItem();
            item.Count *= quantity;
            Services.Inventory.AddItem(item.Copy());
            itemPresenter.DisplayItem(item, null);
            Services.Profile.AddExp(craftedItem.CraftSkill, quantity * craftedItem.CraftExp);
            // Redraws the cards without animation so their colouring reflects the spent materials.
            // Reselecting then resets quantity to 1.
            PresentStation(activeStation, false);
            Select(activeCard);
        } else {
            Close();
            minigame.Init(craftedItem);
        }

        // The Play Games event is incremented by one per craft action, whatever the quantity.
        if (!string.IsNullOrEmpty(craftedItem.AnalyticsOnCraftId)) {
            GooglePlayGames.PlayGamesPlatform.Instance.Events?.IncrementEvent(craftedItem.AnalyticsOnCraftId, 1);
            DebugText.ReportEventCount(craftedItem.AnalyticsOnCraftId);
        }
    }

    public void ChangeQuantity(int amount) {
        SetQuantity(quantity + amount);
    }

    /// <summary>
    /// Quantity is limited so the total output stays between one craft and 50 items. With
    /// CraftedCount 3 and amount 20: 60 is clamped to 50, quantity becomes 16 and the shown count
    /// is the 48 items those crafts give.
    /// </summary>
    public void SetQuantity(int amount) {
        quantity = amount;
        // Before any selection, or for minigame items, the raw amount is kept and nothing is
        // redrawn.
        if (craftedItem == null || !craftedItem.Crafting2NoMinigame) {
            return;
        }
        // A CraftedCount below 1 counts as 1, so the division below never divides by zero.
        int outCount = Mathf.Max(craftedItem.CraftedCount, 1);
        int count = amount * outCount;
        count = Mathf.Clamp(count, outCount, 50);
        // An amount of 0 or less clamps up to outCount, giving one craft.
        quantity = count / outCount;

        bool hasMaterials = DisplayMaterials();
        UpdateCraftingButton(hasMaterials);
        ExpText.text = "+" + (quantity * craftedItem.CraftExp) + "exp";
        CountText.text = string.Format("{0}", quantity * outCount);
    }

    /// <summary>
    /// Releases back to front because DisableCard removes each card from recipyCards during the
    /// loop.
    /// </summary>
    void ClearCards() {
        for (int i = recipyCards.Count - 1; i >= 0; i--) {
            recipyCardPool.Release(recipyCards[i]);
        }
        ClearStatCards();
    }

    void ClearStatCards() {
        for (int i = statTextCards.Count - 1; i >= 0; i--) {
            textCardPool.Release(statTextCards[i]);
        }
    }

    void EnableCard(Crafting2RecipyCard card) {
        card.transform.SetParent(CardsGrid);
        card.transform.localScale = Vector3.one;
        card.gameObject.SetActive(true);
        recipyCards.Add(card);
    }

    void DisableCard(Crafting2RecipyCard card) {
        card.gameObject.SetActive(false);
        recipyCards.Remove(card);
    }
}
