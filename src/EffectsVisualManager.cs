/*
 * Acts as the scene-wide source of combat visuals: towers, units and projectiles call into the
 * static Link to get laser and lightning lines, bullets, mortar shells, Gauss shots, status
 * markers, floating texts, mines, impacts, muzzle flashes, projectiles and beams. Effects are
 * taken from pools that grow by Instantiate when no free instance is found, and are recycled by
 * deactivating them or by returning them to a stack or list. Status markers (burn, desol, charge,
 * stun, fear, debuff) are tracked per owner in dictionaries, so an Add and its Remove must use the
 * same key. Update drives the per-frame work: it scrolls mine circles and registered materials,
 * redraws rocket disabler arcs, and redraws or expires the laser and lightning lines registered by
 * DrawAdditionalAttack. Aura balls and disabler arcs share the quadratic Bezier sampler in
 * GetPointsOfArc.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Meant to live as a single instance: Awake keeps the first component as Link and destroys any
/// later ones, so callers reach the manager through that static field rather than holding their own
/// reference.
/// </summary>
public class EffectsVisualManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and null until the first instance has run Awake, so code that runs earlier in
    /// startup cannot use it yet.
    /// </summary>
    public static EffectsVisualManager Link;
    // tower effectPrefab per element
    [SerializeField] private List<GameObject> LaserRender;

    /// <summary>
    /// Laser and lightning attacks registered by DrawAdditionalAttack. Each frame Update redraws an
    /// entry until its time passes, then hides its lines and end objects and hands them back to
    /// their pools.
    /// </summary>
    private List<AttackEffectsData> LaserList = new List<AttackEffectsData>();

    /// <summary>
    /// End-of-laser objects indexed by (int)ElementType, in the same order as LaserRender.
    /// GetEndLaserObject finds pooled clones by checking whether their name contains this prefab's
    /// name.
    /// </summary>
    [SerializeField] private GameObject[] LaserDestruction;

    // bullets for guns
    [SerializeField] private GameObject[] BulletPrefabs;

    /// <summary>
    /// Cloned as an NGUI child of this object by GetGaussTowerProjectile.
    /// </summary>
    [SerializeField] private GameObject GaussTowerProjectilePrefab;

    /// <summary>
    /// Mortar shell prefabs, indexed by (int)element in GetMortarBullet.
    /// </summary>
    [SerializeField] private GameObject[] MortarBullet;

    // lightning
    [SerializeField] private GameObject LightningBeamPrefab;
    /// <summary>
    /// GetLightningLineRenderer picks from this array by element: index 0 None, 1 Air, 2 Fire, 3
    /// Water, 4 Earth. This is a mapping of its own and does not rely on casting the enum.
    /// </summary>
    [SerializeField] private Texture[] LightningTexture;

    const float textureScrollSpeed = 8f;
    const float textureLengthScale = 3f;

    /// <summary>
    /// Cloned by GetRocketNum, which halves the scale of each new rocket.
    /// </summary>
    [SerializeField] private GameObject RocketPrefab;

    /// <summary>
    /// Template cloned by AddImmortalEffect. The list below keeps every clone, and a clone is
    /// reused while its isFree flag is set.
    /// </summary>
    [SerializeField] private ImmortalSphere immortalSphere;
    private List<ImmortalSphere> immortalEffects = new List<ImmortalSphere>();

    /// <summary>
    /// Prefab for the AOEHealerVisual instances handed out by GetFreeEffect.
    /// </summary>
    [SerializeField] private GameObject aoeEffect;

    /// <summary>
    /// ShowAOEOnKillEffect clones AOEDamageOnKill and casts the clone to AOEOnKillVisualEffect, so
    /// that field must hold a component of that type.
    /// </summary>
    public VisualEffect AOEDamageOnKill;
    public VisualEffect AOEStunOnKill;
    public VisualEffect AOESlowOnKill;

    /// <summary>
    /// Healer visuals handed out by GetFreeEffect. An entry is reused once its isActive flag is
    /// false.
    /// </summary>
    private List<AOEHealerVisual> effects = new List<AOEHealerVisual>();

    public BurnEffectVisual BurnPrefab;

    /// <summary>
    /// Burn markers keyed by target, plus a stack of parked markers. Both are created lazily: the
    /// dictionary in AddBurn and the stack in RemoveBurn.
    /// </summary>
    private Dictionary<ITarget, BurnEffectVisual> BurnEffectsInUse;
    private Stack<BurnEffectVisual> FreeBurnEffect;

    public DesolEffectVisual DesolPrefab;

    private Dictionary<ITarget, DesolEffectVisual> DesolEffectsInUse;
    private Stack<DesolEffectVisual> FreeDesolEffect;

    public ChargeVisual ChargePrefab;

    /// <summary>
    /// Charge indicators keyed by tower. SetChargeValue writes into the entry for its tower.
    /// </summary>
    private Dictionary<TowerBase, ChargeVisual> ChargeEffectsInUse;
    private Stack<ChargeVisual> FreeChargeEffect;

    public GameObject TowerTextLevelUp;
    /// <summary>
    /// Pooled level-up texts. An entry counts as free while it is inactive, and AnimateTowerText
    /// deactivates it at the end of its tween chain.
    /// </summary>
    private List<GameObject> freeLevelUps = new List<GameObject>();

    public GameObject TowerTextCombo;
    /// <summary>
    /// Pooled combo texts, handled by the same free-when-inactive rule as the level-up texts.
    /// </summary>
    private List<GameObject> freeCombos = new List<GameObject>();

    /// <summary>
    /// Length in seconds of each of the three scale steps in AnimateTowerText, so one text shows
    /// for about 0.9 s in total.
    /// </summary>
    private const float timeToScaleTowerText = 0.3f;

    [SerializeField] private GameObject unitsRevenuePrefab;
    /// <summary>
    /// EnergyText pool shared by revenue and energy messages. An entry is free while its GameObject
    /// is inactive.
    /// </summary>
    private List<EnergyText> unitsRevenues = new List<EnergyText>();

    public TextMesh TextPrefab;

    /// <summary>
    /// Crit texts parked after their move tween ends. ShowCrit creates the stack before its first
    /// use.
    /// </summary>
    private Stack<TextMesh> FreeTexts;

    /// <summary>
    /// Stack that FreeAoeBurn pushes onto and SetUpAoeBurn pops from.
    /// </summary>
    private Stack<AOEBurnVisual> FreeAOEBurnEffect;

    int[] AoeBurnPoolCount;

    public AOEBurnVisual AoeBurnPrefab;
    List<AOEBurnVisual>[] AoeBurnObjectPool;

    /// <summary>
    /// Stun markers keyed by target, with a stack of parked markers. Both are created lazily, like
    /// the burn pool.
    /// </summary>
    private Dictionary<ITarget, StunEffectVisual> StunEffectsInUse;
    private Stack<StunEffectVisual> FreeStunEffect;

    public StunEffectVisual StunPrefab;

    /// <summary>
    /// Debuff markers keyed by the Buff object rather than by the target, and built from
    /// FearEffectVisual components.
    /// </summary>
    private Dictionary<Buff, FearEffectVisual> DeBuffEffectsInUse;
    private Stack<FearEffectVisual> FreeDeBuffEffect;

    public FearEffectVisual DeBuffPrefab;

    /// <summary>
    /// Fear markers keyed by target. They use the same component type as the debuff pool, but the
    /// two pools are kept apart.
    /// </summary>
    private Dictionary<ITarget, FearEffectVisual> FearEffectsInUse;
    private Stack<FearEffectVisual> FreeFearEffect;

    public FearEffectVisual FearPrefab;

    [SerializeField] private GameObject auraBallPrefab;
    /// <summary>
    /// The Bezier control point sits 15 units above the midpoint of start and end, so the ball's
    /// apex is 7.5 above that midpoint. The flight takes about 1 s, spread over 11 steps.
    /// </summary>
    private const float auraHeight = 15f;
    private const float timeToAuraBallMove = 1f;
    /// <summary>
    /// Aura balls count as free while inactive in the hierarchy.
    /// </summary>
    private List<AuraBallVisual> auraBallsList = new List<AuraBallVisual>();

    /// <summary>
    /// LineRenderers shared by the persistent rocket disabler arcs and by the short disable
    /// flashes. An inactive renderer is free.
    /// </summary>
    private List<LineRenderer> towerDisableRenderersList = new List<LineRenderer>();
    /// <summary>
    /// Maps each (disabler, tower) pair to the arc renderer that CheckActiveDisablers redraws
    /// between them every frame.
    /// </summary>
    private Dictionary<MPair<RocketDisabler, TowerBase>, LineRenderer> activeDisablers =
        new Dictionary<MPair<RocketDisabler, TowerBase>, LineRenderer>();
    /// <summary>
    /// DrawArc sets the texture tiling to distance / 5 and scrolls the texture offset by deltaTime
    /// * 1 on each call.
    /// </summary>
    private const float textureScrollSpeedDisabler = 1f;
    private const float textureLengthScaleDisabler = 5f;
    /// <summary>
    /// Height of the control point above the chord midpoint for disabler arcs. The visible apex is
    /// half of this, 3.5 units.
    /// </summary>
    private const float disablerArcHeight = 7f;
    [SerializeField] private GameObject TowerDisablePrefab;
    /// <summary>
    /// Scratch field that carries a key out of a foreach over activeDisablers, because a dictionary
    /// cannot be changed while it is being enumerated.
    /// </summary>
    private MPair<RocketDisabler, TowerBase> neededKey;

    [SerializeField] private GameObject terranDesablerEffectPrefab;
    /// <summary>
    /// Particle systems that are reused once they stop playing.
    /// </summary>
    private List<ParticleSystem> terranDesablerList = new List<ParticleSystem>();

    [SerializeField] private GameObject PaladinEffect;
    /// <summary>
    /// Parked paladin effects. ReturnPaladinEffect pushes each one back one second after use.
    /// </summary>
    private Stack<GameObject> FreePaladinEffect;

    [SerializeField] private GameObject OrbitalPlatformExplosionPrefab;
    /// <summary>
    /// Explosion systems that are reused once isEmitting is false.
    /// </summary>
    private List<ParticleSystem> OrbitalPlatformExplosions = new List<ParticleSystem>();

    /// <summary>
    /// Scratch vector for a mortar shell's midpoint. DOMove receives a copy when it is called, so
    /// overwriting it for the next target does not move earlier shells.
    /// </summary>
    private Vector3 tmp;

    /// <summary>
    /// Only AOEOnKill produces a visual. OnDie, OnHit and any other type do nothing.
    /// </summary>
    public void ShowEffect(Vector3 pos, EffectType type, ElementType element, ModulePrototypeInterLayer[] modes, float aoe)
    {
        switch (type)
        {
            case EffectType.AOEOnKill:
                ShowAOEOnKillEffect(pos, element, modes, aoe);
                break;
            case EffectType.OnDie:
                break;
            case EffectType.OnHit:
                break;
        }
    }

    /// <summary>
    /// Forwards to the string overload, using the basis object's name to select the attack style.
    /// </summary>
    public void DrawAdditionalAttack(ElementType element, Basis mBasis, System.Action OnComplete, ITarget originalTarget, float time = 0f, params ITarget[] targets)
    {
        DrawAdditionalAttack(element, mBasis.name, OnComplete, originalTarget, time, targets);
    }

    /// <summary>
    /// Draws a secondary hit from originalTarget to each entry in targets, choosing the visual by
    /// basis name. Laser and Tesla kinds register lines that Update keeps redrawing until their end
    /// time, and they call OnComplete at once. Gauss, bullet and mortar kinds call OnComplete once
    /// per target when that target's shot lands, so three live targets mean three calls. Every
    /// branch overwrites the time argument.
    /// </summary>
    public void DrawAdditionalAttack(ElementType element, string mBasisName, System.Action OnComplete, ITarget originalTarget, float time = 0f, params ITarget[] targets)
    {
        AttackEffectsData laserTower = new AttackEffectsData();
        // A random suffix makes the name distinct, for example Laser_123456. Unity's integer
        // Random.Range excludes its maximum, so the suffix runs from 10000 to 999998.
        laserTower.towerName = mBasisName + "_" + Random.Range(10000, 999999);
        laserTower.element = element;
        laserTower.OnComplete = OnComplete;
        laserTower.originalTarget = originalTarget;
        laserTower.targets = targets;
        laserTower.time = time;

        switch (mBasisName)
        {
            // A solid-state laser lasts 0.2 s, with one line renderer and one end object per
            // target. DrawLine pairs them with targets by index.
            case "LaserSolidState":
                laserTower.time = 0.2f;
                laserTower.isLightning = false; 
                foreach (var target in laserTower.targets)
                {
                    laserTower.laserLineList.Add(GetLaserLineRederer(element));
                    laserTower.LaserEnd.Add(GetEndLaserObject(element));
                }
                // Time.time is added once, so the end time is Time.time + 0.2 whatever the target
                // count.
                laserTower.time += Time.time;
                // Drawn at once so the beam appears this frame, without waiting for the next
                // Update.
                DrawLine(laserTower);
                LaserList.Add(laserTower);
                // OnComplete fires immediately, not when the beam fades.
                OnComplete();
                break;
            case "Laser":
            case "LaserV2":
                // Standard lasers last only 0.05 s, about three frames at 60 fps.
                laserTower.time = 0.05f;
                laserTower.isLightning = false; 
                foreach (var target in laserTower.targets)
                {
                    laserTower.laserLineList.Add(GetLaserLineRederer(element));
                    laserTower.LaserEnd.Add(GetEndLaserObject(element));
                }
                laserTower.time += Time.time;
                DrawLine(laserTower);
                LaserList.Add(laserTower);
                OnComplete();
                break;
            // Each target gets a pooled Gauss projectile, initialized with the target's and
            // originalTarget's attack points, the element, a callback and laserTower.time (0.3).
            // The callback ignores its four arguments and only reports completion.
            case "Gauss":
            case "GaussPremium":
                laserTower.time = 0.3f;
                foreach (var target in targets)
                {
                    GaussTowerProjectile proj = GetGaussTowerProjectile();
                    // A null target, or an empty projectile slot, gets no shot and therefore no
                    // OnComplete call.
                    if (target != null && proj != null)
                    {
                        proj.Init(target.AttackPoint.position, element, originalTarget.AttackPoint.position, (a, b, d, e) =>
                        {
                            OnComplete();
                        }, 0f, laserTower.time);
                    }
                }
                break;
            // Rocket-style bases use the gatling bullet. It starts at originalTarget, faces the
            // target and moves at speed 50 (units per second, through SetSpeedBased) to the
            // target's position read now, so it does not follow a moving target.
            case "Arrows":
            case "Rocket":
            case "RocketPremium":
                laserTower.time = 0.3f;
                foreach (var target in targets)
                {
                    if (target != null && originalTarget != null)
                    {
                        GameObject bullet = GetGatlingBullet(element);
                        bullet.transform.position = originalTarget.AttackPoint.position;
                        bullet.transform.LookAt(target.AttackPoint.position);
                        bullet.SetActive(true);
                        // The completion handler hides the bullet, which returns it to the
                        // inactive pool, and then reports the hit.
                        bullet.transform.DOMove(target.AttackPoint.position, 50, false).SetSpeedBased().onComplete += () =>
                        {
                            bullet.SetActive(false);
                            OnComplete();
                        };
                    }
                }
                break;
            // Two-leg flight at speed 10: first to a point 1 unit above the midpoint, then on to
            // the target. For example, from (0,0,0) to (10,0,0) the apex is (5,1,0).
            case "Mortar":
                laserTower.time = 0.3f;
                foreach (var target in targets)
                {
                    if (target != null && originalTarget != null)
                    {
                        GameObject bullet = GetMortarBullet(element);
                        bullet.transform.position = originalTarget.AttackPoint.position;
                        bullet.transform.LookAt(target.AttackPoint.position);
                        bullet.SetActive(true);
                        tmp = (target.AttackPoint.position + originalTarget.AttackPoint.position) / 2;
                        tmp.y += 1;
                        bullet.transform.DOMove(tmp, 10, false).SetSpeedBased().onComplete += () =>
                        {
                            // The second leg reads target.AttackPoint.position only when the first
                            // leg ends, so it aims at where the target is at that moment. The
                            // foreach variable is captured per iteration, so each shell keeps its
                            // own target.
                            bullet.transform.DOMove(target.AttackPoint.position, 10, false).SetSpeedBased().onComplete += () =>
                            {
                                bullet.SetActive(false);
                                OnComplete();
                            };
                        };
                    }
                }
                break;
            // Lightning uses pooled beam renderers and no end objects, so LaserEnd stays empty and
            // DrawLine does not position any.
            case "TeslaV2":
            case "Tesla":
                laserTower.time = 0.2f;
                laserTower.isLightning = true;
                foreach (var target in laserTower.targets)
                {
                    laserTower.laserLineList.Add(GetLightningLineRenderer(element));
                }
                // Time.time is added once, so the end time is Time.time + 0.2 whatever the target
                // count.
                laserTower.time += Time.time;
                DrawLine(laserTower);
                LaserList.Add(laserTower);
                OnComplete();
                break;
            // Any other basis name falls back to the gatling bullet path, the same as Arrows and
            // the rocket kinds.
            default:
                laserTower.time = 0.3f;
                foreach (var target in targets)
                {
                    if (target != null && originalTarget != null)
                    {
                        GameObject bullet = GetGatlingBullet(element);
                        bullet.transform.position = originalTarget.AttackPoint.position;
                        bullet.transform.LookAt(target.AttackPoint.position);
                        bullet.SetActive(true);
                        bullet.transform.DOMove(target.AttackPoint.position, 50, false).SetSpeedBased().onComplete += () =>
                        {
                            bullet.SetActive(false);
                            OnComplete();
                        };
                    }
                }
                break;

        }
    }

    /// <summary>
    /// Reuses the first sphere whose isFree is set. Otherwise it clones a new one under this
    /// manager and starts it hidden, and Show then presents it. The position is copied once, so the
    /// sphere does not follow tr.
    /// </summary>
    public void AddImmortalEffect(Transform tr)
    {
        ImmortalSphere immortalImage = null;
        foreach (var effect in immortalEffects)
        {
            if (effect.isFree)
            {
                immortalImage = effect;
                break;
            }
        }
        if (immortalImage == null)
        {
            immortalEffects.Add(Instantiate(immortalSphere));
            immortalEffects[immortalEffects.Count-1].transform.parent = transform;
            immortalImage = immortalEffects[immortalEffects.Count-1];
            immortalImage.gameObject.SetActive(false);
        }
        immortalImage.transform.position = tr.position;
        immortalImage.Show();
    }

    /// <summary>
    /// Searches linearly for an inactive healer visual. When none is free, the pool grows by adding
    /// a new NGUI child of this object.
    /// </summary>
    public AOEHealerVisual GetFreeEffect(Vector3 position)
    {
        // A free pooled effect is moved to this position; only a new instance gets the rotation.
        foreach (var effect in effects)
        {
            if (!effect.isActive)
            {
                effect.transform.position = position;
                return effect;
            }
        }
        effects.Add(NGUITools.AddChild(gameObject, aoeEffect.gameObject).GetComponent<AOEHealerVisual>());
        effects[effects.Count-1].transform.position = position; 
        effects[effects.Count-1].transform.localRotation = Quaternion.Euler(-90, 90, 90);
        return effects[effects.Count-1];
    }

    /// <summary>
    /// Does nothing if the target already has a burn marker. A marker comes from FreeBurnEffect
    /// when the stack holds any, otherwise from the prefab.
    /// </summary>
    public void AddBurn(ITarget t)
    {
        if (BurnEffectsInUse == null)
        {
            BurnEffectsInUse = new Dictionary<ITarget, BurnEffectVisual>();
        }

        if (!BurnEffectsInUse.ContainsKey(t))
        {
            if (FreeBurnEffect != null && FreeBurnEffect.Count > 0)
            {
                BurnEffectsInUse.Add(t, FreeBurnEffect.Pop());
            }
            else
            {
                BurnEffectsInUse.Add(t, Instantiate(BurnPrefab));
            }
            BurnEffectsInUse[t].gameObject.SetActive(true);
            // Parented to the attack point so the marker follows the target, and placed 2 units
            // along the attack point's up axis.
            BurnEffectsInUse[t].transform.parent = t.AttackPoint;

            BurnEffectsInUse[t].transform.position = t.AttackPoint.position + t.AttackPoint.up * 2;
        }
    }

    /// <summary>
    /// Hides the target's marker, reparents it under this manager, parks it on FreeBurnEffect and
    /// drops the key. A target with no marker is ignored. Because the stack is first created here,
    /// AddBurn always instantiates until RemoveBurn has run at least once.
    /// </summary>
    public void RemoveBurn(ITarget t)
    {
        if (FreeBurnEffect == null)
        {
            FreeBurnEffect = new Stack<BurnEffectVisual>();
        }

        if (!BurnEffectsInUse.ContainsKey(t))
        {
            return;
        }

        BurnEffectsInUse[t].gameObject.SetActive(false);
        // Reparenting before parking keeps the marker from being destroyed together with the
        // target's hierarchy.
        BurnEffectsInUse[t].transform.parent = transform;
        FreeBurnEffect.Push(BurnEffectsInUse[t]);
        BurnEffectsInUse.Remove(t);
    }

    /// <summary>
    /// Same pooling as AddBurn, but the marker sits exactly at the attack point instead of 2 units
    /// above it.
    /// </summary>
    public void AddDesol(ITarget t)
    {
        if (DesolEffectsInUse == null)
        {
            DesolEffectsInUse = new Dictionary<ITarget, DesolEffectVisual>();
        }

        if (!DesolEffectsInUse.ContainsKey(t))
        {
            if (FreeDesolEffect != null && FreeDesolEffect.Count > 0)
            {
                DesolEffectsInUse.Add(t, FreeDesolEffect.Pop());
            }
            else
            {
                DesolEffectsInUse.Add(t, Instantiate(DesolPrefab));
            }
            DesolEffectsInUse[t].gameObject.SetActive(true);
            DesolEffectsInUse[t].transform.parent = t.AttackPoint;
            DesolEffectsInUse[t].transform.position = t.AttackPoint.position;
        }
    }

    /// <summary>
    /// Mirrors RemoveBurn for desol markers: hide, reparent to the manager, park, drop the key.
    /// </summary>
    public void RemoveDesol(ITarget t)
    {
        if (FreeDesolEffect == null)
        {
            FreeDesolEffect = new Stack<DesolEffectVisual>();
        }

        if (!DesolEffectsInUse.ContainsKey(t))
        {
            return;
        }

        DesolEffectsInUse[t].gameObject.SetActive(false);
        DesolEffectsInUse[t].transform.parent = transform;
        FreeDesolEffect.Push(DesolEffectsInUse[t]);
        DesolEffectsInUse.Remove(t);
    }

    /// <summary>
    /// Attaches a charge indicator under the tower's transform at a fixed local offset and resets
    /// its text to 0. A repeat call for the same tower does nothing, so an existing charge value is
    /// not reset.
    /// </summary>
    public void AddCharge(TowerBase t)
    {
        if (ChargeEffectsInUse == null)
        {
            ChargeEffectsInUse = new Dictionary<TowerBase, ChargeVisual>();
        }

        if (!ChargeEffectsInUse.ContainsKey(t))
        {
            if (FreeChargeEffect != null && FreeChargeEffect.Count > 0)
            {
                ChargeEffectsInUse.Add(t, FreeChargeEffect.Pop());
            }
            else
            {
                ChargeEffectsInUse.Add(t, Instantiate(ChargePrefab));
            }
            ChargeEffectsInUse[t].gameObject.SetActive(true);
            ChargeEffectsInUse[t].transform.parent = t.gameObject.transform;

            // A local offset, so the indicator moves, rotates and scales with the tower.
            ChargeEffectsInUse[t].transform.localPosition = new Vector3(2.28f, 4.01f, 0.38f);
            ChargeEffectsInUse[t].SetText(0);
        }
    }

    /// <summary>
    /// Does nothing for a tower without an indicator, so calls made before AddCharge or after
    /// RemoveCharge have no effect.
    /// </summary>
    public void SetChargeValue(TowerBase t, float percent)
    {
        if (ChargeEffectsInUse != null && ChargeEffectsInUse.ContainsKey(t)) {
            ChargeEffectsInUse[t].SetText(percent);
        }
    }

    /// <summary>
    /// Mirrors RemoveBurn for charge indicators, keyed by tower.
    /// </summary>
    public void RemoveCharge(TowerBase t)
    {
        if (FreeChargeEffect == null)
        {
            FreeChargeEffect = new Stack<ChargeVisual>();
        }

        if (!ChargeEffectsInUse.ContainsKey(t))
        {
            return;
        }

        ChargeEffectsInUse[t].gameObject.SetActive(false);
        ChargeEffectsInUse[t].transform.parent = transform;
        FreeChargeEffect.Push(ChargeEffectsInUse[t]);
        ChargeEffectsInUse.Remove(t);
    }

    /// <summary>
    /// Other TowerMessage values show nothing.
    /// </summary>
    public void ShowText(GameObject tower, TowerMessage mess)
    {
        switch (mess)
        {
            case TowerMessage.Combo:
                AnimateTowerText(tower.transform.position, GetFreeText(freeCombos, TowerTextCombo));
                break;
            case TowerMessage.LevelUp:
                AnimateTowerText(tower.transform.position, GetFreeText(freeLevelUps, TowerTextLevelUp));
                break;
        }
    }

    /// <summary>
    /// Shows the text 4 units above the tower. It scales from 0 to 1 over 0.3 s while rotating,
    /// holds at scale 1 for another 0.3 s (the DOScale to the same value acts as a timed wait),
    /// then shrinks to 0 over 0.3 s and deactivates, which frees it for its pool.
    /// </summary>
    private void AnimateTowerText(Vector3 position, GameObject tempText)
    {
        tempText.transform.position = position + Vector3.up * 4f;
        tempText.transform.localScale = Vector3.zero;
        tempText.SetActive(true);
        tempText.transform.localRotation = new Quaternion(0, 0, 0, 0);
        // Rotates toward (0, 0, 0.7, 0.7), roughly a 90 degree turn about z, over the same 0.3 s
        // as the first scale step.
        tempText.transform.DOLocalRotateQuaternion(new Quaternion(0, 0, 0.7f, 0.7f), timeToScaleTowerText).SetEase(Ease.InCirc);
        tempText.transform.DOScale(1, timeToScaleTowerText).SetEase(Ease.InCirc).OnComplete(() =>
        {
            tempText.transform.DOScale(1, timeToScaleTowerText).OnComplete(() =>
            {
                tempText.transform.DOScale(0, timeToScaleTowerText).SetEase(Ease.InCirc).OnComplete(() =>
                {
                    tempText.SetActive(false);
                });
            });
        });
    }

    /// <summary>
    /// Returns the first inactive entry without activating it, so the caller must activate it. When
    /// none is free, a new NGUI child of this manager is appended.
    /// </summary>
    private GameObject GetFreeText(List<GameObject> list, GameObject prefab)
    {
        foreach (var ftx in list)
        {
            if (!ftx.activeSelf)
            {
                return ftx;
            }
        }
        list.Add(NGUITools.AddChild(gameObject, prefab));
        return list[list.Count - 1];
    }

    /// <summary>
    /// The last argument to Init marks this as unit revenue (false) rather than an energy spend or
    /// gain (true).
    /// </summary>
    public void ShowRevenueForUnit(Vector3 position, float value)
    {
        GetFreeUnitsRevenue().Init(position, value, false);
    }

    public void ShowSpendOrAddEnergy(Vector3 position, float value)
    {
        GetFreeUnitsRevenue().Init(position, value, true);
    }

    /// <summary>
    /// An entry is free while its GameObject is inactive. New entries are NGUI children of this
    /// manager.
    /// </summary>
    private EnergyText GetFreeUnitsRevenue()
    {
        foreach (var revenue in unitsRevenues)
        {
            if (!revenue.gameObject.activeSelf)
            {
                return revenue;
            }
        }
        unitsRevenues.Add(NGUITools.AddChild(gameObject, unitsRevenuePrefab).GetComponent<EnergyText>());
        return unitsRevenues[unitsRevenues.Count - 1];
    }

    /// <summary>
    /// Shows a red "crit!" 3 units above t, moves it up to 5.5 over 2 s while fading its alpha to 0
    /// over the same 2 s, then returns it to FreeTexts.
    /// </summary>
    internal void ShowCrit(GameObject t)
    {
        if (FreeTexts == null)
        {
            FreeTexts = new Stack<TextMesh>();
        }
        TextMesh tm;
        if (FreeTexts != null && FreeTexts.Count > 0)
        {
            tm = FreeTexts.Pop();
        }
        else
        {
            tm = Instantiate(TextPrefab, transform);
        }
        tm.gameObject.SetActive(true);
        tm.transform.position = t.transform.position + Vector3.up * 3;
        tm.text = "crit!";
        tm.color = Color.red;
        tm.transform.DOMove(t.transform.position + Vector3.up * 5.5f, 2).onComplete += () =>
        {
            ReturnTextToPool(tm);
        };
        // Fixed world rotation so the text faces the camera angle regardless of t's orientation.
        tm.transform.rotation = Quaternion.Euler(-65, 90, 0);
        // Color is a struct, so each tween step rebuilds it with the new alpha. A reused text gets
        // full red back from the line that sets Color.red.
        DOTween.To(() => tm.color.a, x => tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, x), 0, 2);
    }

    /// <summary>
    /// Relies on FreeTexts already existing, which ShowCrit ensures before any text reaches this
    /// point.
    /// </summary>
    public void ReturnTextToPool(TextMesh t)
    {
        t.gameObject.SetActive(false);
        FreeTexts.Push(t);
    }

    /// <summary>
    /// Places a pooled AOE burn visual at spawnPos, scales it uniformly by actualPoolAOE (3 gives
    /// (3,3,3)) and passes the duration and the per-target callback to Activate. The visual goes
    /// back onto the stack only through FreeAoeBurn.
    /// </summary>
    internal void SetUpAoeBurn(float actualPoolAOE, float actualDuration, System.Action<ITarget> onDPS, ElementType elementType, Vector3 spawnPos)
    {
        if (FreeAOEBurnEffect == null)
        {
            FreeAOEBurnEffect = new Stack<AOEBurnVisual>();
        }

        AOEBurnVisual vis;
        if (FreeAOEBurnEffect != null && FreeAOEBurnEffect.Count > 0)
        {
            vis = FreeAOEBurnEffect.Pop();
        }
        else
        {
            vis = Instantiate(AoeBurnPrefab, transform);
        }

        vis.transform.position = spawnPos;
        vis.transform.localScale = Vector3.one * actualPoolAOE;
        vis.Activate(actualDuration, onDPS);
    }

    /// <summary>
    /// Only pushes the visual onto the stack and does not deactivate it.
    /// </summary>
    public void FreeAoeBurn(AOEBurnVisual vis)
    {
        FreeAOEBurnEffect.Push(vis);
    }

    /// <summary>
    /// Parented to the unit's visual GameObject at its local origin, unlike burn, which attaches to
    /// the attack point.
    /// </summary>
    public void AddStunVisual(ITarget t)
    {
        if (StunEffectsInUse == null)
        {
            StunEffectsInUse = new Dictionary<ITarget, StunEffectVisual>();
        }

        if (!StunEffectsInUse.ContainsKey(t))
        {
            if (FreeStunEffect != null && FreeStunEffect.Count > 0)
            {
                StunEffectsInUse.Add(t, FreeStunEffect.Pop());
            }
            else
            {
                StunEffectsInUse.Add(t, Instantiate(StunPrefab));
            }
            // Parenting happens before the local position is set, so Vector3.zero is measured in
            // the unit visual's space.
            StunEffectsInUse[t].transform.parent = t.MyUnitVisual.MyGameObject.transform;
            StunEffectsInUse[t].gameObject.SetActive(true);
            StunEffectsInUse[t].transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Mirrors RemoveBurn for stun markers.
    /// </summary>
    public void RemoveStunVisual(ITarget t)
    {
        if (FreeStunEffect == null)
        {
            FreeStunEffect = new Stack<StunEffectVisual>();
        }

        if (!StunEffectsInUse.ContainsKey(t))
        {
            return;
        }

        StunEffectsInUse[t].gameObject.SetActive(false);
        StunEffectsInUse[t].transform.parent = transform;
        FreeStunEffect.Push(StunEffectsInUse[t]);
        StunEffectsInUse.Remove(t);
    }

    //no logic used here, just visual
    public void AddDeBuffVisual(Buff t)
    {
        // Keyed by the Buff object. The marker is placed 2 units above the buff's transform
        // without being parented, so it stays at that world position.
        if (DeBuffEffectsInUse == null)
        {
            DeBuffEffectsInUse = new Dictionary<Buff, FearEffectVisual>();
        }

        if (!DeBuffEffectsInUse.ContainsKey(t))
        {
            if (FreeDeBuffEffect != null && FreeDeBuffEffect.Count > 0)
            {
                DeBuffEffectsInUse.Add(t, FreeDeBuffEffect.Pop());
            }
            else
            {
                DeBuffEffectsInUse.Add(t, Instantiate(DeBuffPrefab));
            }
            DeBuffEffectsInUse[t].gameObject.SetActive(true);
            DeBuffEffectsInUse[t].transform.position = t.transform.position + new Vector3(0, 2f, 0);
        }
    }

    /// <summary>
    /// Parks the debuff marker under this manager and removes the Buff key. Buffs without a marker
    /// are ignored.
    /// </summary>
    public void RemoveDeBuffVisual(Buff t)
    {
        if (FreeDeBuffEffect == null)
        {
            FreeDeBuffEffect = new Stack<FearEffectVisual>();
        }

        if (!DeBuffEffectsInUse.ContainsKey(t))
        {
            return;
        }

        DeBuffEffectsInUse[t].gameObject.SetActive(false);
        DeBuffEffectsInUse[t].transform.parent = transform;
        FreeDeBuffEffect.Push(DeBuffEffectsInUse[t]);
        DeBuffEffectsInUse.Remove(t);
    }

    /// <summary>
    /// Same as the stun marker, but offset 2 units up in the unit visual's local space.
    /// </summary>
    public void AddFearVisual(ITarget t)
    {
        if (FearEffectsInUse == null)
        {
            FearEffectsInUse = new Dictionary<ITarget, FearEffectVisual>();
        }

        if (!FearEffectsInUse.ContainsKey(t))
        {
            if (FreeFearEffect != null && FreeFearEffect.Count > 0)
            {
                FearEffectsInUse.Add(t, FreeFearEffect.Pop());
            }
            else
            {
                FearEffectsInUse.Add(t, Instantiate(FearPrefab));
            }
            FearEffectsInUse[t].transform.parent = t.MyUnitVisual.MyGameObject.transform;
            FearEffectsInUse[t].gameObject.SetActive(true);
            FearEffectsInUse[t].transform.localPosition = new Vector3(0, 2, 0);
        }
    }

    /// <summary>
    /// Mirrors RemoveBurn for fear markers.
    /// </summary>
    public void RemoveFearVisual(ITarget t)
    {
        if (FreeFearEffect == null)
        {
            FreeFearEffect = new Stack<FearEffectVisual>();
        }

        if (!FearEffectsInUse.ContainsKey(t))
        {
            return;
        }

        FearEffectsInUse[t].gameObject.SetActive(false);
        FearEffectsInUse[t].transform.parent = transform;
        FreeFearEffect.Push(FearEffectsInUse[t]);
        FearEffectsInUse.Remove(t);
    }

    /// <summary>
    /// Returns an inactive ball. New balls are created as children of this manager and left
    /// inactive, and the coroutine activates them.
    /// </summary>
    private AuraBallVisual GetFreeAuraBall()
    {
        foreach (var ball in auraBallsList)
        {
            if (!ball.gameObject.activeInHierarchy)
            {
                return ball;
            }
        }
        auraBallsList.Add(Instantiate(auraBallPrefab, transform).GetComponent<AuraBallVisual>());
        auraBallsList[auraBallsList.Count-1].gameObject.SetActive(false);
        return auraBallsList[auraBallsList.Count-1];
    }

    public void ShowAuraBall(Vector3 startPosition, Vector3 finishPosition, ElementType element)
    {
        // Runs on this manager, so the flight continues even if the caller's object goes away.
        StartCoroutine(ShowAuraBallCorotine(startPosition, finishPosition, element));
    }

    /// <summary>
    /// GetPointsOfArc with 10 segments yields 11 points. Each point gets a tween and a wait of 1/11
    /// s, so the flight lasts about 1 s. The first point equals startPosition, so the first step
    /// does not move the ball.
    /// </summary>
    IEnumerator ShowAuraBallCorotine(Vector3 startPosition, Vector3 finishPosition, ElementType element)
    {
        var ball = GetFreeAuraBall();
        ball.transform.position = startPosition;
        ball.SetColor(element);
        ball.gameObject.SetActive(true);

        foreach (var pos in GetPointsOfArc(startPosition, finishPosition, auraHeight, 10))
        {
            // Each tween starts without waiting for the previous one to finish, but the equal wait
            // keeps them in order.
            DOTween.To(() => ball.transform.position, x => ball.transform.position = x, pos, timeToAuraBallMove / 11);
            yield return new WaitForSeconds(timeToAuraBallMove * 1f / 11);
        }
        ball.gameObject.SetActive(false);
    }

    /// <summary>
    /// When rd already draws an arc to tb, nothing changes. When another disabler within radius of
    /// tb has an arc to it, that arc is kept and this call does nothing. When that other disabler
    /// is farther than radius, its arc is hidden and removed, and an arc from rd is added.
    /// </summary>
    public void AddRocketDisableVisual(RocketDisabler rd, TowerBase tb, float radius)
    {
        foreach (var disabler in activeDisablers)
        {
            if (disabler.Key.Second == tb)
            {
                if (disabler.Key.First == rd)
                    return;
                // Compares squared distance with radius squared. For example, with radius 10 an
                // old disabler 12 units away gives 144 > 100, so its arc is replaced.
                if ((disabler.Key.First.attackPoint.transform.position - disabler.Key.Second.GlobalPosition)
                    .sqrMagnitude > radius * radius)
                {
                    neededKey = disabler.Key;
                }
                else
                {
                    return;
                }
            }
        }

        // The key is cleared after use so that a later call does not act on a stale key.
        if (neededKey != null && activeDisablers.ContainsKey(neededKey))
        {
            activeDisablers[neededKey].gameObject.SetActive(false);
            activeDisablers.Remove(neededKey);
            neededKey = null;
        }
        activeDisablers.Add(new MPair<RocketDisabler, TowerBase>(rd, tb), GetFreeDisableRenderer());
    }

    public void ShowShortDisable(Vector3 startPosition, Vector3 finishPosition)
    {
        // Plays a power-down sound, then flashes an arc for about 0.2 s using a pooled renderer.
        StartCoroutine(ShowShortDisableCorotine(startPosition, finishPosition));
    }

    IEnumerator ShowShortDisableCorotine(Vector3 startPosition, Vector3 finishPosition)
    {
        var lr = GetFreeDisableRenderer();
        Messenger<string, float>.Broadcast("Play_sound", "Game_Twisted_Power_Down_4", 0.1f,
                MessengerMode.DONT_REQUIRE_LISTENER);
        // Adds up frame time to 0.2 s and redraws every frame, so the arc's random widths and
        // colors flicker.
        for (float i = 0; i < 0.2f; i+=Time.deltaTime)
        {
            DrawArc(startPosition, finishPosition, lr);
            yield return new WaitForEndOfFrame();
        }
        
        lr.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Matches on the tower only: it hides and drops the first entry found for tb, then clears
    /// neededKey.
    /// </summary>
    public void RemoveRocketDisableVisual(RocketDisabler rd, TowerBase tb)
    {
        foreach (var disabler in activeDisablers)
        {
            if (disabler.Key.Second == tb)
            {
                disabler.Value.gameObject.SetActive(false);
                neededKey = disabler.Key;
                break;
            }
        }
        if (neededKey != null)
        {
            activeDisablers.Remove(neededKey);
        }
        neededKey = null;
    }

    /// <summary>
    /// Called from Update while any arcs exist. It redraws each arc from the disabler's attack
    /// point to the tower's GlobalPosition.
    /// </summary>
    private void CheckActiveDisablers()
    {
        foreach (var disabler in activeDisablers.Keys)
        {
            DrawArc(disabler.First.attackPoint.gameObject.transform.position, disabler.Second.GlobalPosition, activeDisablers[disabler]);
        }
    }

    /// <summary>
    /// Activates and returns an inactive renderer. A new clone comes straight from the prefab,
    /// active as instantiated.
    /// </summary>
    private LineRenderer GetFreeDisableRenderer()
    {
        foreach (var renderer in towerDisableRenderersList)
        {
            if (!renderer.gameObject.activeInHierarchy)
            {
                renderer.gameObject.SetActive(true);
                return renderer;
            }
        }
        towerDisableRenderersList.Add(Instantiate(TowerDisablePrefab, transform).GetComponent<LineRenderer>());
        return towerDisableRenderersList[towerDisableRenderersList.Count-1];
    }

    /// <summary>
    /// Writes the 11 arc points into positions 0 to 10, so the renderer needs a positionCount of at
    /// least 11. Widths are randomized between 1 and 9 on each call, and the start and end colors
    /// toggle against white, which makes the arc crackle.
    /// </summary>
    private void DrawArc(Vector3 startPosition, Vector3 finishPosition, LineRenderer lr)
    {
        int i = 0;
        foreach (var point in GetPointsOfArc(startPosition, finishPosition, disablerArcHeight, 10))
        {
            lr.SetPosition(i, point);
            i++;
        }
        lr.endWidth = Random.Range(1f, 9f);
        lr.startWidth = Random.Range(1f, 9f);
        float distance = Vector3.Distance(startPosition, finishPosition);
        // Repeats the texture once per 5 units, so a 20-unit arc gets a tiling of 4.
        lr.sharedMaterial.mainTextureScale = new Vector2(distance / textureLengthScaleDisabler, 1);
        // Goes through sharedMaterial, so every renderer using that material scrolls together, and
        // the offset advances once per DrawArc call, not once per frame.
        lr.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * textureScrollSpeedDisabler, 0);
        lr.startColor = lr.startColor == Color.red ? Color.white : Color.red;
        lr.endColor = lr.endColor == Color.green ? Color.white : Color.green;
    }

    /// <summary>
    /// Reuses a system once it has stopped playing. New systems are children of this manager.
    /// </summary>
    private ParticleSystem GetFreeTerranDesablerEffect()
    {
        foreach (var eff in terranDesablerList)
        {
            if (!eff.isPlaying)
            {
                return eff;
            }
        }
        terranDesablerList.Add(Instantiate(terranDesablerEffectPrefab, transform).GetComponent<ParticleSystem>());
        return terranDesablerList[terranDesablerList.Count-1];
    }

    /// <summary>
    /// Returns early when tb is null or has no transform. Otherwise it plays a sound and replays a
    /// pooled effect at tb.Position.
    /// </summary>
    public void ShowTerranDisable(TowerBase tb)
    {
        if (tb == null || tb.transform == null)
            return;
        Messenger<string, float>.Broadcast("Play_sound", "Game_Twisted_Power_Down_4", 0.2f,
                MessengerMode.DONT_REQUIRE_LISTENER);
        var eff = GetFreeTerranDesablerEffect();
        eff.transform.position = tb.Position;
        eff.Play();
    }

    /// <summary>
    /// Attaches an effect 2 units along the unit's up axis, parented so that it follows the unit,
    /// and schedules its return after 1 s.
    /// </summary>
    internal void DoPaladinEfect(Transform unitTransform)
    {

        if (FreePaladinEffect == null)
        {
            FreePaladinEffect = new Stack<GameObject>();
        }
        GameObject effect;
        if (FreePaladinEffect != null && FreePaladinEffect.Count > 0)
        {
            effect = FreePaladinEffect.Pop();
        }
        else
        {
            effect = Instantiate(PaladinEffect);
        }
        effect.transform.parent = unitTransform;
        effect.SetActive(true);
        effect.transform.position = unitTransform.position + unitTransform.up * 2;
        StartCoroutine(ReturnPaladinEffect(effect));
    }

    /// <summary>
    /// Reparents the effect to this manager before parking it, so it no longer depends on the
    /// unit's transform.
    /// </summary>
    IEnumerator ReturnPaladinEffect(GameObject eff)
    {
        yield return new WaitForSeconds(1);
        eff.SetActive(false);
        eff.transform.parent = this.transform;
        FreePaladinEffect.Push(eff);
    }

    /// <summary>
    /// Reuses a system once isEmitting is false. New systems are NGUI children of this object.
    /// </summary>
    private ParticleSystem GetFreeOrbitalPlatformExplosion()
    {
        foreach (var eff in OrbitalPlatformExplosions)
        {
            if (!eff.isEmitting)
            {
                return eff;
            }
        }
        OrbitalPlatformExplosions.Add(NGUITools.AddChild(gameObject, OrbitalPlatformExplosionPrefab).GetComponent<ParticleSystem>());
        return OrbitalPlatformExplosions[OrbitalPlatformExplosions.Count -1];
    }

    /// <summary>
    /// Tints the explosion with the element's emission color before moving and playing it.
    /// </summary>
    public void ShowOrbitalPlatformExplosion(Vector3 pos, ElementType element)
    {
        var eff = GetFreeOrbitalPlatformExplosion();
        eff.startColor = MyAssetStaticManager.GetEmmisionTowerColor(element);
        eff.transform.position = pos;
        eff.Play();
    }

    /// <summary>
    /// Samples a quadratic Bezier from start to finish whose control point is height above the
    /// midpoint, and returns pointsNum + 1 points. GetPointOfBezierCurveByIndex steps t by 0.1, so
    /// the points run from start to finish only when pointsNum is 10, which both callers in this
    /// class pass.
    /// </summary>
    public static Vector3[] GetPointsOfArc(Vector3 startPosition, Vector3 finishPosition, float height, int pointsNum, bool absoluteHeight = true)
    {
        Vector3[] points = new Vector3[pointsNum + 1];
        // In relative mode the height scales with distance / 10. For example, a distance of 20
        // with height 3 gives 6.
        if (!absoluteHeight)
        {
            height = (startPosition - finishPosition).magnitude *height / 10;
        }
        // The control point is the midpoint raised by height. At t = 0.5 the curve is 0.25 S + 0.5
        // M + 0.25 F, so its apex is height / 2 above the chord midpoint.
        Vector3 newFinishPosition = new Vector3((startPosition.x + finishPosition.x) / 2, (startPosition.y + finishPosition.y) / 2 + height, (startPosition.z + finishPosition.z) / 2);

        for (int i = 0; i <= pointsNum; i++)
        {
            points[i] = GetPointOfBezierCurveByIndex(i, startPosition, finishPosition, newFinishPosition);
        }
        return points;
    }

    /// <summary>
    /// B(t) = (1-t)^2 S + 2t(1-t) M + t^2 F with t = i * 0.1. At i = 0 it returns S and at i = 10
    /// it returns F.
    /// </summary>
    public static Vector3 GetPointOfBezierCurveByIndex(int i, Vector3 startPosition, Vector3 finishPosition, Vector3 middlePoint)
    {
        return (1 - i * 0.1f) * (1 - i * 0.1f) * startPosition + 2 * (i * 0.1f) * (1 - i*0.1f) * middlePoint + i * 0.1f * (i*0.1f) * finishPosition;
    }



    /// <summary>
    /// Start color given back to a reused lightning beam.
    /// </summary>
    private Color initLightningColor = new Color(0.95f, 0.95f, 0.95f);

    List<LineRenderer> LightningLineRendererList = new List<LineRenderer>();

    /// <summary>
    /// Reuses any inactive beam, resetting only its start color. The texture and halved widths are
    /// applied only when a beam is created, so a reused beam keeps the element texture it was first
    /// made with.
    /// </summary>
    private LineRenderer GetLightningLineRenderer(ElementType element)
    {
        LineRenderer lineRenderer = null;
        foreach (var lr in LightningLineRendererList)
        {
            if (!lr.gameObject.activeInHierarchy)
            {
                lineRenderer = lr;
                lineRenderer.startColor = initLightningColor;
                lineRenderer.gameObject.SetActive(true);
                break;
            }
        }
        if (lineRenderer == null)
        {
            LightningLineRendererList.Add(Instantiate(LightningBeamPrefab, transform).GetComponent<LineRenderer>());
            lineRenderer = LightningLineRendererList[LightningLineRendererList.Count - 1];
            // Element values not listed here keep the prefab's texture.
            switch (element)
            {
                case ElementType.None:
                    lineRenderer.material.mainTexture = LightningTexture[0];
                    break;
                case ElementType.Air:
                    lineRenderer.material.mainTexture = LightningTexture[1];
                    break;
                case ElementType.Fire:
                    lineRenderer.material.mainTexture = LightningTexture[2];
                    break;
                case ElementType.Water:
                    lineRenderer.material.mainTexture = LightningTexture[3];
                    break;
                case ElementType.Earth:
                    lineRenderer.material.mainTexture = LightningTexture[4];
                    break;
            }
            // Widths are halved once at creation, so reuse does not shrink them again.
            lineRenderer.startWidth = lineRenderer.startWidth / 2;
            lineRenderer.endWidth = lineRenderer.endWidth / 2;
        }

        return lineRenderer;
    }

    List<GameObject> bulletList = new List<GameObject>();

    /// <summary>
    /// A single pool serves all elements, so a reused bullet keeps the prefab of the element it was
    /// first created for. New bullets are half scale.
    /// </summary>
    private GameObject GetGatlingBullet(ElementType element)
    {
        GameObject bullet = null;
        foreach (var b in bulletList)
        {
            if (!b.activeInHierarchy)
            {
                bullet = b;
                break;
            }
        }
        if (bullet == null)
        {
            bulletList.Add(Instantiate(BulletPrefabs[(int)element], transform));
            bullet = bulletList[bulletList.Count-1];
            bullet.transform.localScale = bullet.transform.localScale / 2;
        }

        return bullet;
    }

    List<GameObject> mortarBulletList = new List<GameObject>();

    /// <summary>
    /// Same scheme as the gatling pool: one list for all elements, halved scale on creation, and
    /// inactive means free.
    /// </summary>
    private GameObject GetMortarBullet(ElementType element)
    {
        GameObject bullet = null;
        foreach (var b in mortarBulletList)
        {
            if (!b.activeInHierarchy)
            {
                bullet = b;
                break;
            }
        }
        if (bullet == null)
        {
            mortarBulletList.Add(Instantiate(MortarBullet[(int)element], transform));
            bullet = mortarBulletList[mortarBulletList.Count-1];
            bullet.SetActive(true); // for getting localScale change
            bullet.transform.localScale = bullet.transform.localScale / 2;
        }

        return bullet;
    }

    List<GaussTowerProjectile> GaussTowerProjectileList = new List<GaussTowerProjectile>();

    /// <summary>
    /// A projectile is free while isActiv is false. New ones are NGUI children of this object.
    /// </summary>
    private GaussTowerProjectile GetGaussTowerProjectile()
    {
        GaussTowerProjectile proj = null;
        foreach (var b in GaussTowerProjectileList)
        {
            if (!b.isActiv)
            {
                proj = b;
                break;
            }
        }
        if (proj == null)
        {
            proj = NGUITools.AddChild(gameObject, GaussTowerProjectilePrefab).GetComponent<GaussTowerProjectile>();
            GaussTowerProjectileList.Add(proj);
        }

        return proj;
    }

    List<LineRenderer> tempLineRenderer = new List<LineRenderer>();

    /// <summary>
    /// tempLineRenderer holds only idle laser lines. A clone whose name contains the element
    /// prefab's name is taken and removed from the list, and Update adds it back when the laser
    /// expires. A new clone is half width and is added and then removed straight away, so it leaves
    /// the list checked out.
    /// </summary>
    private LineRenderer GetLaserLineRederer(ElementType element)
    {
        LineRenderer lineRenderer = null;
        foreach (var line in tempLineRenderer)
        {
            if (line.name.Contains(LaserRender[(int)element].name))
            {
                lineRenderer = line;
                break;
            }
        }
        if (lineRenderer == null)
        {
            lineRenderer = Instantiate(LaserRender[(int)element], transform).GetComponent<LineRenderer>();
            tempLineRenderer.Add(lineRenderer);
            tempLineRenderer[tempLineRenderer.Count-1].startWidth = tempLineRenderer[tempLineRenderer.Count-1].startWidth / 2;
            tempLineRenderer[tempLineRenderer.Count-1].endWidth = tempLineRenderer[tempLineRenderer.Count-1].endWidth / 2;
        }
        tempLineRenderer.Remove(lineRenderer);
        return lineRenderer;
    }

    List<GameObject> tempEndLasers = new List<GameObject>();

    private GameObject GetEndLaserObject(ElementType element)
    {
        GameObject laser = null;
        // Matches by clone name, so a pooled end object is reused only for the same element.
        foreach (var end in tempEndLasers)
        {
            if (end.name.Contains(LaserDestruction[(int)element].name))
            {
                laser = end;
                break;
            }
        }
        if (laser == null)
        {
            tempEndLasers.Add(Instantiate(LaserDestruction[(int)element], transform));
            // New end objects are halved in scale once at creation.
            tempEndLasers[tempEndLasers.Count-1].transform.localScale = tempEndLasers[tempEndLasers.Count-1].transform.localScale / 2;
            laser = tempEndLasers[tempEndLasers.Count-1];
        }

        // The matching object is taken and removed from the pool; Update adds it back when the
        // laser expires.
        tempEndLasers.Remove(laser);

        return laser;
    }

    private List<RocketTowerProjectile> rocketsList = new List<RocketTowerProjectile>();

    /// <summary>
    /// Returns, through the out parameter, the index of the first rocket not held and activates it.
    /// When all are held, a new half-scale rocket is appended and its index is returned. The chosen
    /// rocket is marked isHold, and -1 serves as the not-found marker while searching.
    /// </summary>
    private void GetRocketNum(out short rocketNum)
    {
        rocketNum = -1;
        for (short i = 0; i < rocketsList.Count; i++)
        {
            if (!rocketsList[i].isHold)
            {
                rocketNum = i;
                rocketsList[rocketNum].gameObject.SetActive(true);
                break;
            }
        }
        if (rocketNum == -1)
        {
            rocketNum = (short)rocketsList.Count;
            rocketsList.Add(Instantiate(RocketPrefab, transform).GetComponent<RocketTowerProjectile>());
            rocketsList[rocketNum].transform.localScale /= 2;
            rocketsList[rocketNum].gameObject.SetActive(true);
        }
        rocketsList[rocketNum].isHold = true;
    }

    /// <summary>
    /// Called each frame from Update. It scrolls each registered material's offset along x by its
    /// speed per second.
    /// </summary>
    private void MoveMaterialTiling()
    {
        if (MaterialsToMoveTiling == null)
        {
            return;
        }
        foreach (var item in MaterialsToMoveTiling)
        {
            item.Key.mainTextureOffset += Vector2.right * Time.deltaTime * item.Value;
        }
    }

    /// <summary>
    /// Registering the same material again with the same speed does nothing. A different speed logs
    /// a warning and overwrites the old one, so the last caller's speed wins.
    /// </summary>
    public void AddMaterialToMove(Material mat, float speed)
    {
        if (MaterialsToMoveTiling == null)
        {
            MaterialsToMoveTiling = new Dictionary<Material, float>();
        }
        if (MaterialsToMoveTiling.ContainsKey(mat))
        {
            if (MaterialsToMoveTiling[mat] == speed)
            {
                return;
            }
            Debug.LogWarning("This Material is allready being moved by someoneElse");
            MaterialsToMoveTiling[mat] = speed;
        }
        else
        {
            MaterialsToMoveTiling.Add(mat, speed);
        }
    }

    private Dictionary<Material, float> MaterialsToMoveTiling;

    /// <summary>
    /// Scratch field reused by DrawLine.
    /// </summary>
    private LineRenderer lineRenderer;

    /// <summary>
    /// Per-frame order: mine circles, registered materials, disabler arcs (only while any exist),
    /// then laser and lightning upkeep.
    /// </summary>
    private void Update()
    {
        RotateMineCircle();
        MoveMaterialTiling();
        if (activeDisablers.Count > 0)
        {
            CheckActiveDisablers();
        }
        if (LaserList.Count > 0)
        {
            foreach (var laserTower in LaserList)
            {
                // Expired entries hide their lines. Laser lines go back to tempLineRenderer, while
                // lightning lines are only deactivated, which is what GetLightningLineRenderer
                // treats as free. End objects return to tempEndLasers. Clearing both lists makes
                // later frames do no work for this entry.
                if (laserTower.time < Time.time)
                {
                    foreach (var laserLine in laserTower.laserLineList)
                    {
                        laserLine.gameObject.SetActive(false);
                        if (!laserTower.isLightning)
                            tempLineRenderer.Add(laserLine);
                    }
                    foreach (var laserEnd in laserTower.LaserEnd)
                    {
                        laserEnd.gameObject.SetActive(false);
                        tempEndLasers.Add(laserEnd);
                    }
                    laserTower.laserLineList.Clear();
                    laserTower.LaserEnd.Clear();
                }
                else
                {
                    DrawLine(laserTower);
                }
            }
        }
    }

    public const float LASER_TILING_SPEED = -4f;

    /// <summary>
    /// Draws line i from originalTarget to targets[i]. A null target is skipped and its line is
    /// left as it was. End object i is moved onto the target only if it exists, so lightning
    /// entries draw only lines. originalTarget must be non-null here.
    /// </summary>
    private void DrawLine(AttackEffectsData laserTower)
    {
        for (int i = 0; i < laserTower.laserLineList.Count; i++)
        {
            if (laserTower.targets.Length > i)
            {
                if (laserTower.targets[i] != null)
                {
                    lineRenderer = laserTower.laserLineList[i];
                    lineRenderer.SetPosition(0, laserTower.originalTarget.AttackPoint.position);
                    lineRenderer.SetPosition(1, laserTower.targets[i].AttackPoint.position);
                    if (!lineRenderer.gameObject.activeInHierarchy)
                    {
                        lineRenderer.gameObject.SetActive(true);
                    }
                    if (laserTower.LaserEnd.Count > i)
                    {
                        laserTower.LaserEnd[i].transform.position = laserTower.targets[i].AttackPoint.position;
                        if (!laserTower.LaserEnd[i].activeSelf)
                        {
                            laserTower.LaserEnd[i].SetActive(true);
                        }
                    }
                }
            }
        }
    }

    List<AOEOnKillVisualEffect> AOEDict = new List<AOEOnKillVisualEffect>();

    /// <summary>
    /// Reuses any inactive on-kill effect, whatever the modules are. A new one is created only if
    /// some module is an AOEOnKillModule, so with no free effect and no such module nothing is
    /// shown.
    /// </summary>
    private void ShowAOEOnKillEffect(Vector3 pos, ElementType element, ModulePrototypeInterLayer[] modes, float aoe)
    {
        foreach (var eff in AOEDict)
        {
            if (!eff.gameObject.activeInHierarchy)
            {
                eff.Show(pos, element, aoe);
                return;
            }
        }
        if (System.Array.Exists<ModulePrototypeInterLayer>(modes, module => module.module as AOEOnKillModule != null))
        {
            AOEDict.Add((AOEOnKillVisualEffect)GameObject.Instantiate(AOEDamageOnKill));
            AOEDict[AOEDict.Count-1].Show(pos, element, aoe);
        }
    }

    private void Awake()
    {
        // When another instance already holds Link, Destroy(this) removes only this component and
        // leaves its GameObject in place.
        if (Link == null)
        {
            Link = this;
        }
        else
        {
            Destroy(this);
        }
    }

    [SerializeField] private SimpleMine SimpleMinePrefab;
    private List<SimpleMine> minesList = new List<SimpleMine>();

    /// <summary>
    /// Marks the mine in use and assigns its per-element circle and trail materials. A new mine
    /// spawns at the manager's position, parented to it and inactive.
    /// </summary>
    public SimpleMine GetSimpleMineFromPool(ElementType type)
    {
        foreach (var mine in minesList)
        {
            if (!mine.InUse)
            {
                mine.InUse = true;
                // The circle material is a shared per-element clone, so all mines of one element
                // share it and RotateMineCircle scrolls them together.
                mine.line.sharedMaterial = GetMaterialForCircle(type);
                mine.trail.sharedMaterial = GetMaterialForTrail(type);
                return mine;
            }
        }

        minesList.Add(Instantiate(SimpleMinePrefab, transform.position, Quaternion.identity, this.transform));
        minesList[minesList.Count - 1].InUse = true;
        minesList[minesList.Count - 1].gameObject.SetActive(false);// for changing color while muving dublicate something type
        minesList[minesList.Count - 1].line.sharedMaterial = GetMaterialForCircle(type);
        minesList[minesList.Count - 1].trail.sharedMaterial = GetMaterialForTrail(type);

        return minesList[minesList.Count - 1];
    }

    public Material NonTrailMaterial;
    public Material FireTrailMaterial;
    public Material EarthTrailMaterial;
    public Material AirTrailMaterial;
    public Material WaterTrailMaterial;

    /// <summary>
    /// Element values not listed fall back to the None trail material.
    /// </summary>
    private Material GetMaterialForTrail(ElementType type)
    {
        switch (type)
        {
            case ElementType.None:
                return NonTrailMaterial;
            case ElementType.Fire:
                return FireTrailMaterial;
            case ElementType.Earth:
                return EarthTrailMaterial;
            case ElementType.Air:
                return AirTrailMaterial;
            case ElementType.Water:
                return WaterTrailMaterial;
            default:
                return NonTrailMaterial;
        }
    }
    public Material NonCircle;
    private Material NonCircleInstance;
    public Material FireCircle;
    private Material FireCircleInstance;
    public Material EarthCircle;
    private Material EarthCircleInstance;
    public Material AirCircle;
    private Material AirCircleInstance;
    public Material WaterCircle;
    private Material WaterCircleInstance;
    public float CircleSpeed;

    /// <summary>
    /// Clones each element's circle material once, on first request. The clone, not the project
    /// asset, is what gets scrolled, so the asset's offset is never changed.
    /// </summary>
    private Material GetMaterialForCircle(ElementType type)
    {
        switch (type)
        {
            case ElementType.None:
                if (NonCircleInstance == null)
                {
                    NonCircleInstance = Instantiate(NonCircle);
                }
                return NonCircleInstance;
            case ElementType.Fire:
                if (FireCircleInstance == null)
                {
                    FireCircleInstance = Instantiate(FireCircle);
                }
                return FireCircleInstance;
            case ElementType.Earth:
                if (EarthCircleInstance == null)
                {
                    EarthCircleInstance = Instantiate(EarthCircle);
                }
                return EarthCircleInstance;
            case ElementType.Air:
                if (AirCircleInstance == null)
                {
                    AirCircleInstance = Instantiate(AirCircle);
                }
                return AirCircleInstance;
            case ElementType.Water:
                if (WaterCircleInstance == null)
                {
                    WaterCircleInstance = Instantiate(WaterCircle);
                }
                return WaterCircleInstance;
            default:
                if (NonCircleInstance == null)
                {
                    NonCircleInstance = Instantiate(NonCircle);
                }
                return NonCircleInstance;
        }
    }

    /// <summary>
    /// Advances each circle clone that exists by CircleSpeed per second along x. Clones not yet
    /// created are skipped.
    /// </summary>
    private void RotateMineCircle()
    {
        if (NonCircleInstance != null)
        {
            NonCircleInstance.mainTextureOffset += Vector2.right * Time.deltaTime * CircleSpeed;
        }
        if (FireCircleInstance != null)
        {
            FireCircleInstance.mainTextureOffset += Vector2.right * Time.deltaTime * CircleSpeed;
        }
        if (EarthCircleInstance != null)
        {
            EarthCircleInstance.mainTextureOffset += Vector2.right * Time.deltaTime * CircleSpeed;
        }
        if (AirCircleInstance != null)
        {
            AirCircleInstance.mainTextureOffset += Vector2.right * Time.deltaTime * CircleSpeed;
        }
        if (WaterCircleInstance != null)
        {
            WaterCircleInstance.mainTextureOffset += Vector2.right * Time.deltaTime * CircleSpeed;
        }
    }

    public ParticleSystem NonExplosionPrefab;
    public ParticleSystem FireExplosionPrefab;
    public ParticleSystem EarthExplosionPrefab;
    public ParticleSystem AirExplosionPrefab;
    public ParticleSystem WaterExplosionPrefab;

    List<ParticleSystem> NonMineExplosion = new List<ParticleSystem>();
    List<ParticleSystem> FireMineExplosion = new List<ParticleSystem>();
    List<ParticleSystem> EarthMineExplosion = new List<ParticleSystem>();
    List<ParticleSystem> AirMineExplosion = new List<ParticleSystem>();
    List<ParticleSystem> WaterMineExplosion = new List<ParticleSystem>();

    /// <summary>
    /// Picks the element's pool (None for values not listed) and replays the first system that is
    /// no longer alive, 0.2 units above position. When none is free, a new one is instantiated
    /// there under this manager.
    /// </summary>
    internal void MineExplosion(Vector3 position, ElementType myElementType)
    {
        List<ParticleSystem> pool;
        switch (myElementType)
        {
            case ElementType.None:
                pool = NonMineExplosion;
                break;
            case ElementType.Fire:
                pool = FireMineExplosion;
                break;
            case ElementType.Earth:
                pool = EarthMineExplosion;
                break;
            case ElementType.Air:
                pool = AirMineExplosion;
                break;
            case ElementType.Water:
                pool = WaterMineExplosion;
                break;
            default:
                pool = NonMineExplosion;
                break;
        }
        foreach (var effect in pool)
        {
            if (!effect.IsAlive())
            {
                effect.transform.position = position + Vector3.up * 0.2f;
                effect.Play();
                return;
            }
        }
        ParticleSystem Prefab;
        switch (myElementType)
        {
            case ElementType.None:
                Prefab = NonExplosionPrefab;
                break;
            case ElementType.Fire:
                Prefab = FireExplosionPrefab;
                break;
            case ElementType.Earth:
                Prefab = EarthExplosionPrefab;
                break;
            case ElementType.Air:
                Prefab = AirExplosionPrefab;
                break;
            case ElementType.Water:
                Prefab = WaterExplosionPrefab;
                break;
            default:
                Prefab = NonExplosionPrefab;
                break;
        }
        pool.Add(Instantiate(Prefab, position + Vector3.up * 0.2f, Quaternion.identity, transform));
        Prefab.Play();
    }

    [SerializeField] private EffectsDictionary ImpactsDictionary;
    private Dictionary<Key, List<ParticleSystem>> ImpactsPool;

    /// <summary>
    /// Pools impacts by (tower type, element, additionalID) and plays the entry's sound first if it
    /// has one. The first request for a key instantiates at the given pose and returns it. Later
    /// requests replay a dead system, or add and return a new one without an explicit Play call.
    /// ImpactsDictionary must have an entry for every key requested.
    /// </summary>
    public ParticleSystem SetImpact(Vector3 position, Quaternion rotation, TowerType type, ElementType element, int additionalID = 0)
    {
        if (ImpactsPool == null)
        {
            ImpactsPool = new Dictionary<Key, List<ParticleSystem>>();
        }
        // Pool lookups depend on Key's equality, so that a key built from the same values finds
        // the earlier list.
        Key key = new Key(type, element, additionalID);

        if (!string.IsNullOrEmpty(ImpactsDictionary[key].Sound))
        {
            Messenger<string, float>.Broadcast("Play_sound", ImpactsDictionary[key].Sound, ImpactsDictionary[key].Volume,
                MessengerMode.DONT_REQUIRE_LISTENER);
        }

        if (!ImpactsPool.ContainsKey(key))
        {
            var car = new List<ParticleSystem>();
            car.Add(Instantiate(ImpactsDictionary[key].Prefab, position, rotation, transform).GetComponent<ParticleSystem>());
            ImpactsPool.Add(key, car);
            return car[0];
        }
        foreach (var eff in ImpactsPool[key])
        {
            if (!eff.IsAlive())
            {
                eff.transform.position = position;
                eff.transform.rotation = rotation;
                eff.Play();
                return eff;
            }
        }
        ImpactsPool[key].Add(Instantiate(ImpactsDictionary[key].Prefab, position, rotation, transform).GetComponent<ParticleSystem>());
        return ImpactsPool[key][ImpactsPool[key].Count - 1];
    }

    [SerializeField] private EffectsDictionary MuzzleDictionary;
    private Dictionary<Key, List<ParticleSystem>> MuzzlePool;

    /// <summary>
    /// Same scheme as SetImpact, using MuzzleDictionary and its own pool.
    /// </summary>
    public ParticleSystem SetMuzzle(Vector3 position, Quaternion rotation, TowerType type, ElementType element, int additionalID = 0)
    {
        if (MuzzlePool == null)
        {
            MuzzlePool = new Dictionary<Key, List<ParticleSystem>>();
        }
        Key key = new Key(type, element, additionalID);

        if (!string.IsNullOrEmpty(MuzzleDictionary[key].Sound))
        {
            Messenger<string, float>.Broadcast("Play_sound", MuzzleDictionary[key].Sound, MuzzleDictionary[key].Volume,
                MessengerMode.DONT_REQUIRE_LISTENER);
        }

        if (!MuzzlePool.ContainsKey(key))
        {
            var car = new List<ParticleSystem>();
            car.Add(Instantiate(MuzzleDictionary[key].Prefab, position, rotation, transform).GetComponent<ParticleSystem>());
            MuzzlePool.Add(key, car);
            return car[0];
        }
        foreach (var eff in MuzzlePool[key])
        {
            if (!eff.IsAlive())
            {
                eff.transform.position = position;
                eff.transform.rotation = rotation;
                eff.Play();
                return eff;
            }
        }
        MuzzlePool[key].Add(Instantiate(MuzzleDictionary[key].Prefab, position, rotation, transform).GetComponent<ParticleSystem>());
        return MuzzlePool[key][MuzzlePool[key].Count - 1];
    }

    [SerializeField] private EffectsDictionary ProjectileDictionary;
    private Dictionary<Key, List<Projectile>> ProjectilePool;

    /// <summary>
    /// Homing variant: it passes the target Transform to ShootExtension.DoShoot after taking a
    /// pooled projectile for the key.
    /// </summary>
    public void ShootProjectile(Vector3 position, Quaternion rotation, Transform target, float speed, System.Action onComplete, TowerType type, ElementType element, int additionalID = 0)
    {
        if (ProjectilePool == null)
        {
            ProjectilePool = new Dictionary<Key, List<Projectile>>();
        }
        Key key = new Key(type, element, additionalID);

        Shoot(GetProjectileForShoot(key), position, rotation, target, speed, onComplete, ProjectileDictionary[key].Sound);
    }

    /// <summary>
    /// Fixed-destination variant of the same call.
    /// </summary>
    public void ShootProjectile(Vector3 position, Quaternion rotation, Vector3 destPosition, float speed, System.Action onComplete, TowerType type, ElementType element, int additionalID = 0)
    {
        if (ProjectilePool == null)
        {
            ProjectilePool = new Dictionary<Key, List<Projectile>>();
        }
        Key key = new Key(type, element, additionalID);
        Shoot(GetProjectileForShoot(key), position, rotation, destPosition, speed, onComplete, ProjectileDictionary[key].Sound);
    }

    /// <summary>
    /// A projectile is free when it is not isActiveAndEnabled. New ones carry the dictionary
    /// entry's sound and volume. The one returned is not activated here; Shoot calls Activate(true)
    /// on it.
    /// </summary>
    private Projectile GetProjectileForShoot(Key key)
    {

        if (!ProjectilePool.ContainsKey(key))
        {
            var car = new List<Projectile>();
            car.Add(Instantiate(ProjectileDictionary[key].Prefab, transform).GetComponent<Projectile>());
            car[0].Sound = ProjectileDictionary[key].Sound;
            car[0].Volume = ProjectileDictionary[key].Volume;
            ProjectilePool.Add(key, car);
            return car[0];
        }
        foreach (var eff in ProjectilePool[key])
        {
            if (!eff.isActiveAndEnabled)
            {
                return eff;
            }
        }
        ProjectilePool[key].Add(Instantiate(ProjectileDictionary[key].Prefab, transform).GetComponent<Projectile>());
        ProjectilePool[key][ProjectilePool[key].Count - 1].Sound = ProjectileDictionary[key].Sound;
        ProjectilePool[key][ProjectilePool[key].Count - 1].Volume = ProjectileDictionary[key].Volume;
        return ProjectilePool[key][ProjectilePool[key].Count - 1];
    }

    /// <summary>
    /// Places and activates the projectile, then runs DoShoot. On arrival it plays the sound
    /// through PlayLoopSound with looping off at a fixed volume of 0.1, then calls onComplete,
    /// which must not be null.
    /// </summary>
    private void Shoot(Projectile projectile, Vector3 position, Quaternion rotation, Vector3 destPosition, float speed, System.Action onComplete, string sound)
    {
        projectile.transform.position = position;
        projectile.transform.rotation = rotation;
        projectile.Activate(true);
        StartCoroutine(ShootExtension.DoShoot(projectile, destPosition, speed, () =>
        {
            if (!string.IsNullOrEmpty(sound))
            {
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", sound, 0.1f, false,
                    MessengerMode.DONT_REQUIRE_LISTENER);
            }
            onComplete();
        }));
    }

    private void Shoot(Projectile projectile, Vector3 position, Quaternion rotation, Transform target, float speed, System.Action onComplete, string sound)
    {
        projectile.transform.position = position;
        projectile.transform.rotation = rotation;
        projectile.Activate(true);
        StartCoroutine(ShootExtension.DoShoot(projectile, target, speed, () =>
        {
            if (!string.IsNullOrEmpty(sound))
            {
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", sound, 0.1f, false,
                    MessengerMode.DONT_REQUIRE_LISTENER);
            }
            onComplete();
        }));
    }

    [SerializeField] private EffectsDictionary SpecialDictionary;
    private Dictionary<Key, List<GameObject>> SpecialPool;

    /// <summary>
    /// Returns an inactive instance without activating it, so the caller must activate it
    /// (DrawBeamCoroutine does). New instances are deactivated right after cloning so they match
    /// that state.
    /// </summary>
    public GameObject GetEffect(TowerType type, ElementType element, int additionalID = 0)
    {
        if (SpecialPool == null)
        {
            SpecialPool = new Dictionary<Key, List<GameObject>>();
        }
        Key key = new Key(type, element, additionalID);

        if (!SpecialPool.ContainsKey(key))
        {
            var car = new List<GameObject>();
            car.Add(Instantiate(SpecialDictionary[key].Prefab, transform));
            car[0].SetActive(false);
            SpecialPool.Add(key, car);
            return car[0];
        }
        foreach (var eff in SpecialPool[key])
        {
            if (!eff.activeSelf)
            {
                return eff;
            }
        }
        SpecialPool[key].Add(Instantiate(SpecialDictionary[key].Prefab, transform));
        SpecialPool[key][SpecialPool[key].Count - 1].SetActive(false);
        return SpecialPool[key][SpecialPool[key].Count - 1];
    }

    /// <summary>
    /// Slack allowed beyond maxRange before a beam breaks. With maxRange 10 and BeamBreakRange 2,
    /// the beam breaks once the target is more than 12 units away horizontally.
    /// </summary>
    public float BeamBreakRange;

    /// <summary>
    /// Starts the lightning loop sound, takes a line from GetEffect plus muzzle and impact systems,
    /// and runs DrawBeamCoroutine. Returns an action that stops that coroutine and tears the beam
    /// down early. The coroutine also tears it down itself when it ends.
    /// </summary>
    public System.Action DrawBeam(Transform Muzzle, ITarget target, ElementType elementType, float shotDuration, float maxRange, TowerType effectType, System.Action onComplete = null)
    {
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, true,
            MessengerMode.DONT_REQUIRE_LISTENER);
        LineRenderer lineRender = Link.GetEffect(effectType, elementType).GetComponent<LineRenderer>();
        ParticleSystem LaserStart = Link.SetMuzzle(Muzzle.position, Muzzle.rotation, effectType, elementType);
        ParticleSystem LaserEnd = Link.SetImpact(target.AttackPoint.position, Quaternion.LookRotation(target.AttackPoint.position - Muzzle.position), effectType, elementType);
        var cor = StartCoroutine(DrawBeamCoroutine(lineRender, LaserStart, LaserEnd, Muzzle, target, elementType, shotDuration, maxRange, effectType, onComplete));
        System.Action ret = () => BeamStop(lineRender, LaserStart, LaserEnd, cor);
        return ret;
    }

    /// <summary>
    /// Stops the coroutine when one is given, ends the loop sound, clears both particle systems at
    /// once and hides the line, which frees it for GetEffect.
    /// </summary>
    private void BeamStop(LineRenderer lineRender, ParticleSystem LaserStart, ParticleSystem LaserEnd, Coroutine cor = null)
    {
        if (cor != null)
            StopCoroutine(cor);
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, false,
            MessengerMode.DONT_REQUIRE_LISTENER);
        if (LaserStart != null)
            LaserStart.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        if (LaserEnd != null)
            LaserEnd.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        lineRender.gameObject.SetActive(false);
        LaserStart = null;
        LaserEnd = null;
        lineRender = null;
    }

    /// <summary>
    /// Each frame until shotDuration has passed: leaves the loop if the target is gone; tears down
    /// and completes if the horizontal distance exceeds maxRange + BeamBreakRange; otherwise aligns
    /// the muzzle and impact effects and both line points. After the loop it holds one more aligned
    /// frame if the target still lives, then tears down and calls onComplete.
    /// </summary>
    IEnumerator DrawBeamCoroutine(LineRenderer lineRender,
        ParticleSystem LaserStart,
        ParticleSystem LaserEnd,
        Transform Muzzle,
        ITarget target,
        ElementType elementType,
        float shotDuration,
        float maxRange,
        TowerType effectType,
        System.Action onComplete = null)
    {
        // The beam is a straight segment, so two points are enough.
        lineRender.positionCount = 2;

        lineRender.gameObject.SetActive(true);
        float startTime = Time.time; //beginning time
        Vector3 temp;
        while (Time.time - startTime <= shotDuration)
        {
            // A null or dead target leaves the loop and falls through to the normal teardown.
            if (target == null || !target.GameobjectIsAlive)
            {
                break;
            }
            temp = Muzzle.position - target.GlobalPosition;
            // Zeroing y makes only ground-plane distance count, so a target 9 units across and 5
            // up counts as 9.
            temp.y = 0;
            if (temp.sqrMagnitude > (maxRange + BeamBreakRange) * (maxRange + BeamBreakRange))
            {
                BeamStop(lineRender, LaserStart, LaserEnd);
                onComplete?.Invoke();
                yield break;
            }
            LaserStart.transform.position = Muzzle.position;
            LaserStart.transform.rotation = Muzzle.rotation;

            LaserEnd.transform.position = target.AttackPoint.position;
            // The impact effect faces back toward the muzzle, so it points along the beam.
            LaserEnd.transform.LookAt(Muzzle.position);

            lineRender.SetPosition(0, Muzzle.position);
            lineRender.SetPosition(1, target.AttackPoint.position);
            // Resumes once per frame after rendering, which keeps the beam in step with moving
            // muzzles and targets.
            yield return new WaitForEndOfFrame();
        }

        if (target != null && target.GameobjectIsAlive)
        {
            LaserStart.transform.position = Muzzle.position;
            LaserStart.transform.rotation = Muzzle.rotation;

            LaserEnd.transform.position = target.AttackPoint.position;
            LaserEnd.transform.LookAt(Muzzle.position);

            lineRender.SetPosition(0, Muzzle.position);
            lineRender.SetPosition(1, target.AttackPoint.position);
            temp = transform.position - target.GlobalPosition;
            temp.y = 0;
            yield return new WaitForEndOfFrame();
        }

        BeamStop(lineRender, LaserStart, LaserEnd);

        onComplete?.Invoke();
    }
}
