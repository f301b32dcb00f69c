/*
 * Drives the shop window: Init binds a player profile and builds the tab lists and card pool, and
 * Open shows the overlay and the first tab. Each tab fill returns the current cards to the pool
 * before taking new ones for its items. Tab buttons and panels share one index, so OpenTab
 * highlights and activates the matching pair and then refills it. Balance changes from the profile
 * update the header texts and every active card. Init must run before Open, OpenTab or Close,
 * since the lists and the pool are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ShopPresenter : MonoBehaviour
{
    public PlayStore IAPStore;

    [Header("Specials")]
    [SerializeField]
    private AdditionalBankPage BankUpgrade;
    [SerializeField]
    private JuiceToEssence JuiceToEssence;

    [Header("Tab Buttons")]
    [SerializeField]
    private Image itemsButton;

    [SerializeField]
    private Image specialButton;

    [SerializeField]
    private Image juiceButton;

    [SerializeField]
    private Sprite selectedTabSprite;
    List<Image> allTabButtons;

    [Header("Panels")]
    [SerializeField]
    private GameObject backgroundOverlay;

    [SerializeField]
    private GameObject itemsPanel;

    [SerializeField]
    private GameObject specialPanel;

    [SerializeField]
    private GameObject juicePanel;

    List<GameObject> allTabPanels;

    [Header("Prefabs")]
    [SerializeField]
    private ShopItemCard itemCard;


    ObjectPool<ShopItemCard> cardPool;
    List<ShopItemCard> activeCards;
    private VendingMachine vendingMachine;
    private PlayerProfile profile;
    private int openTabIndex;

    [SerializeField]
    private Text essenceCountText;

    [SerializeField]
    private Text spaceJuiceCountText;

    [SerializeField]
    private AudioClipGroup OpenAudio;

    [SerializeField]
    private AudioClipGroup CloseAudio;

    public void Init(PlayerProfile targetProfile)
    {
        // Unsubscribes from any earlier profile first, so calling Init again does not leave
        // duplicate handlers.
        CleanUp();
        profile = targetProfile;
        allTabButtons = new List<Image>() { itemsButton, specialButton, juiceButton };
        allTabPanels = new List<GameObject>() { itemsPanel, specialPanel, juicePanel };
        // The release callback hides a card when it goes back to the pool.
        cardPool = new ObjectPool<ShopItemCard>((ShopItemCard card) =>
        {
            card.gameObject.SetActive(false);
        }, itemCard);
        activeCards = new List<ShopItemCard>();

        IAPStore.Initialize();

        // Fills the balance texts once now; the subscriptions below handle later changes.
        SetEssence(profile.Essence);
        SetJuice(profile.Juice);

        profile.EssenceUpdated += SetEssence;
        profile.JuiceUpdated += SetJuice;
    }

    public void Open()
    {
        backgroundOverlay.SetActive(true);
        OpenAudio?.Play();
        OpenTab(0);
    }

    /// <summary>
    /// Overload for a GameEvent response: anything that is not a VendingMachine becomes null and is
    /// ignored.
    /// </summary>
    public void Open(Object o)
    {
        Open(o as VendingMachine);
    }

    public void Open(VendingMachine vending)
    {
        if(vending == null)
        {
            return;
        }
        vendingMachine = vending;
        Open();
    }

    public void OpenTab(int selected)
    {
        openTabIndex = selected;

        for (int i = 0; i < allTabButtons.Count; i++)
        {
            allTabButtons[i].overrideSprite = i == selected ? selectedTabSprite : null;
            allTabPanels[i].SetActive(i == selected);
        }

        // Index 0 is the items tab, 1 the specials and 2 the in-app store, matching the order of
        // both lists built in Init.
        if(selected == 0) FillCommonStore();
        if (selected == 1) FillSpecialStore();
        if (selected == 2) FillJuiceStore();
    }

    void FillSpecialStore()
    {
        activeCards.ForEach((ShopItemCard card) => { 
            cardPool.Release(card);});
        activeCards.Clear();

        List<IStoreItem> showItems = new List<IStoreItem>()
        {
            BankUpgrade,
            JuiceToEssence
        };
        foreach (var item in showItems)
        {
            if(item.IsPurchasable())
            {
                var newItem = cardPool.Get();
                activeCards.Add(newItem);
                newItem.Populate(item, this);
                // Passing false keeps the card's local layout values instead of its world
                // position; SetAsLastSibling keeps the cards in list order.
                newItem.transform.SetParent(specialPanel.transform, false);
                newItem.transform.SetAsLastSibling();
            }
        }
    }

    public void Close()
    {
        // With the machine cleared, a later Open() without one shows an empty items tab.
        vendingMachine = null;
        backgroundOverlay.SetActive(false);
        activeCards.ForEach((ShopItemCard card) => {
            cardPool.Release(card);
        });
        activeCards.Clear();
        CloseAudio?.Play();
    }

    void FillCommonStore()
    {
        // Without a machine nothing is released or added, so any existing cards stay as they were.
        if(vendingMachine == null)
        {
            return;
        }
        activeCards.ForEach((ShopItemCard card) => { 
            cardPool.Release(card);});
        activeCards.Clear();

        var stock = vendingMachine.Stock;
        for (int i = 0; i < stock.Count; i++)
        {
            var item = stock[i];
            var newItem = cardPool.Get();
            activeCards.Add(newItem);
            newItem.Populate(item, this);
            newItem.transform.SetParent(itemsPanel.transform, false);
            newItem.transform.SetAsLastSibling();
        }
    }

    public void FillJuiceStore()
    {
        activeCards.ForEach((ShopItemCard card) => {
            cardPool.Release(card);});
        activeCards.Clear();

        // Works on a copy of the store's item list.
        List<IStoreItem> showItems = new List<IStoreItem>(IAPStore.Items);

        foreach (var item in showItems)
        {
            if (item.IsPurchasable())
            {
                var newItem = cardPool.Get();
                activeCards.Add(newItem);
                newItem.Populate(item, this);
                newItem.transform.SetParent(juicePanel.transform, false);
                newItem.transform.SetAsLastSibling();
            }
        }
    }

    public void SetEssence(int essence)
    {
        essenceCountText.text = string.Format("{0} Essence", essence);
        // Forwards the change so each card re-checks whether it can be bought.
        activeCards.ForEach(card => card.SetPlayerEssence(essence));
    }

    public void SetJuice(int juice)
    {
        spaceJuiceCountText.text = string.Format("{0} Space Juice", juice);
        activeCards.ForEach(card => card.SetPlayerJuice(juice));
    }

    private void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Unhooks the profile events, so the profile no longer calls a destroyed presenter.
    /// </summary>
    private void CleanUp()
    {
        if (profile != null)
        {
            profile.JuiceUpdated -= SetJuice;
            profile.EssenceUpdated -= SetEssence;
        }
    }

    public void Refresh()
    {
        print("store refreshed");
        // Rebuilds the open tab's cards from scratch, which resets their counts and availability.
        OpenTab(openTabIndex);
    }
}
