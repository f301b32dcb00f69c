/*
 * Covers cloud saves on the mobile path: pausing or buying writes the save through the Play Games
 * saved-game API, and a later start with sameDevice reads it back. WriteCloud plays another device
 * writing the "save" slot with a chosen played time and restores the earlier sign-in state, and
 * ReadCloud fetches the stored bytes. Tests that write their own save call ResetForTests first.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class SaveTests
{
    private static ItemSlot Slot(string name)
    {
        return Host.Find(name).GetComponent<ItemSlot>();
    }

    private static void ConsumeFrom(string slot)
    {
        Host.Click(slot);
        Host.Click("ConsumeButton");
        Host.Click("CloseDetails");
    }

    /// <summary>
    /// Another device on the same account writes the cloud save.
    /// </summary>
    private static void WriteCloud(byte[] data, TimeSpan played)
    {
        var platform = PlayGamesPlatform.Instance;
        var wasSignedIn = platform.IsAuthenticated();
        // Signing in here and out again afterwards leaves the running game's sign-in as it was.
        platform.Authenticate(null);
        platform.SavedGame.OpenWithAutomaticConflictResolution("save", DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLastKnownGood, (status, metadata) =>
            {
                var update = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(played).Build();
                platform.SavedGame.CommitUpdate(metadata, update, data, (s, m) => Assert.Equal(SavedGameRequestStatus.Success, s));
            });
        if (!wasSignedIn)
        {
            platform.SignOut();
        }
    }

    private static byte[] ReadCloud()
    {
        byte[] data = null;
        var savedGame = PlayGamesPlatform.Instance.SavedGame;
        savedGame.OpenWithAutomaticConflictResolution("save", DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLastKnownGood, (status, metadata) => savedGame.ReadBinaryData(metadata, (s, bytes) => data = bytes));
        return data;
    }

    [Fact]
    public void PauseSavesToTheCloudAndANewStartRestoresItemsEssenceAndQuest()
    {
        var scene = Play.Start(mobile: true);
        // The orb brings essence to 150, and the second tap hands both goo to the quest giver
        // before the pause writes the save.
        ConsumeFrom("4, 1");
        scene.Inventory.AddItem(new Item(scene.Items["SlimeGoo"]) { Count = 2 });
        Host.Tap("QuestGiver");
        Host.Wait(8f);
        Host.Tap("QuestGiver");
        Host.Wait(0.1f);
        Assert.Equal(0, scene.Inventory.GetCount(scene.Items["SlimeGoo"]));
        Engine.Pause(true);

        // A new scene on the same device must restore essence, the emptied orb slot, the apples,
        // quest index 1 and its next line.
        scene = Play.Start(mobile: true, sameDevice: true);

        Assert.Equal("150", Play.Text("Essence"));
        Assert.Null(Slot("4, 1").Content);
        Assert.Equal("Apple", Slot("2, 1").Type.name);
        Assert.Equal(3, Slot("2, 1").Content.Count);
        Assert.Equal(1, scene.QuestGiver.QuestIndex);
        Assert.Contains("FloatyLine(Clone): One more thing...", Host.Show());
        Play.NoErrors();
    }

    [Fact]
    public void APauseBeforeTheSaveSlotIsOpenCommitsNothing()
    {
        // Paused at once, before the save slot opens, nothing commits; after 1 s of running, a
        // pause does.
        GameScene.Build(mobile: true).Start();
        Engine.Pause(true);
        Assert.DoesNotContain(Host.Show(), line => line.StartsWith("DebugText: Game saved"));

        Engine.Pause(false);
        Host.Wait(1f);
        Engine.Pause(true);
        Assert.Contains(Host.Show(), line => line.StartsWith("DebugText: Game saved"));
        Play.NoErrors();
    }

    [Fact]
    public void ASaveThatDoesNotDecryptStartsANewGame()
    {
        PlayGamesPlatform.ResetForTests();
        // Plain JSON does not decrypt, so the defaults of 100 essence, 10 juice and 3 apples load
        // instead of the 999 values.
        WriteCloud(Encoding.UTF8.GetBytes("{\"SavedEssence\":999,\"SavedJuice\":999}"), TimeSpan.FromHours(1));

        Play.Start(mobile: true, sameDevice: true);

        Assert.Equal("100", Play.Text("Essence"));
        Assert.Equal("10", Play.Text("Juice"));
        Assert.Equal(3, Slot("2, 1").Content.Count);
        Play.NoErrors();
    }

    [Fact]
    public void AnOlderSaveKeepsTheDefaultsForFieldsItLacks()
    {
        PlayGamesPlatform.ResetForTests();
        // Encrypted with the key the game reads saves with; only essence is set, so the other
        // fields keep their defaults.
        WriteCloud(Encoding.UTF8.GetBytes(StringCipher.Encrypt("{\"SavedEssence\":40}", "YOUR_SAVE_CIPHER_KEY")), TimeSpan.FromHours(1));

        Play.Start(mobile: true, sameDevice: true);

        Assert.Equal("40", Play.Text("Essence"));
        Assert.Equal("10", Play.Text("Juice"));
        Assert.Equal(3, Slot("2, 1").Content.Count);
        Play.NoErrors();
    }

    [Fact]
    public void OnASecondSignInOnlyACloudSaveWithMorePlayTimeReplacesTheRunningGame()
    {
        Play.Start(mobile: true);
        ConsumeFrom("4, 1");
        // Pause and resume commit a save with 150 essence and 10 juice, read back as saved; the
        // flask is used only after.
        Engine.Pause(true);
        Engine.Pause(false);
        var saved = ReadCloud();
        Host.Wait(1f);
        ConsumeFrom("0, 2");

        // After this sign-out the running game stays, juice 15, because the cloud save has less
        // play time.
        PlayGamesPlatform.Instance.SignOut();
        Host.Wait(0.1f);
        Assert.Equal("15", Play.Text("Juice"));
        Assert.Null(Slot("0, 2").Content);

        // With an hour of play recorded, the next sign-in loads the save: juice 10, essence 150
        // and the flask back in 0, 2.
        WriteCloud(saved, TimeSpan.FromHours(1));
        PlayGamesPlatform.Instance.SignOut();
        Host.Wait(0.1f);
        Assert.Equal("10", Play.Text("Juice"));
        Assert.Equal("150", Play.Text("Essence"));
        Assert.Equal("JuiceFlask", Slot("0, 2").Type.name);
        Play.NoErrors();
    }

    [Fact]
    public void BuyingSavesToTheCloudWithoutAPause()
    {
        Play.Start(mobile: true);
        // A purchase moves essence off 100, and with no pause the next start still shows the new
        // value.
        Host.Click("OpenShop");
        Host.Click("BuyButton");
        var essence = Play.Text("Essence");
        Assert.NotEqual("100", essence);

        Play.Start(mobile: true, sameDevice: true);

        Assert.Equal(essence, Play.Text("Essence"));
        Play.NoErrors();
    }

    [Fact]
    public void ResumeHealsOnePointForEachTenSecondsAway()
    {
        var scene = Play.Start(mobile: true);
        scene.Player.Hurt(8);
        var hurt = scene.Player.GetHealth();
        Engine.Pause(true);
        // The private resume timestamp is moved 35 s earlier by reflection; at one point per 10 s,
        // 35 s heals 3.
        var away = typeof(GameLoader).GetField("appMinimized", BindingFlags.Instance | BindingFlags.NonPublic);
        away.SetValue(scene.Loader, (DateTime)away.GetValue(scene.Loader) - TimeSpan.FromSeconds(35));
        Engine.Pause(false);

        Assert.Equal((hurt + 3).ToString(), Play.Text("Health"));
        Play.NoErrors();
    }

    [Fact]
    public void StringCipherRoundTripsAndRefusesAWrongKey()
    {
        var text = "{\"Name\":\"Player\",\"SavedEssence\":150} äö";

        var cipher = StringCipher.Encrypt(text, "key one");

        // The round trip includes non-ASCII text; a wrong key or input that is no cipher text
        // throws a CryptographicException or a subclass.
        Assert.DoesNotContain("Player", cipher);
        Assert.Equal(text, StringCipher.Decrypt(cipher, "key one"));
        Assert.ThrowsAny<CryptographicException>(() => StringCipher.Decrypt(cipher, "key two"));
        Assert.ThrowsAny<CryptographicException>(() => StringCipher.Decrypt("not a save", "key one"));
    }
}
