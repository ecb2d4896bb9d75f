// Stand-in for the star effect script of the end-game window: holds the number of stars to show.
using UnityEngine;

public class starFxController : MonoBehaviour
{
    public int ea;

    public void Reset()
    {
        ea = 0;
    }
}
