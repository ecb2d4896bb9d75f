/*
 * Drives the battle screen's HUD: the pause and 2x speed buttons, the next-wave button, the
 * once-per-scene skill, the energy readout and the row of soul icons. It talks to the rest of the
 * game through Messenger. Awake subscribes the handlers and OnDestroy removes the same ones.
 * Buttons broadcast events such as time_scale_update, which this class also receives and turns
 * into Time.timeScale. Pause state (isPause) and speed state (isSpeedUp) are shared, so resuming
 * restores 1x or 2x. The encyclopedia and tutorial panels pause the game while open, and on close
 * they unpause it only if they did the pausing.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneButtons : MonoBehaviour
{
    [SerializeField] private UISprite speedButtonSprite;
    [SerializeField] private UISprite pauseButtonSprite;
    [SerializeField] private LongButton nextWaveButton;
    [SerializeField] private UILabel forceButtonLabel;
    [SerializeField] private EndGamePresenter endGamePresenter;
    [SerializeField] private UISprite skillSprite;
    [SerializeField] private UISprite skillBg;
    [SerializeField] private Animator skillAnimator;
    [SerializeField] private Collider skillCollider;
    [SerializeField] private UILabel energyLabel;
    [SerializeField] private UISprite energySprite;
    [SerializeField] private UISprite[] soulSprites;
    [SerializeField] private KnowledgePanel encyclopedia;
    [SerializeField] private StabilityShower stabilityShower;
    [SerializeField] private BattleTutorial battleTutorial;

    public GameObject UnitsMap;
    
    /// <summary>
    /// Seconds the chosen skill lasts and its strength multiplier, read once in Start from
    /// SkillStaticData for the player's selected skill.
    /// </summary>
    private float skillDuration;
    private float skillFactor;
    private SkillType skillType;
    /// <summary>
    /// Total waves from number_of_waves; it stays 0 until that event arrives, and while it is 0 the
    /// wave label leaves out the total.
    /// </summary>
    private int wavesCount;
    /// <summary>
    /// True until the first CloseEncyclopedia call, so Hide receives false only on that first
    /// close.
    /// </summary>
    private bool isFirstTime = true;
    private bool isSpeedUp;
    private bool isPause;
    private const string idleAnimator = "SetIdle";
    /// <summary>
    /// Set when ShowEncyclopedia or ShowTutorial paused the game itself, so the matching close
    /// resumes it; a game the player had already paused stays paused.
    /// </summary>
    private bool needToUnPause;
    /// <summary>
    /// Soul icon counts: currentSoul icons are drawn white, and soulOnWay icons (taken from the
    /// core but not yet returned or lost) are drawn red.
    /// </summary>
    private int currentSoul;
    private int soulOnWay;
    /// <summary>
    /// Energy value stored by the last OnEnergyUpdate that flashed; comparing against it picks a
    /// red flash for a drop or a turquoise flash for a rise.
    /// </summary>
    private float lastValue;
    /// <summary>
    /// Running colour flash; its OnKill clears this field so a finished sequence is not reused.
    /// </summary>
    private Sequence energyTweener;
    private const float timeToAnimateEnergy = 0.3f;

    public bool IsGamePaused
    {
        get
        {
            return isPause;
        }
    }

    private void Start()
    {
        // Looked up by name, replacing any inspector value; the skill code searches its children
        // for towers and units.
        UnitsMap = GameObject.Find("UnitsMap");
        skillType = PlayerDataHolder.Link.SelectSkill;
        skillDuration = SkillStaticData.Duration(skillType);
        skillFactor = SkillStaticData.Factor(skillType);
        // Skill types other than these three leave the icon as it was set in the inspector.
        switch (skillType)
        {
            case SkillType.DoubleDamage:
                skillSprite.spriteName = "skill_dd_icon";
                break;
            case SkillType.Energy:
                skillSprite.spriteName = "skill_energy_icon";
                break;
            case SkillType.Stun:
                skillSprite.spriteName = "skill_stun_icon";
                break;
        }
    }

    /// <summary>
    /// Hides the tower manager, pauses through PauseButtonClick if the game is running, and opens
    /// the encyclopedia; CloseEncyclopedia undoes each step.
    /// </summary>
    public void ShowEncyclopedia()
    {
        needToUnPause = false;
        stabilityShower.IsTowerManagerShow = false;
        if (!isPause)
        {
            needToUnPause = true;
            PauseButtonClick();
        }
        encyclopedia.Show((int)PanelType.Encyclopedia);
    }

    /// <summary>
    /// Same pause bookkeeping as ShowEncyclopedia, applied to the tutorial panel.
    /// </summary>
    public void ShowTutorial()
    {
        needToUnPause = false;
        stabilityShower.IsTowerManagerShow = false;
        if (!isPause)
        {
            needToUnPause = true;
            PauseButtonClick();
        }
        battleTutorial.Show((int)PanelType.Tutorial);
    }

    public void CloseTutorial()
    {
        battleTutorial.Hide(true);
        // Resume only if the matching Show call did the pausing; PauseButtonClick toggles, so
        // calling it unconditionally would pause a running game.
        if (needToUnPause)
        {
            PauseButtonClick();
        }
        stabilityShower.IsTowerManagerShow = true;
    }

    public void CloseEncyclopedia()
    {
        encyclopedia.Hide(!isFirstTime);
        if (needToUnPause)
        {
            PauseButtonClick();
        }
        if (isFirstTime)
        {
            isFirstTime = false;
        }
        stabilityShower.IsTowerManagerShow = true;
    }

    /// <summary>
    /// Fires the selected skill. The button's colliders are disabled, and nothing in this class
    /// turns them back on. The background fill drains from its current amount to 0 over
    /// skillDuration, then the icon fades out over 0.5 s.
    /// </summary>
    public void ActivateSkill()
    {
        skillAnimator.GetComponent<BoxCollider>().enabled = false;
        skillAnimator.SetBool(idleAnimator, true);
        skillBg.transform.DOScale(1.2f, 0.2f);
        skillCollider.enabled = false;
        DOTween.To(() => skillBg.fillAmount, x => skillBg.fillAmount = x, 0f, skillDuration).SetEase(Ease.Linear).OnComplete(() =>
         {
             {
                 skillBg.transform.localScale = Vector3.one;
                 DOTween.To(() => skillSprite.alpha, x => skillSprite.alpha = x, 0f, 0.5f).SetEase(Ease.Linear);
             }
         });
        switch (skillType)
        {
            case SkillType.DoubleDamage:
                Messenger<string, float>.Broadcast("Play_sound", "Abstract_Electric_Power_Up", 0.7F, MessengerMode.DONT_REQUIRE_LISTENER);
                // Each tower under UnitsMap that has attackers gets a buff lasting skillDuration;
                // towers with no attackers are skipped.
                var a = UnitsMap.GetComponentsInChildren<TowerBase>();
                foreach (var tb in a)
                {
                    if (tb.MyAttackers.Length > 0)
                    {
                        var mBuff = Buff.AddBuff(tb, tb, this.GetType(), skillDuration, 1, BuffTag.None, false, false);
                        // AddBuff can return null, and in that case no bonus is applied to that
                        // tower.
                        if (mBuff != null)
                        {
                            // The bonus per attacker is BaseDamage × skillFactor, e.g. base 10
                            // with factor 1 adds 10; the array is kept so the end handler
                            // subtracts exactly what was added.
                            var DamageBonus = new float[tb.MyAttackers.Length];
                            for (int i = 0; i < tb.MyAttackers.Length; i++)
                            {
                                DamageBonus[i] = tb.MyAttackers[i].BaseDamage * skillFactor;
                                tb.MyAttackers[i].Damage += DamageBonus[i];
                            }
                            // While the buff runs, each level-up of the tower adds the stored
                            // bonus to its attackers again.
                            Action<TowerBase> del = _=>
                            {
                                for (int i = 0; i < tb.MyAttackers.Length; i++)
                                {
                                    tb.MyAttackers[i].Damage += DamageBonus[i];
                                }
                            };
                            tb.OnLevelUpEvent += del;
                            // When the buff ends, the bonus is subtracted once per attacker and
                            // the level-up handler is detached, so it does not outlive the buff.
                            mBuff.OnEnd += () =>
                            {
                                for (int i = 0; i < tb.MyAttackers.Length; i++)
                                {
                                    tb.MyAttackers[i].Damage -= DamageBonus[i];
                                }
                                tb.OnLevelUpEvent -= del;
                            };
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            case SkillType.Energy:
                Messenger<string, float>.Broadcast("Play_sound", "Sci-fi_Epic_Power_Up", 0.7F, MessengerMode.DONT_REQUIRE_LISTENER);
                StartCoroutine(EnergySkillCoroutine(skillDuration));
                break;
            case SkillType.Stun:
                Messenger<string, float>.Broadcast("Play_sound", "Dark_Matter_Power_Up", 0.7F, MessengerMode.DONT_REQUIRE_LISTENER);
                UnitBase[] b = UnitsMap.GetComponentsInChildren<UnitBase>();
                foreach (var ub in b)
                {
                    {
                        // The stun buff goes on each unit's myTarget; a null result skips the
                        // visuals and damage for that unit.
                        Buff mBuff = Buff.AddBuff(ub.myTarget, null, typeof(StunOnHit), skillDuration, 1, BuffTag.None, false, false);
                        if (mBuff != null)
                        {
                            EffectsVisualManager.Link.AddBurn(ub.myTarget);
                            EffectsVisualManager.Link.AddStunVisual(ub.myTarget);
                            // Damage per fixed step is MaxHP × skillFactor × fixedDeltaTime, so it
                            // comes to MaxHP × skillFactor per second of game time. E.g. MaxHP
                            // 200, factor 0.1 and a 0.02 s step give 0.4 per step and 20 per
                            // second. MaxHP is read from ub, but the damage goes to the buff's
                            // base.
                            mBuff.OnFixedTimeUpdate += () =>
                            {
                                mBuff.MyBase.TakeDamage(ub.MaxHP * skillFactor * Time.fixedDeltaTime, DamageType.FIX_DAMAGE);
                            };
                            // Multiplying by 0.0001 nearly halts movement; dividing by the same
                            // factor when the buff ends restores the speed, up to float rounding.
                            mBuff.MyMovement.MoveSpeed *= 0.0001f;
                            mBuff.OnEnd += () =>
                            {
                                mBuff.MyMovement.MoveSpeed /= 0.0001f;
                                EffectsVisualManager.Link.RemoveBurn(ub.myTarget);
                                EffectsVisualManager.Link.RemoveStunVisual(ub.myTarget);
                            };
                        }
                    }
                }
                break;
        }
        // Sent after every skill type, including ones the switch does not handle.
        Messenger.Broadcast("use_skill_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// The factor holds for Duration seconds of scaled game time, so a pause extends its real-time
    /// length and 2x speed halves it.
    /// </summary>
    IEnumerator EnergySkillCoroutine(float Duration)
    {
        Messenger<float>.Broadcast("SetEnergyFactor", skillFactor);
        yield return new WaitForSeconds(Duration);
        Messenger<float>.Broadcast("SetEnergyFactor", 1f);
    }

    public void WinAction()
    {
        Messenger<int, int>.Broadcast("end_game_event", 10, 10, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void Awake()
    {
        // Every listener added here is removed with the same handler in OnDestroy; a missing
        // removal would leave Messenger holding a handler on a destroyed component.
        Messenger<bool, int>.AddListener("force_avaleble_change", UpdateTopPanel);
        Messenger<int, object[]>.AddListener("level_complite", ShowEndGameWindow);
        Messenger<int>.AddListener("number_of_waves", SetNumbersOfWave);
        Messenger<float>.AddListener("energy_updated", OnEnergyUpdate);
        Messenger<int>.AddListener("set_max_soul", SetMaxSoul);
        Messenger.AddListener("add_extra_soul", AddSoul);
        Messenger.AddListener("soul_die", SoulReturned);
        Messenger.AddListener("SoulTakenFromCore", SoulTaken);
        Messenger<UnitBase, SoulAI>.AddListener("SoulLost", RemoveSoul);
        Messenger.AddListener("hide_loading_view", OnLoadingHide);
        Messenger<float>.AddListener("time_scale_update", OnTimeScaleUpdate);
    }
    
    void OnDestroy()
    {
        Messenger<bool, int>.RemoveListener("force_avaleble_change", UpdateTopPanel);
        Messenger<int, object[]>.RemoveListener("level_complite", ShowEndGameWindow);
        Messenger<int>.RemoveListener("number_of_waves", SetNumbersOfWave);
        Messenger<float>.RemoveListener("energy_updated", OnEnergyUpdate);
        Messenger<int>.RemoveListener("set_max_soul", SetMaxSoul);
        Messenger.RemoveListener("add_extra_soul", AddSoul);
        Messenger.RemoveListener("soul_die", SoulReturned);
        Messenger.RemoveListener("SoulTakenFromCore", SoulTaken);
        Messenger<UnitBase, SoulAI>.RemoveListener("SoulLost", RemoveSoul);
        Messenger.RemoveListener("hide_loading_view", OnLoadingHide);
        Messenger<float>.RemoveListener("time_scale_update", OnTimeScaleUpdate);
    }

    /// <summary>
    /// Applies the broadcast speed; negative infinity (resume) restores 2x if it was on.
    /// </summary>
    private void OnTimeScaleUpdate(float scale)
    {
        // In this class, PauseButtonClick sends negative infinity on resume; every other sender
        // passes an explicit scale of 0, 1 or 2.
        Time.timeScale = float.IsNegativeInfinity(scale) ? (isSpeedUp ? 2 : 1) : scale;
    }

    private void OnLoadingHide()
    {
        // Closing both panels restores the tower manager flag; each close toggles pause only if
        // needToUnPause is set.
        CloseEncyclopedia();
        CloseTutorial();
        // On level 1 the tutorial appears 3.1 s of scaled time later, just past LoadingPanelView's
        // 1 s OpenDelay plus its 2 s TimeToFullOpen.
        if (DataHolder.Link.mission.Level == 1)
        {
            StartCoroutine(ShowTutorialCorotine());
        }
    }

    private IEnumerator ShowTutorialCorotine()
    {
        yield return new WaitForSeconds(3.1F);
        ShowTutorial();
    }

    /// <summary>
    /// If currentSoul covers every icon, all icons are white. Otherwise icons below currentSoul are
    /// white, the next soulOnWay icons are red and the rest take the third colour. E.g. with 5
    /// icons, currentSoul 2 and soulOnWay 1: icons 0–1 are white, 2 is red, and 3–4 take the third
    /// colour.
    /// </summary>
    private void UpdateSoulView()
    {
        for (int i = soulSprites.Length - 1; i >= 0; i--)
        {
            soulSprites[i].color =
                currentSoul >= soulSprites.Length ? Color.white
                : i < currentSoul ? Color.white
                : i < (currentSoul + soulOnWay) ? Color.red
                : new Color(0.2392f, 0.5098f, 0.5647f);
        }
    }

    private void SetMaxSoul(int count)
    {
        // Sets the count directly and leaves soulOnWay as it is.
        currentSoul = count;
        UpdateSoulView();
    }

    private void SoulTaken()
    {
        // A soul leaving the core moves one count from white to red.
        currentSoul--;
        soulOnWay++;
        UpdateSoulView();
    }

    private void SoulReturned()
    {
        // A soul coming back moves one count from red to white.
        currentSoul++;
        soulOnWay--;
        UpdateSoulView();
    }

    private void AddSoul()
    {
        currentSoul++;
        UpdateSoulView();
    }

    /// <summary>
    /// A lost soul only leaves the red group; the unit and soul arguments are not used.
    /// </summary>
    private void RemoveSoul(UnitBase unit, SoulAI soul)
    {
        soulOnWay--;
        UpdateSoulView();
    }

    /// <summary>
    /// Setting this colours the sprite and the label together, so one flash tween drives both.
    /// </summary>
    private Color EnergyColor
    {
        get
        {
            return energySprite.color;
        }
        set
        {
            energySprite.color = value;
            energyLabel.color = value;
        }
    }

    /// <summary>
    /// The label always shows the floored value. The flash is skipped when the floored value equals
    /// lastValue, e.g. lastValue 12 and value 12.4. A change to 11.6 flashes red because 12 &gt;
    /// 11.6, then 11.6 is stored.
    /// </summary>
    private void OnEnergyUpdate(float value)
    {
        energyLabel.text = Mathf.FloorToInt(value).ToString();
        if (Mathf.FloorToInt(value) == lastValue)
        {
            return;
        }

        // A running flash is jumped to its end (white) before the new one starts, so the new flash
        // begins from white instead of a half-blended colour.
        if (energyTweener != null && energyTweener.IsPlaying())
        {
            energyTweener.Complete();
        }
        energyTweener = DOTween.Sequence();
        // Two halves of 0.15 s each: first to the flash colour, then back to white.
        energyTweener.Append(DOTween.To(() => EnergyColor, x => EnergyColor = x, lastValue > value ? Color.red : GameColors.TurqerColor, timeToAnimateEnergy / 2))
            .Append(DOTween.To(() => EnergyColor, x => EnergyColor = x, Color.white, timeToAnimateEnergy / 2))
            .OnKill(() =>
            {
                energyTweener = null;
            });
        lastValue = value;
    }

    private void SetNumbersOfWave(int num)
    {
        wavesCount = num;
    }

    /// <summary>
    /// Freezes the game by sending scale 0 once the end window is shown; isPause is not changed.
    /// </summary>
    private void ShowEndGameWindow(int stars, object[] parametres)
    {
        endGamePresenter.InitAndShow(stars, parametres);
        Messenger<float>.Broadcast("time_scale_update", 0F, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// With canSend the label shows the localized next-wave text. Otherwise it shows Wave plus
    /// level + 1, with /total once wavesCount is known. At the last wave, level itself is shown:
    /// level 10 of 10 reads 10/10, while level 3 reads 4/10.
    /// </summary>
    private void UpdateTopPanel(bool canSend, int level)
    {
        nextWaveButton.Init(canSend);
        if (canSend)
        {
            forceButtonLabel.text = I2.Loc.ScriptLocalization.Get("Panels/Next_wave");
        }
        else
        {
            if (wavesCount <= 0)
            {
                forceButtonLabel.text = I2.Loc.ScriptLocalization.Get("Panels/Wave") + " " + (level + 1);
            }
            else
            {
                if (level != wavesCount)
                {
                    forceButtonLabel.text = I2.Loc.ScriptLocalization.Get("Panels/Wave") + " " + (level + 1) + "/" + wavesCount;
                }
                else
                {
                    forceButtonLabel.text = I2.Loc.ScriptLocalization.Get("Panels/Wave") + " " + (level) + "/" + wavesCount;
                }
            }
        }
    }

    public void ForceButtonClick()
    {
        // The next wave is sent only when the long button reports that it is active.
        if (nextWaveButton.IsActiv)
        {
            Messenger.Broadcast("next_wave_send_by_user", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Tweens are killed without completing. Time.timeScale persists across scene loads, so the
    /// reset to 1 keeps a pause or 2x from carrying into the next scene.
    /// </summary>
    public void MainMenuButtonClick()
    {
        DOTween.KillAll(false);
        Messenger.Broadcast("show_loading_view", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<float>.Broadcast("time_scale_update", 1F, MessengerMode.DONT_REQUIRE_LISTENER);
        DataHolder.Link.goToMainMenu = true;
        SceneManager.LoadSceneAsync("load_test");
    }

    public void RestartButtonClick()
    {
        DOTween.KillAll(false);
        Messenger.Broadcast("show_loading_view", MessengerMode.DONT_REQUIRE_LISTENER);
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
        DataHolder.Link.goToMainMenu = false;
        SceneManager.LoadSceneAsync("load_test");
    }

    /// <summary>
    /// Pausing sends scale 0 and tints the button. Resuming sends negative infinity, so
    /// OnTimeScaleUpdate restores 1x or 2x from isSpeedUp, and it also starts Movement. isPause
    /// flips only after the broadcast.
    /// </summary>
    public void PauseButtonClick()
    {
        if (isPause)
        {
            Messenger<float>.Broadcast("time_scale_update", Mathf.NegativeInfinity, MessengerMode.DONT_REQUIRE_LISTENER);

            pauseButtonSprite.color = Color.white;
            StartCoroutine(Movement());
        }
        else
        {
            Messenger<float>.Broadcast("time_scale_update", 0F, MessengerMode.DONT_REQUIRE_LISTENER);

            pauseButtonSprite.color = new Color(0.2f, 1f, .718f, 1f);
        }
        isPause = !isPause;
    }

    /// <summary>
    /// Waits for two end-of-frame points after resuming, then broadcasts reloadMovement.
    /// </summary>
    private IEnumerator Movement()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Messenger.Broadcast("reloadMovement", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void FastButtonClick()
    {
        // Ignored while paused, so a speed change cannot override the zero time scale; the stored
        // speed is applied on resume through isSpeedUp.
        if (isPause)
        {
            return;
        }
        if (isSpeedUp)
        {
            speedButtonSprite.color = Color.white;
            Messenger<float>.Broadcast("time_scale_update", 1F, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            speedButtonSprite.color = new Color(0.2f, 1f, .718f, 1f);
            Messenger<float>.Broadcast("time_scale_update", 2F, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        isSpeedUp = !isSpeedUp;
    }
}
