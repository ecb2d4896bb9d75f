/*
 * Holds an Inspector-editable count of waves already passed, starting at zero.
 */
using UnityEngine;

public class WaveWinner : MonoBehaviour
{
    [Tooltip("Количество волн уже пройденно")]
    public int wave = 0;
}
