using System;

/// <summary>
/// Thrown when a broadcast needs a listener and has none, or its arguments do not match the
/// listeners of that event.
/// </summary>
public class BroadcastException : Exception
{
    public BroadcastException(string msg) : base(msg)
    {
    }
}
