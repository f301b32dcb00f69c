/*
 * Drives the shop through its item cards. Helpers find a visible card by its title, read its cost
 * text, or click one of its named buttons. The tests then check essence, juice, inventory counts
 * and bank tabs after each purchase. Each Press looks the card up again, so it sees changes made
 * by the click before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    private static ShopItemCard Card(GameScene scene, string title)
    {
        // Only active and enabled cards count, so cards on a hidden tab are skipped.
        // SingleOrDefault returns null when no visible card has the title and throws if two do.
        return scene.Shop.GetComponentsInChildren<ShopItemCard>()
            .SingleOrDefault(card => card.isActiveAndEnabled && card.transform.Find("CardTitle").GetComponent<Text>().text == title);
    }

    private static string Cost(GameScene scene, string title)
    {
        return Card(scene, title).transform.Find("CardCost").GetComponent<Text>().text;
    }

    private static void Press(GameScene scene, string title, string button, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            var target = Card(scene, title).GetComponentsInChildren<Button>().Single(b => b.name == button);
            // Button.OnPointerClick acts only on the left button, so the event sets it explicitly.
            target.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
        }
    }

    [Fact]
    public void ShopSellsAnItemForThreeTimesItsEssenceValue()
    {
        var scene = Play.Start();
        Host.Click("OpenShop");
        Assert.Equal("6", Cost(scene, "Apple"));

        Press(scene, "Apple", "BuyButton");

        // Essence falls from 100 by the card's cost of 6, and Apple rises from the starting 3 to
        // 4.
        Assert.Equal("94", Play.Text("Essence"));
        Assert.Equal("94 Essence", Play.Text("ShopEssence"));
        Assert.Equal(4, scene.Inventory.GetCount(scene.Items["Apple"]));
        Assert.Equal("Apple", Play.Text("ItemName"));
        Play.NoErrors();
    }

    [Fact]
    public void PricesFollowTheCountAndATooDearCardBuysNothing()
    {
        var scene = Play.Start();
        Host.Click("OpenShop");
        Assert.Equal(("3", "18", "2"), (Cost(scene, "Arrow"), Cost(scene, "Helmet"), Cost(scene, "Stew")));

        Press(scene, "Apple", "CountDown");
        Assert.Equal("6", Cost(scene, "Apple"));
        Press(scene, "Arrow", "CountUp", 60);
        // Sixty raises from a count of 1 at 3 each would reach 183, so a cost of 150 means the
        // count stops at 50.
        Assert.Equal("150", Cost(scene, "Arrow"));
        Assert.Equal(Color.red, Card(scene, "Arrow").transform.Find("BuyButton/BuyText").GetComponent<Text>().color);
        // 150 is more than the 100 essence, so the buy text is red and the buy leaves essence and
        // the 10 arrows unchanged.
        Press(scene, "Arrow", "BuyButton");
        Assert.Equal(("100", 10), (Play.Text("Essence"), scene.Inventory.GetCount(scene.Items["Arrow"])));

        Press(scene, "Stew", "CountUp", 4);
        // Four raises make five stews at 2 juice each, so all 10 juice is spent and Stew reaches
        // 7.
        Press(scene, "Stew", "BuyButton");
        Assert.Equal(("0", 7), (Play.Text("Juice"), scene.Inventory.GetCount(scene.Items["Stew"])));
        Play.NoErrors();
    }

    [Fact]
    public void SpecialTabTurnsJuiceIntoEssenceAndAddsBankTabsUpToFour()
    {
        var scene = Play.Start();
        Host.Click("OpenShop");
        Host.Click("ShopSpecialTab");

        Press(scene, "Essence", "BuyButton");
        Assert.Equal(("9", "110"), (Play.Text("Juice"), Play.Text("Essence")));
        // Each bank tab takes 3 of the 9 juice left. After the third the card is gone, so a fourth
        // Press would meet a null card.
        Press(scene, "Bank tab", "BuyButton", 3);

        Assert.Equal(4, Services.Profile.Bank.Count);
        Assert.Null(Card(scene, "Bank tab"));
        Assert.Equal("0", Play.Text("Juice"));
        Play.NoErrors();
    }

    [Fact]
    public void AJuicePurchaseStaysUnpaidAndOnlyACompletedOneAddsJuice()
    {
        var scene = Play.Start();
        Host.Click("OpenShop");
        Host.Click("ShopJuiceTab");

        Press(scene, "juice_small", "BuyButton");
        Assert.Equal("10", Play.Text("Juice"));
        Assert.Equal("Purchase failed PaymentDeclined", Play.Text("DebugText"));

        // The declined payment left juice at 10. Only the forced completion adds 100, giving 110.
        StoreController.Current.CompletePurchaseForTest("juice_small");
        Assert.Equal("110", Play.Text("Juice"));
        Assert.Equal("110 Space Juice", Play.Text("ShopSpaceJuice"));
        Play.NoErrors();
    }
}
