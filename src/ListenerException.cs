using System;

/// <summary>
/// Thrown when a listener's signature differs from the listeners already added to that event.
/// </summary>
public class ListenerException : Exception
{
    public ListenerException(string msg) : base(msg)
    {
    }
}
