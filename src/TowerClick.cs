/*
 * Broadcasts the tower on this object when it is clicked, with no listener required.
 */
using UnityEngine;

public class TowerClick : MonoBehaviour 
{

	private TowerBase baseControl;

	void Awake()
	{
		// Cached once in Awake and sent with every click.
		baseControl = GetComponent<TowerBase>();
	}

    void OnClick ()
	{
        Messenger<TowerBase>.Broadcast("tower_click", baseControl, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
