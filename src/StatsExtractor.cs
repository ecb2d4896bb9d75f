/*
 * Holds a reference to a game object set in the editor, with no behaviour of its own.
 */
using UnityEngine;

public class StatsExtractor : MonoBehaviour
{
    public GameObject MyObject;
}
