// Stand-in for Google Play Games' saved games client (GooglePlayGames.BasicApi.SavedGame): keeps saves in memory by name; open metadata is needed to read or commit, and a commit closes it.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged,
        UseManual,
        UseLastKnownGood,
        UseMostRecentlySaved
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        string CoverImageURL { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        SavedGameMetadataUpdate(Builder builder)
        {
            IsDescriptionUpdated = builder.descriptionUpdated;
            UpdatedDescription = builder.description;
            IsPlayedTimeUpdated = builder.playedTime.HasValue;
            UpdatedPlayedTime = builder.playedTime;
        }

        public bool IsDescriptionUpdated { get; }
        public string UpdatedDescription { get; }
        public bool IsPlayedTimeUpdated { get; }
        public TimeSpan? UpdatedPlayedTime { get; }

        /// <summary>
        /// This builder offers no cover image update, which the real builder has as
        /// WithUpdatedPngCoverImage.
        /// </summary>
        public struct Builder
        {
            internal bool descriptionUpdated;
            internal string description;
            internal TimeSpan? playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description ?? throw new ArgumentNullException(nameof(description));
                descriptionUpdated = true;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                // This stub refuses a negative play time, while the real builder instead refuses
                // one longer than ulong.MaxValue milliseconds.
                if (newPlayedTime.TotalMilliseconds < 0)
                {
                    throw new InvalidOperationException("Negative play time");
                }
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(this);
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    internal class InMemorySavedGameMetadata : ISavedGameMetadata
    {
        public bool IsOpen { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Always empty in this stub, which keeps no cover image; the real metadata gives the URL
        /// of the save's cover image.
        /// </summary>
        public string CoverImageURL => string.Empty;
        public TimeSpan TotalTimePlayed { get; set; }
        public DateTime LastModifiedTimestamp { get; set; }
    }

    internal class InMemorySavedGameClient : ISavedGameClient
    {
        class StoredSave
        {
            public byte[] Data = new byte[0];
            public string Description = string.Empty;
            public TimeSpan PlayedTime = TimeSpan.Zero;
            public DateTime Modified;
        }

        // The "cloud", by save name; kept across sign-outs and platform resets unless cleared.
        static readonly Dictionary<string, StoredSave> saves = new Dictionary<string, StoredSave>();

        readonly PlayGamesPlatform platform;

        internal InMemorySavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        internal static void ClearCloud()
        {
            saves.Clear();
        }

        // Answers at once with open metadata; a name not saved before is created empty (no data,
        // no play time, stamped now).
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // The source and strategy arguments are ignored, as each name holds a single copy and
            // no conflict can arise, and the callback runs before this method returns; the real
            // client uses both arguments and answers later.
            if (!platform.IsAuthenticated())
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (string.IsNullOrEmpty(filename))
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!saves.TryGetValue(filename, out StoredSave save))
            {
                save = new StoredSave { Modified = DateTime.Now };
                saves[filename] = save;
            }
            callback(SavedGameRequestStatus.Success, Describe(filename, save, true));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameRequestStatus status = Check(metadata, out StoredSave save);
            completedCallback(status, status == SavedGameRequestStatus.Success ? (byte[])save.Data.Clone() : null);
        }

        // Stores the bytes, the updated play time and description and a new time stamp, closes the
        // given metadata and answers with the saved (closed) metadata.
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Check(metadata, out StoredSave save);
            if (status == SavedGameRequestStatus.Success && updatedBinaryData == null)
            {
                status = SavedGameRequestStatus.BadInputError;
            }
            if (status != SavedGameRequestStatus.Success)
            {
                callback(status, null);
                return;
            }
            save.Data = (byte[])updatedBinaryData.Clone();
            if (updateForMetadata.IsPlayedTimeUpdated)
            {
                save.PlayedTime = updateForMetadata.UpdatedPlayedTime.Value;
            }
            if (updateForMetadata.IsDescriptionUpdated)
            {
                save.Description = updateForMetadata.UpdatedDescription;
            }
            save.Modified = DateTime.Now;
            ((InMemorySavedGameMetadata)metadata).IsOpen = false;
            callback(SavedGameRequestStatus.Success, Describe(metadata.Filename, save, false));
        }

        // Refuses a signed-out player, missing or foreign metadata, and closed metadata.
        SavedGameRequestStatus Check(ISavedGameMetadata metadata, out StoredSave save)
        {
            save = null;
            if (!platform.IsAuthenticated())
            {
                return SavedGameRequestStatus.AuthenticationError;
            }
            InMemorySavedGameMetadata ours = metadata as InMemorySavedGameMetadata;
            if (ours == null || !ours.IsOpen || !saves.TryGetValue(ours.Filename, out save))
            {
                return SavedGameRequestStatus.BadInputError;
            }
            return SavedGameRequestStatus.Success;
        }

        static InMemorySavedGameMetadata Describe(string filename, StoredSave save, bool open)
        {
            return new InMemorySavedGameMetadata
            {
                IsOpen = open,
                Filename = filename,
                Description = save.Description,
                TotalTimePlayed = save.PlayedTime,
                LastModifiedTimestamp = save.Modified
            };
        }
    }
}
