/*
 * Routes named events to listeners by a string key. Every Messenger class, whatever its argument
 * count, stores into the one table in MessengerInternal, so an event name is bound to the delegate
 * type of its first listener, and adding, removing or broadcasting with another type throws. A
 * broadcast fetches the combined delegate as it is at that moment and invokes it. When the name
 * has no listeners, a broadcast throws in REQUIRE_LISTENER mode and otherwise does nothing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Listener table shared by all Messenger classes. An event name holds listeners of one signature.
/// </summary>
internal static class MessengerInternal
{
    /// <summary>
    /// Holds one combined delegate per event name; RemoveListener deletes a name once its last
    /// listener is gone.
    /// </summary>
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Delegate listener)
    {
        Delegate d;
        // A missing name leaves d null, and Delegate.Combine(null, listener) returns listener
        // itself, so the first listener fixes the name's delegate type.
        eventTable.TryGetValue(eventType, out d);
        CheckSignature(eventType, d, listener);
        // Adding the same handler twice makes it run twice per broadcast.
        eventTable[eventType] = Delegate.Combine(d, listener);
    }

    /// <summary>
    /// Removing a listener that is not there does nothing.
    /// </summary>
    public static void RemoveListener(string eventType, Delegate listener)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
            return;
        // A listener of another type throws here even if it was never added.
        CheckSignature(eventType, d, listener);
        // Delegate.Remove takes out only the last matching occurrence, so a handler added twice
        // needs two removals.
        d = Delegate.Remove(d, listener);
        // Dropping the emptied entry lets the name later take listeners of another signature.
        if (d == null)
            eventTable.Remove(eventType);
        else
            eventTable[eventType] = d;
    }

    /// <summary>
    /// Delegates never change once made, so the returned list stays as it is while it runs, even
    /// when a listener adds or removes listeners. Null means nobody listens.
    /// </summary>
    public static T GetListeners<T>(string eventType, MessengerMode mode) where T : Delegate
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        if (d == null)
        {
            if (mode == MessengerMode.REQUIRE_LISTENER)
                throw new BroadcastException(string.Format("Broadcasting \"{0}\" but nobody listens to it.", eventType));
            return null;
        }
        // This cast fails when the listeners were added with another argument list, e.g. through
        // Messenger<int> and then broadcast through Messenger.
        T listeners = d as T;
        if (listeners == null)
            throw new BroadcastException(string.Format("Broadcasting \"{0}\" as {1}, but its listeners are {2}.", eventType, typeof(T).Name, d.GetType().Name));
        return listeners;
    }

    private static void CheckSignature(string eventType, Delegate d, Delegate listener)
    {
        if (d != null && d.GetType() != listener.GetType())
            throw new ListenerException(string.Format("Listener of \"{0}\" is {1}, but the event's listeners are {2}.", eventType, listener.GetType().Name, d.GetType().Name));
    }
}

/// <summary>
/// Event bus without arguments. A broadcast without a mode does not require a listener.
/// </summary>
public static class Messenger
{
    public static void AddListener(string eventType, Callback handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        // A listener that throws stops the listeners after it in the chain, and the exception
        // reaches the caller.
        MessengerInternal.GetListeners<Callback>(eventType, mode)?.Invoke();
    }
}

/// <summary>
/// The type arguments make the delegate type, so Messenger&lt;int&gt; and Messenger&lt;float&gt;
/// clash on the same name.
/// </summary>
public static class Messenger<T>
{
    public static void AddListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback<T> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, T arg1, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.GetListeners<Callback<T>>(eventType, mode)?.Invoke(arg1);
    }
}

public static class Messenger<T, U>
{
    public static void AddListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback<T, U> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.GetListeners<Callback<T, U>>(eventType, mode)?.Invoke(arg1, arg2);
    }
}

public static class Messenger<T, U, V>
{
    public static void AddListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback<T, U, V> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.GetListeners<Callback<T, U, V>>(eventType, mode)?.Invoke(arg1, arg2, arg3);
    }
}
