/*
 * Relays its orbital AI's TargetsPickedEvent to its own subscribers. It subscribes in
 * SubscribeToEvents and unsubscribes in OnDestroy, and the event is skipped when nobody listens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public  class OrbitalPlatformBase : TowerBase
{

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        (myAI as OrbitalPlatformAI).TargetsPickedEvent += OnTargetsPickedEvent;
    }

    public event Action<List<ITarget>, List<float>> TargetsPickedEvent;

    private void OnTargetsPickedEvent(List<ITarget> targets, List<float> Damages)
    {
        if (TargetsPickedEvent == null)
            return;
        TargetsPickedEvent(targets, Damages);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        (myAI as OrbitalPlatformAI).TargetsPickedEvent -= OnTargetsPickedEvent;
    }
    public override void SpawnEnd()
    {
        base.SpawnEnd();
    }
}
