/*
 * Draws an orbital platform's laser strikes on several targets at once. Each target gets its own
 * targeting circle, vertical beam and impact particles, kept in a dictionary keyed by target. When
 * the base reports a new pick, targets that are already tracked are attacked again straight away,
 * while new ones get their effects from a coroutine after a staggered wait. Tracked targets
 * missing from the pick, or whose die-start event fires, have their effects stopped and their
 * entries removed. Update keeps each beam and impact on its moving target and spins the tower, and
 * spawn handling tweens the materials and turns on the radar particles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LaserOrbitalPlatformTowerVisual : TowerVisual
{
    protected virtual void OnTargetsPicked(List<ITarget> targets, List<float> Damages)
    {
        // Spreads new targets over the first 24% of the attack cycle: with AttackDelay 1 and 5
        // targets the step is 1*0.24/4 = 0.06, so the fifth starts at 0.24. A single target gets
        // no step, which also avoids dividing by zero.
        float delay;
        if (targets.Count > 1)
        {
            delay = attacker.AttackDelay * 0.24f / (targets.Count - 1);
        }
        else
        {
            delay = 0;
        }

        
        for (int i = 0; i < targets.Count; i++)
        {
            // A tracked target already shows its effects, so only the attack is repeated, using
            // the damage at the same index; targets and Damages must therefore line up one to one.
            if (EffectsDictionary.ContainsKey(targets[i]))
            {
                attacker.SimpleAttack(targets[i], attacker.AttackDelay, Damages[i], Vector3.zero);
            }
            else
            {
                // New targets go through ShowTargeting, which attacks with a damage value of 1
                // rather than the entry from Damages.
                StartCoroutine(ShowTargeting(targets[i], i * delay, TowerType.Laser));
            }
        }

       
        // Targets are gathered first and removed afterwards because TargetDieStartEvent removes
        // entries from EffectsDictionary, which cannot change while its Keys are being enumerated.
        var toDestroyList = new List<ITarget>();
        foreach (var target in EffectsDictionary.Keys)
        {
            if (targets.Contains(target) == false)
            {
                toDestroyList.Add(target);
            }
        }

        foreach (var target in toDestroyList)
        {
            TargetDieStartEvent(target);
        }
    }
    /// <summary>
    /// Groups the three effects tied to one target. Laser and Impact stay null until ShowTargeting
    /// has filled them in.
    /// </summary>
    private class Triple
    {
        public TargetingCircle Circle;
        public LineRenderer Laser;
        public ParticleSystem Impact;
    }
    /// <summary>
    /// Expects t to be a key. Hides and stops the effects and sends the loop-sound stop, but leaves
    /// the dictionary entry for the caller to remove.
    /// </summary>
    private void StopEffect(ITarget t)
    {
        EffectsDictionary[t].Circle.Disable();
        EffectsDictionary[t].Circle.gameObject.SetActive(false);
        EffectsDictionary[t].Laser.gameObject.SetActive(false);
        EffectsDictionary[t].Impact.Stop();
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, false,
            MessengerMode.DONT_REQUIRE_LISTENER);
    }
    protected IEnumerator ShowTargeting(ITarget t, float delay, TowerType type, int AddID = 0, float DamagePercent = 1f)
    {
        yield return new WaitForSeconds(delay);
        // Checked again after the wait, because another coroutine may have added this target
        // during the delay.
        if (EffectsDictionary.ContainsKey(t) == false)
        {
            var circle =
                EffectsVisualManager.Link.GetEffect(TowerType.OrbitalPlatform, myElement).GetComponent<TargetingCircle>();
            circle.Follow(t.AttackPoint, 2.5f);
            circle.gameObject.SetActive(true);
            // The entry is created holding only the circle. It is added before the laser is
            // fetched, so Update must skip entries whose Laser is still null.
            EffectsDictionary.Add(t, new Triple()
            {
                Circle = circle
            });
            if (t != null)
            {
                // Subscribes so that a dying target's effects are torn down through
                // TargetDieStartEvent.
                t.DieStartEvent += TargetDieStartEvent;
            }
            
            var laser = EffectsVisualManager.Link.GetEffect(TowerType.Laser, myElement).GetComponent<LineRenderer>();
            Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, true,
                MessengerMode.DONT_REQUIRE_LISTENER);
            EffectsVisualManager.Link.AddMaterialToMove(laser.sharedMaterial, -4);
            laser.gameObject.SetActive(true);
            // The beam is vertical, starting Height units above the attack point and ending at it.
            // Update redraws it the same way every frame.
            laser.SetPosition(0, t.AttackPoint.position + Vector3.up * Height);
            laser.SetPosition(1, t.AttackPoint.position);
            EffectsDictionary[t].Laser = laser;

            EffectsDictionary[t].Impact =
                EffectsVisualManager.Link.SetImpact(t.AttackPoint.position, Quaternion.LookRotation(Vector3.up), TowerType.Laser, myElement);
            // Subtracts the stagger already waited from the attack delay: with AttackDelay 1 and a
            // 0.06 wait, 0.94 is passed.
            attacker.SimpleAttack(t, attacker.AttackDelay - delay, 1, Vector3.zero);
        }

    }
    private void TargetDieStartEvent(ITarget target)
    {
        if (target != null)
        {
            StopEffect(target);
            EffectsDictionary.Remove(target);
            // Unsubscribing here means a target that has been cleaned up is not handled a second
            // time.
            target.DieStartEvent -= TargetDieStartEvent;
        }
    }
    public ParticleSystem RadarPS1;
    public ParticleSystem RadarPS2;
    public RelayAttacker attacker;
    /// <summary>
    /// Created lazily by whichever runs first, Update or OnSpawnStartEvent, which is why OnDestroy
    /// checks it for null.
    /// </summary>
    private Dictionary<ITarget, Triple> EffectsDictionary;

    public float Height;
    
    private void Update()
    {
        if (EffectsDictionary == null)
        {
            EffectsDictionary = new Dictionary<ITarget, Triple>();
        }

        foreach (var t in EffectsDictionary.Keys)
        {
            // Only entries whose ShowTargeting has finished have a Laser and an Impact to move.
            if (EffectsDictionary[t].Laser != null)
            {
                EffectsDictionary[t].Laser.SetPosition(0, t.AttackPoint.position + Vector3.up * Height);
                EffectsDictionary[t].Laser.SetPosition(1, t.AttackPoint.position);

                EffectsDictionary[t].Impact.transform.position = t.AttackPoint.position;
            }
            
        }

        // Spins the tower 5 degrees per second around Y, independent of frame rate.
        MoveTower.transform.Rotate(0, 5 * Time.deltaTime, 0);
    }

    /// <summary>
    /// Left empty because this tower's attacks are driven by OnTargetsPicked instead.
    /// </summary>
    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
       
    }

    /// <summary>
    /// The cast requires MyBase to be an OrbitalPlatformBase.
    /// </summary>
    protected override void AddEvents()
    {
        base.AddEvents();
        ((OrbitalPlatformBase) MyBase).TargetsPickedEvent += OnTargetsPicked;

    }


    protected override void OnSpawnStartEvent()
    {
        if (EffectsDictionary == null)
        {
            EffectsDictionary = new Dictionary<ITarget, Triple>();
        }
        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = UnityEngine.Object.Instantiate(StealthMaterial);
        }
        
        // If a spawn tween exists, setting the material, enabling the effects and SpawnEnd all
        // wait for it to complete. Otherwise they run at once, skipping SetMaterial.
        TweenInvisible(false, SpawnTime);

        if (spawnTweener != null)
        {
            spawnTweener.onComplete += () =>
            {
                SetMaterial(myElement);
                SetUpEffects();
                MyBase.SpawnEnd();
            };
        }
        else
        {
            SetUpEffects();
            MyBase.SpawnEnd();
        }
        if (HpBar != null)
        {
            HpBar.gameObject.SetActive(false);    
        }
          
    }
    protected override void MakeTowerInvisible(float time)
    {
        // Killing the spawn tween stops its completion callback, so the effects are not switched
        // back on after DisableEffects.
        spawnTweener.Kill();
        DisableEffects();
        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = UnityEngine.Object.Instantiate(StealthMaterial);
        }

        TweenInvisible(true, time);
    }
    public override void SetVisible(bool visible)
    {
        if (visible)
        {
            SetMaterial(myElement);
        }
        else
        {
            SetMaterial(StealthMaterial);
        }
    }
    protected override void SetUpEffects()
    {
        // Both radar particle systems take the emission colour of the tower's element.
        RadarPS1.startColor = MyAssetStaticManager.GetEmmisionTowerColor(myElement);
        RadarPS2.startColor = MyAssetStaticManager.GetEmmisionTowerColor(myElement);
        RadarPS1.gameObject.SetActive(true);
        RadarPS2.gameObject.SetActive(true);
    }

    protected override void UnSubscribe()
    {
        base.UnSubscribe();
        ((OrbitalPlatformBase) MyBase).TargetsPickedEvent -= OnTargetsPicked;

    }
    

    /// <summary>
    /// Stops every remaining effect and detaches the die-start handlers so that destroyed targets
    /// do not call back into this object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (EffectsDictionary != null)
        {
            foreach (var target in EffectsDictionary.Keys)
            {
                StopEffect(target);
                target.DieStartEvent -= TargetDieStartEvent;
            }
            EffectsDictionary.Clear();
        }
    }

}
