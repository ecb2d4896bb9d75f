/*
 * Logs a timestamp under the basis name each time a relay reports a unit entering or leaving
 * range, so timings can be compared per basis.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestTower : MonoBehaviour
{
    public Dictionary<string, List<float>> times = new Dictionary<string, List<float>>();

    public ViewRelayForTestTower[] Relays;

    public void Awake()
    {
        foreach(var relay in Relays)
        {
            relay.OnTriggerEnterRelayed += (name) => OnTowerRangeEnterExit(name);
            relay.OnTriggerExitRelayed += (name) => OnTowerRangeEnterExit(name);
        }
    }

    public void Reset()
    {
        times = new Dictionary<string, List<float>>();
    }

    public void OnTowerRangeEnterExit(string basisName)
    {
        // Enter and exit events share one list per name, so entries alternate in time order and
        // are not marked as enter or exit.
        if (!times.ContainsKey(basisName))
        {
            times.Add(basisName, new List<float>());
        }
        times[basisName].Add(Time.time);
    }
}
