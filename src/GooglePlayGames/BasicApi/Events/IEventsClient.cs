/*
 * Fetches all events, or one event by id, from a chosen source, and hands results to callbacks
 * together with a status. IncrementEvent takes an unsigned step count and returns nothing.
 */
using System;
using System.Collections.Generic;
namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void FetchAllEvents (DataSource source, System.Action<ResponseStatus,List<IEvent>> callback);
        void FetchEvent (DataSource source, string eventId, System.Action<ResponseStatus,IEvent> callback);
        void IncrementEvent (string eventId, uint stepsToIncrement);
    }
}
