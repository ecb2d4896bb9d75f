/// <summary>
/// Listener requirement modes; DONT_REQUIRE_LISTENER is zero and so the default.
/// </summary>
public enum MessengerMode
{
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER
}
