// Stand-in for Google Play Games' PlayGamesPlatform: signing in signs in one local player at once; Events and SavedGame work on an in-memory "cloud".
using System;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser
    {
        readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        // The signed-in player's id, empty while signed out.
        public string id => platform.IsAuthenticated() ? PlayGamesPlatform.LocalPlayerId : string.Empty;

        public bool authenticated => platform.IsAuthenticated();
    }

    public class PlayGamesPlatform
    {
        public const string LocalPlayerId = "local-player";

        static PlayGamesPlatform instance;

        readonly BasicApi.SavedGame.InMemorySavedGameClient savedGames;
        readonly BasicApi.Events.InMemoryEventsClient events;
        bool authenticated;

        PlayGamesPlatform(BasicApi.PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
            localUser = new PlayGamesLocalUser(this);
            savedGames = new BasicApi.SavedGame.InMemorySavedGameClient(this);
            events = new BasicApi.Events.InMemoryEventsClient();
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(BasicApi.PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return instance;
            }
        }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            Instance.Configuration = configuration;
        }

        public BasicApi.PlayGamesClientConfiguration Configuration { get; private set; }

        public PlayGamesLocalUser localUser { get; }

        // Null until signed in.
        public BasicApi.Events.IEventsClient Events => authenticated ? events : null;

        // Refuses every request with AuthenticationError while signed out.
        public BasicApi.SavedGame.ISavedGameClient SavedGame => savedGames;

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        // Signs the local player in at once and answers synchronously.
        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = true;
            callback?.Invoke(true, string.Empty);
        }

        public void SignOut()
        {
            authenticated = false;
        }

        // For tests: forgets the platform (signed out, default configuration) and, unless keepCloud,
        // the cloud's saves and event counts too. keepCloud simulates a new start on the same account.
        public static void ResetForTests(bool keepCloud = false)
        {
            instance = null;
            if (!keepCloud)
            {
                BasicApi.SavedGame.InMemorySavedGameClient.ClearCloud();
                BasicApi.Events.InMemoryEventsClient.ClearCloud();
            }
        }
    }
}
