/*
 * Serializable record pairing a Key with a prefab, sound name and volume.
 */
using System;
using UnityEngine;

[Serializable]
public class Effect
{
    public Key MyKey;
    public GameObject Prefab;
    public string Sound;
    public float Volume;
}
