// Stand-in for Google Play Games' events client (GooglePlayGames.BasicApi.Events): counts increments in memory per event id and fetches them, answering on a later frame.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }

    public interface IEvent
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        string ImageUrl { get; }
        ulong CurrentCount { get; }
        EventVisibility Visibility { get; }
    }

    public interface IEventsClient
    {
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }

    internal class InMemoryEvent : IEvent
    {
        public string Id { get; set; }
        public string Name => Id;
        public string Description => string.Empty;
        public string ImageUrl => string.Empty;
        public ulong CurrentCount { get; set; }
        public EventVisibility Visibility => EventVisibility.Revealed;
    }

    internal class InMemoryEventsClient : IEventsClient
    {
        // The "cloud" counts, kept across sign-outs and platform resets unless cleared.
        static readonly Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

        internal static void ClearCloud()
        {
            counts.Clear();
        }

        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            if (eventId == null)
            {
                throw new ArgumentNullException(nameof(eventId));
            }
            counts.TryGetValue(eventId, out ulong count);
            counts[eventId] = count + stepsToIncrement;
        }

        // Answers on the next frame, as the service answers later, with the count at the call; an id never
        // incremented has count 0.
        public void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback)
        {
            if (eventId == null)
            {
                UnityEngine.Engine.Later(() => callback(ResponseStatus.InternalError, null));
                return;
            }
            counts.TryGetValue(eventId, out ulong count);
            UnityEngine.Engine.Later(() => callback(ResponseStatus.Success, new InMemoryEvent { Id = eventId, CurrentCount = count }));
        }
    }
}
