// Stand-in for Google Play Games' GooglePlayGames.BasicApi: client configuration and the shared status enums.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.HasEnableSaveGames;
        }

        public bool EnableSavedGames { get; }

        /// <summary>
        /// Only saved games can be switched on here; the real builder can also request an email,
        /// tokens and scopes.
        /// </summary>
        public class Builder
        {
            internal bool HasEnableSaveGames { get; private set; }

            public Builder EnableSavedGames()
            {
                HasEnableSaveGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
