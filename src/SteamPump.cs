/*
 * Plays the assigned particle system when ShowShmoke is called.
 */
using UnityEngine;
using DG.Tweening;

public class SteamPump : MonoBehaviour
{
    [SerializeField]
    ParticleSystem ps;
    public void ShowShmoke()
    {
        ps.Play();
    }
}
