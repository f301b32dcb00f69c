/*
 * One shop entry card: Populate binds an IStoreItem and its ShopPresenter, the count buttons
 * change quantity and price, and Buy purchases and then asks the shop to rebuild its cards.
 * Availability is recomputed from the profile balance whenever the count or a balance changes.
 * That flag decides whether Buy purchases or only plays the unavailable sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemCard : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField]
    private GameObject singleViewPanel;
    [SerializeField]
    private GameObject multiViewPanel;
    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private Text buyButtonText;
    [SerializeField]
    private Image singleIcon;
    [SerializeField]
    private Image multiIcon;
    [SerializeField]
    private Image currencyIcon;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text cost;
    [SerializeField]
    private Text countField;

    [Header("Graphics")]
    [SerializeField]
    private List<Material> QualityMaterials;
    [SerializeField]
    private List<Sprite> CurrencyIcons;

    [Header("Event Sources")]
    [SerializeField]
    private GameEvent ShowItemDetails;


    private IStoreItem myItem;

    private int count;

    private ShopPresenter shop;

    [SerializeField]
    private Sprite AvailableButtonSprite;

    [SerializeField]
    private Sprite UnavailableButtonSprite;

    [SerializeField]
    private AudioClipGroup BuyAudio;

    [SerializeField]
    private AudioClipGroup UnavailableAudio;

    private bool isAvailable = true;

    public void Populate(IStoreItem item, ShopPresenter shopPresenter)
    {
        if(item == null)
        {
            return;
        }
        shop = shopPresenter;
        myItem = item;
        // Cards come from a pool, so each Populate restarts the quantity at 1.
        count = 1;
        title.text = item.StoreTitle;
        singleViewPanel.SetActive(!item.MultiView);
        multiViewPanel.SetActive(item.MultiView);
        SetSprite(item.MultiView ? multiIcon : singleIcon);
        UpdateCountAndPrice();
        currencyIcon.enabled = myItem.CurrencyType != CurrencyType.Hidden;
        if (myItem.CurrencyType != CurrencyType.Hidden)
        {
            // CurrencyIcons is indexed by the enum's integer value, so its order must follow
            // CurrencyType.
            currencyIcon.sprite = CurrencyIcons[((int)item.CurrencyType)];
        }
        gameObject.SetActive(true);
    }

    private void SetSprite(Image target)
    {
        target.sprite = myItem.StoreIcon;
        // The clamp lets quality reach Count, which the check below skips; with three materials,
        // quality 5 becomes 3 and the material is left as it was.
        int quality = Mathf.Clamp(myItem.Quality, 0, QualityMaterials.Count);
        if (quality < QualityMaterials.Count && quality >= 0)
        {
            target.material = QualityMaterials[quality];
        }
        target.rectTransform.localScale = new Vector3(myItem.IconScale, myItem.IconScale, 1f);
    }

    public void Buy()
    {
        if (isAvailable)
        {
            var purchaseResult = myItem.Buy();
            BuyAudio?.Play();
            // Only a ShowBoughtItem result opens the details view; a null or other result goes
            // straight on, and the save call below runs either way.
            if (purchaseResult is ShowBoughtItem result)
            {
                ShowItemDetails.Raise(result.slot);
            }
            var loader = FindObjectOfType<GameLoader>();
            loader?.CalledSave();
        }
        else
        {
            UnavailableAudio?.Play();
        }
        
        // Runs on both paths; Refresh rebuilds the open tab, which repopulates the cards and
        // resets their counts to 1.
        shop.Refresh();
    }

    public void IncreaseCount()
    {
        count++;
        UpdateCountAndPrice();
    }

    public void DecreaseCount()
    {
        count--;
        UpdateCountAndPrice();
    }

    private void UpdateCountAndPrice()
    {
        // Keeps the quantity between 1 and 50, so decreasing at 1 or increasing at 50 changes
        // nothing.
        count = Mathf.Clamp(count, 1, 50);
        countField.text = string.Format("{0}", count);
        // The item must get the count before its price is read, because the price is the unit
        // price times the count: 30 each at count 3 shows 90.
        myItem.SetCount(count);
        cost.text = myItem.StorePriceText;
        UpdateAvailable();
    }

    private void UpdateAvailable()
    {
        // Compares the balance with the total price for the current count; any other currency
        // always counts as available.
        if(myItem.CurrencyType == CurrencyType.Essence)
        {
            if (Services.Profile.Essence >= myItem.StorePrice)
            {
                SetAvailable(true);
            }
            else
            {
                SetAvailable(false);
            }
        }
        else if (myItem.CurrencyType == CurrencyType.SpaceJuice)
        {
            if (Services.Profile.Juice >= myItem.StorePrice)
            {
                SetAvailable(true);
            }
            else
            {
                SetAvailable(false);
            }
        }
        else
        {
            SetAvailable(true);
        }
    }

    private void SetAvailable(bool isAvailable)
    {
        if (isAvailable)
        {
            buyButton.image.sprite = AvailableButtonSprite;
            buyButtonText.color = Color.white;
            this.isAvailable = true;
        }
        else
        {
            buyButton.image.sprite = UnavailableButtonSprite;
            buyButtonText.color = Color.red;
            this.isAvailable = false;
        }
    }

    /// <summary>
    /// The passed amount is not used; availability is re-read from Services.Profile.
    /// </summary>
    public void SetPlayerEssence(int essence)
    {
        UpdateAvailable();
    }

    public void SetPlayerJuice(int juice)
    {
        UpdateAvailable();
    }
}
