/*
 * Starts the game from a local default profile on non-mobile platforms, or from a Google Play
 * Games cloud save on mobile. On mobile, Update drives authentication each frame. A successful
 * login opens the save slot, reads its bytes, decrypts them to JSON and passes them to Load, while
 * later frames keep a slot open for writing. LoadProfile publishes the profile to Services, loads
 * inventory, equipment, tasks, presenters and quest givers, then calls RegenForSeconds for the
 * time away. Pausing commits encrypted profile JSON to the open slot; tracked play time decides
 * whether a later cloud load replaces the running game.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;
using System.Collections.Generic;

public class GameLoader : MonoBehaviour {
    public PlayerProfile ActiveProfile;
    public PlayerProfile DefaultProfile;

    public Player Player;

    [Header("References")]
    public GameObject Game;
    public IntroVideo IntroVideo;

    public SettingsPresenter Settings;
    public StatsBarPresenter StatsBarPresenter;
    public ShopPresenter ShopPresenter;

    public List<GameObject> DisableList;
    public List<GameObject> DisableChildrenList;

    public List<GameObject> EnableList;

    private const string saveName = "save";
    /// <summary>
    /// Metadata of the opened cloud save slot; QuickSaveGoogle commits to it and does nothing while
    /// it is null.
    /// </summary>
    private ISavedGameMetadata openSave;
    /// <summary>
    /// True while an Authenticate request is pending, so only one is started at a time.
    /// </summary>
    private bool authenticating = false;
    /// <summary>
    /// Seconds played, counted only once a profile is active and compared with the cloud save's
    /// played time.
    /// </summary>
    private float playTime = 0;
    /// <summary>
    /// Reference time for offline regeneration. It is set on pause, on local start, and from the
    /// loaded save's last modified time.
    /// </summary>
    private DateTime appMinimized;
    private bool playServiceInitialized = false;
    private bool gameHasActiveProfile;
    /// <summary>
    /// Cloud user id of the loaded profile; play times are compared only for the same user.
    /// </summary>
    private string localUserId = string.Empty;
    private int retries = 0;

    public void Start() {
        if (Application.isMobilePlatform) {
            IntroVideo.Play(false);
            IntroVideo.SetText("Connecting");
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
        } else {
            LoadLocal(); 
            IntroVideo.Play(true);
            IntroVideo.SetText("Local game");
        }
        Settings.Init();
    }

    public void Update() {
        if (!Application.isMobilePlatform) {
            return;
        }
        if (gameHasActiveProfile) {
            playTime += Time.deltaTime;
        }
        // Nothing below runs until authentication succeeds. After that, the save slot is reopened
        // whenever it is not open.
        if (!HandleAuthentication()) {
            return;
        }
        HandleMetadataAccess();
    }

    public void CalledSave() {
        if (Application.isMobilePlatform) {
            QuickSaveGoogle();
        }
    }

    private void OnApplicationPause(bool pause) {
        if (!Application.isMobilePlatform) {
            return;
        }
        if (!pause) {
            if (playServiceInitialized) {
                if (PlayGamesPlatform.Instance.IsAuthenticated()) {
                    PlayGamesPlatform.Instance.Events?.IncrementEvent(
                        "YOUR_PLAY_GAMES_EVENT_ID", 1);
                }
            }
            // Regenerates for whole seconds away: a pause of 90.6 seconds gives
            // RegenForSeconds(90).
            TimeSpan timePassed = DateTime.Now.Subtract(appMinimized);
            Player.RegenForSeconds((int) timePassed.TotalSeconds);
        }
        if (pause) {
            appMinimized = DateTime.Now;
            if (Application.isMobilePlatform) {
                QuickSaveGoogle();
            } else {
                Save();
            }
        }
    }
    private string GetSaveJson() {
        // Live values are copied into the profile first, so the JSON holds current health,
        // currencies, position, inventory, equipment and tasks.
        ActiveProfile.SavedHP = Player.GetHealth();
        ActiveProfile.SavedEssence = ActiveProfile.Essence;
        ActiveProfile.SavedJuice = ActiveProfile.Juice;
        ActiveProfile.SavedRerolls = ActiveProfile.Rerolls;
        ActiveProfile.Position = Player.Movement.GetPosition();
        ActiveProfile.Inventory = Services.Inventory.GetSaveData();
        ActiveProfile.Equipment = Services.Equipment.GetSaveData();
        ActiveProfile.Tasks = Services.TaskManager.GetSaveData();
        return JsonUtility.ToJson(ActiveProfile);
    }

    [ContextMenu("Save")]
    public void Save() {
    }

    public void LoadLocal() {
        // A local game has no time away to heal for.
        appMinimized = DateTime.Now;
        Game.SetActive(true);
        // Works on a clone so the DefaultProfile object itself is not changed.
        ActiveProfile = Instantiate(DefaultProfile);
        LoadProfile(ActiveProfile);
    }

    /// <summary>
    /// Called when player profile has been succesfully loaded
    /// and the game can be started
    /// </summary>
    public void Load(string json) {
        Game.SetActive(true);
        IntroVideo.Loaded();
        IntroVideo.HideText();

        ActiveProfile = Instantiate(DefaultProfile);
        // An empty string, including a save that failed to decrypt, leaves the cloned default
        // profile. FromJsonOverwrite replaces only the fields present in the JSON, so any missing
        // field keeps its default.
        if(!string.IsNullOrEmpty(json)) {
            JsonUtility.FromJsonOverwrite(json, ActiveProfile);
        }
        LoadProfile(ActiveProfile);
    }

    public void ResetGame() {
        LoadProfile(DefaultProfile);
    }
    public void LoadProfile(PlayerProfile opened) {
        ActiveProfile = opened.Copy();
        // The profile is published to Services before InitData and the loaders below run.
        Services.Profile = ActiveProfile;
        ActiveProfile.InitData();
        Player.Movement.Warp(ActiveProfile.Position);
        Services.Inventory.Load(ActiveProfile.Inventory);
        Services.Equipment.Load(ActiveProfile.Equipment);
        Services.TaskManager.Load(ActiveProfile.Tasks);
        StatsBarPresenter.Init(ActiveProfile, Player);
        ShopPresenter.Init(ActiveProfile);

        QuestGiver[] givers = GameObject.FindObjectsOfType<QuestGiver>();
        for (int i = 0; i < givers.Length; i++) {
            // Inactive quest givers are skipped and keep their current state.
            if(givers[i].isActiveAndEnabled) {
                givers[i].LoadState();
            }
        }
        // Stats are recomputed after equipment has loaded and before the saved HP is applied.
        // Regeneration then covers the time since appMinimized.
        Player.UpdateStats();
        Player.SetLife(ActiveProfile.SavedHP);
        TimeSpan timePassed = DateTime.Now.Subtract(appMinimized);
        Player.RegenForSeconds((int)timePassed.TotalSeconds);
    }

    private void HandleMetadataAccess() {
        // Nothing to do while a slot is open. Otherwise a new open request is made, and its
        // callback stores the metadata whatever the status.
        if(openSave != null && openSave.IsOpen) {
            return;
        }

        ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;

        savedGame.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork,
    ConflictResolutionStrategy.UseLastKnownGood, (status, metadata) => {
                        openSave = metadata;
                    });
    }

    private bool HandleAuthentication() {
        PlayGamesPlatform instance = PlayGamesPlatform.Instance;
        if (instance.IsAuthenticated()) {
            return true;
        }
        // A failed login clears authenticating in OnAuthenticated, so the next Update frame tries
        // again.
        if(authenticating) {
            return false;
        }
        authenticating = true;
        instance.Authenticate(OnAuthenticated);
        DebugText.Write(string.Format("Auth called {0}", DateTime.Now));
        return false;
    }

    /// <summary>
    /// Authentication callback for Google Game Services
    /// </summary>
    private void OnAuthenticated(bool success, string text) {
        DebugText.Write(string.Format("Auth result {0}", DateTime.Now));
        authenticating = false;
        // The failure text is set first and replaced below on success.
        IntroVideo.SetText("Login Failed");
        if (!success) {
            return;
        }
        IntroVideo.SetText("Requesting save");
        playServiceInitialized = true;
        LoadFromGoogle();
        PlayGamesPlatform.Instance.Events?.IncrementEvent(
            "YOUR_PLAY_GAMES_EVENT_ID", 1);
    }

    private void LoadFromGoogle() {
        ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;

        savedGame.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork,
    ConflictResolutionStrategy.UseLastKnownGood, OnLoadOpened);
    }

    private void OnLoadOpened(SavedGameRequestStatus status, ISavedGameMetadata metadata) {
        switch (status) {
            case SavedGameRequestStatus.Success:
                IntroVideo.SetText("Starting Game");
                break;
            // Timeouts and internal errors count a retry and request the save again at once. Any
            // other failing status only shows its name, and loading stops.
            case SavedGameRequestStatus.TimeoutError:
                IntroVideo.SetText("Timeout \n" + string.Format("Retry {0}", ++retries));
                LoadFromGoogle();
                return;
            case SavedGameRequestStatus.InternalError:
                IntroVideo.SetText("Google internal error.\n" + string.Format("Retry {0}", ++retries));
                LoadFromGoogle();
                return;
            default:
                IntroVideo.SetText(string.Format("{0}", status));
                return;
        }

        // For the same user with a profile already running, a cloud save with less played time is
        // ignored: local 600 s against cloud 550 s returns here.
        if(gameHasActiveProfile) {
            if(localUserId.Equals(PlayGamesPlatform.Instance.localUser.id)) {
                if (metadata.TotalTimePlayed.TotalSeconds < playTime) {
                    return;
                }
            }
        }
        
        localUserId = PlayGamesPlatform.Instance.localUser.id;
        gameHasActiveProfile = true;
        playTime = (float)metadata.TotalTimePlayed.TotalSeconds;
        // Regeneration after load is measured from when the cloud save was last written.
        appMinimized = metadata.LastModifiedTimestamp;
        
        ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame; 
        savedGame.ReadBinaryData(metadata, OnLoadDataRead); 
    }
    
    private void OnLoadDataRead(SavedGameRequestStatus status, byte[] bytes) {
        if (status != SavedGameRequestStatus.Success) {
            Debug.Log(string.Format("OnLoadData status: {0}", status));
            return;
        }
        // The bytes are UTF-8 text holding encrypted JSON. A decryption exception becomes an empty
        // string, which Load treats as a fresh default profile.
        string json = Encoding.UTF8.GetString(bytes);
        try {
            json = StringCipher.Decrypt(json, "YOUR_SAVE_CIPHER_KEY");
        } catch (Exception) {
            json = string.Empty;
        }

        Load(json);
    }

    private void QuickSaveGoogle() {
        // Nothing is committed before a profile has loaded and a save slot is open.
        if (ActiveProfile == null || openSave == null) {
            return;
        }
        // Played time goes into the save metadata: playTime 3725.4 becomes 1 h 2 min 5.4 s.
        TimeSpan gameTime = TimeSpan.FromSeconds(playTime);

        ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;
        SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
            .WithUpdatedPlayedTime(gameTime)
            .WithUpdatedDescription("Saved game at " + DateTime.Now)
            .Build();
        string json = GetSaveJson();
        Debug.Log(json);
        json = StringCipher.Encrypt(json, "YOUR_SAVE_CIPHER_KEY");

        byte[] save = Encoding.UTF8.GetBytes(json);
        // The commit finishes asynchronously in OnSaveWritten, which only logs failures.
        savedGame.CommitUpdate(openSave, updatedMetadata, save, OnSaveWritten);
        DebugText.Write(string.Format("Game saved {0}", DateTime.Now));
    }

    private void OnSaveWritten(SavedGameRequestStatus status, ISavedGameMetadata metadata) {
        if(status != SavedGameRequestStatus.Success) {
            Debug.Log(string.Format("OnSaveWritten status: {0}", status));
            return;
        }
    }
}
