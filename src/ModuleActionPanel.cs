/*
 * Runs a laboratory panel with three tabs that take modules from a shared selector: fusion (the
 * craft tab), recycling (atomize) and stabilization. A module picked in the selector goes into the
 * slot of whichever tab is visible, and its count in modSelecter.ModsToShow drops by one; emptying
 * a slot puts it back. Long-press buttons report a readiness fraction that drives each tab's
 * animation, and a cancel reverts it. The matching click handler performs the trade against
 * PlayerDataHolder and then calls Refresh. Hide(false) records the border and slot positions that
 * Show and the fusion revert read later.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using DG.Tweening;
using System;

public class ModuleActionPanel : MonoBehaviour, IPanelControl
{

    [SerializeField]
    UIPanel myPanel;

    [SerializeField]
    Transform leftBoreder;
    [SerializeField]
    Transform rightBorder;
    [SerializeField]
    UITexture blackBg;
    [SerializeField]
    UIWidget container;
    [SerializeField]
    GameObject panelBg;
    [SerializeField]
    SelectModHelper modSelecter;
    [SerializeField]
    UIWidget modSelectorContainer;
    [SerializeField]
    UISprite craftButton;
    [SerializeField]
    UISprite recycleButton;
    [SerializeField]
    UIWidget craftContainer;
    [SerializeField]
    UIWidget recycleContainer;
    [SerializeField]
    ModulePresenterOnLaboratory mod1Slot;
    [SerializeField]
    ModulePresenterOnLaboratory mod2Slot;
    [SerializeField]
    UILabel fusionDustCost;
    [SerializeField]
    ModulePresenterOnLaboratory mod1result;
    [SerializeField]
    ModulePresenterOnLaboratory mod2result;
    [SerializeField]
    GameObject unindefenitResult;
    [SerializeField]
    LongButton fusionButton;
    [SerializeField]
    LongClickButton fusionLongButton;
    [SerializeField]
    LongButton atomizeButton;
    [SerializeField]
    LongClickButton atomizeLongButton;
    [SerializeField]
    UILabel atomizeDustCost;
    [SerializeField]
    ModulePresenterOnLaboratory atomizeModSlot;
    [SerializeField]
    Collider exitCollider;

    [SerializeField]
    UITexture progressFuseSprite;
    [SerializeField]
    UITexture progressAtomizeSprite;
    [SerializeField]
    GameObject fusionParticles;
    [SerializeField]
    GameObject atomizeParticles;
    [SerializeField]
    GameObject[] hideItemsWhenFuse;
    [SerializeField]
    Transform centerOfFusion;
    [SerializeField]
    GameObject[] hideItemsWhenAtomize;
    [SerializeField]
    UIPanel atomizePanel;

    [SerializeField]
    ModulePresenterOnLaboratory stableSlot;
    [SerializeField]
    ModulePresenterOnLaboratory stableResultSlot;
    [SerializeField]
    UISprite stabilizationButton;
    [SerializeField]
    UIWidget stabilizationContainer;
    [SerializeField]
    LongButton stableButton;
    [SerializeField]
    LongClickButton stableLongButton;
    [SerializeField]
    UILabel stableCostLabel;
    [SerializeField]
    GameObject[] hideItemsWhenStable;
    [SerializeField]
    UITexture progressStableSprite;
    [SerializeField]
    GameObject stableParticleSystem;



    [SerializeField]
    ShopPanel shopPanel;

    /// <summary>
    /// Resting positions of the two fusion slots, captured in Hide(false) and restored by
    /// RevertFusionAnimation after the long press has slid the slots apart.
    /// </summary>
    Vector3 mod1StartPos;
    Vector3 mod2StartPos;
    /// <summary>
    /// The fusion slot that receives the next selector pick; OnModSlotClick switches it and toggles
    /// the Activate highlight.
    /// </summary>
    ModulePresenterOnLaboratory lastClickedSlot;
    /// <summary>
    /// X position of the right border, recorded in Hide(false) and handed to ShowOpenAnimation.
    /// </summary>
    int absBorderPosition;

    /// <summary>
    /// Used both as the tab cross-fade duration and as the float argument of every Play_sound
    /// broadcast.
    /// </summary>
    const float fadeAnimationTime = 0.3f;
    /// <summary>
    /// Fade-out tweens of the tab being left. A new tab switch completes them first, so their
    /// OnComplete deactivates the old container and sets both fields back to null.
    /// </summary>
    Tweener tw1;
    Tweener tw2;


    /// <summary>
    /// Sorting depth of the root panel. Show sets it, with the selector one above and the atomize
    /// clip panel two above.
    /// </summary>
    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
    }



    /// <summary>
    /// Wires the three long-press buttons, each to a progress handler and a cancel handler;
    /// OnDestroy removes the same six subscriptions.
    /// </summary>
    void Awake()
    {
        atomizeLongButton.PersentageOfReadiness += AtomizeButtonPress;
        atomizeLongButton.CanselAction += CancelAtomize;
        fusionLongButton.PersentageOfReadiness += FusionButtonPress;
        fusionLongButton.CanselAction += CancelFusion;

        stableLongButton.PersentageOfReadiness += StableButtonPress;
        stableLongButton.CanselAction += CanceStabilization;
    }

    void OnDestroy()
    {
        atomizeLongButton.PersentageOfReadiness -= AtomizeButtonPress;
        atomizeLongButton.CanselAction -= CancelAtomize;
        fusionLongButton.PersentageOfReadiness -= FusionButtonPress;
        fusionLongButton.CanselAction -= CancelFusion;

        stableLongButton.PersentageOfReadiness -= StableButtonPress;
        stableLongButton.CanselAction -= CanceStabilization;
    }



    /// <summary>
    /// Long-press progress for fusion; persentage is used directly as a fill amount, so 1 means
    /// fully charged. The setup block runs while centerOfFusion is still active, which marks the
    /// animation as not yet started. After that, each call spreads the slots symmetrically around
    /// the centre: at 0.4, mod1 sits 30 units right of it and mod2 30 units left.
    /// </summary>
    void FusionButtonPress(float persentage)
    {
        if (fusionButton.IsActiv)
        {
            if (centerOfFusion.gameObject.activeSelf)
            {

                Messenger<string , float, bool>.Broadcast("PlayLoopSound", "reaload_1", 1f, true, MessengerMode.DONT_REQUIRE_LISTENER);
                foreach (GameObject item in hideItemsWhenFuse)
                {
                    item.SetActive(false);
                }

                fusionParticles.gameObject.SetActive(true);
                progressFuseSprite.fillAmount = 0;
                progressFuseSprite.gameObject.SetActive(true);


                mod1Slot.transform.localPosition = centerOfFusion.localPosition;
                mod2Slot.transform.localPosition = centerOfFusion.localPosition;
            }
            mod1Slot.transform.localPosition = new Vector3(centerOfFusion.localPosition.x + 75f * persentage, centerOfFusion.localPosition.y, centerOfFusion.localPosition.z);
            mod2Slot.transform.localPosition = new Vector3(centerOfFusion.localPosition.x - 75f * persentage, centerOfFusion.localPosition.y, centerOfFusion.localPosition.z);

            progressFuseSprite.fillAmount = persentage;           
        }
        else
        {
            // The button stays inactive with two modules inserted only when RefreshCraftResults
            // found the dust insufficient, so that case gets the dust toast; any other case means
            // a slot is empty.
            if (mod1Slot.ModName != string.Empty && mod2Slot.ModName != string.Empty)
                Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Not_enough_dust"), MessengerMode.DONT_REQUIRE_LISTENER);
            else
                Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Need_two_mods"), MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }


    /// <summary>
    /// Undoes the press visuals on both cancel and successful fusion: it stops the loop sound
    /// (false flag), shows the hidden items and returns the slots to their recorded positions.
    /// RefreshCraftResults then recomputes results, cost and button state.
    /// </summary>
    void RevertFusionAnimation()
    {
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "reaload_1", 1f, false, MessengerMode.DONT_REQUIRE_LISTENER);

        foreach (GameObject item in hideItemsWhenFuse)
        {
            item.SetActive(true);
        }


        fusionParticles.gameObject.SetActive(false);
        progressFuseSprite.gameObject.SetActive(false);


        mod1Slot.transform.localPosition = mod1StartPos;
        mod2Slot.transform.localPosition = mod2StartPos;

        RefreshCraftResults();
    }

    /// <summary>
    /// The press animation only starts while the button is active, so there is nothing to revert
    /// otherwise.
    /// </summary>
    void CancelFusion()
    {
        if (fusionButton.IsActiv)
        {
            RevertFusionAnimation();
        }
    }


    /// <summary>
    /// Also resets the clip offset to zero, undoing the wipe that AtomizeButtonPress applied to
    /// atomizePanel.
    /// </summary>
    void RevertAtomizeAnimation()
    {
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "reaload_2", 1f, false, MessengerMode.DONT_REQUIRE_LISTENER);

        foreach (GameObject item in hideItemsWhenAtomize)
        {
            item.SetActive(true);
        }

        atomizeParticles.gameObject.SetActive(false);
        progressAtomizeSprite.gameObject.SetActive(false);

        atomizePanel.clipOffset = new Vector2(0, 0);
    }

    /// <summary>
    /// Uses the first element of hideItemsWhenAtomize as the not-yet-started flag, so that array
    /// needs at least one entry. The wipe moves the clip offset to -180 × persentage and the
    /// particles from x 90 to -90. At 0.5, the offset is -90 and the particles sit at 0.
    /// </summary>
    void AtomizeButtonPress(float persentage)
    {
        if (atomizeButton.IsActiv)
        {
            if (hideItemsWhenAtomize[0].activeSelf)
            {
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", "reaload_2", 1f, true, MessengerMode.DONT_REQUIRE_LISTENER);
                foreach (GameObject item in hideItemsWhenAtomize)
                {
                    item.SetActive(false);
                }

                atomizeParticles.transform.localPosition = new Vector3(90f, 0, 0);
                atomizeParticles.gameObject.SetActive(true);
                progressAtomizeSprite.fillAmount = 0;
                progressAtomizeSprite.gameObject.SetActive(true);
            }

            progressAtomizeSprite.fillAmount = persentage;
            atomizePanel.clipOffset = new Vector2(-180f * persentage, 0);
            atomizeParticles.transform.localPosition = new Vector3(90f - 180f * persentage, 0, 0);
        }
        else if (atomizeModSlot.ModName == string.Empty)
            Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Insert_modules_recycle"), MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Reverts only when the button is active, the same guard under which the animation starts.
    /// </summary>
    void CancelAtomize()
    {
        if (atomizeButton.IsActiv)
        {
            RevertAtomizeAnimation();
        }
    }

    /// <summary>
    /// Stops the stabilization loop sound, shows the hidden items again and hides the progress
    /// sprite and particles.
    /// </summary>
    void ReverStabilizationAnimation()
    {
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "reaload_12", 1f, false, MessengerMode.DONT_REQUIRE_LISTENER);

        foreach (GameObject item in hideItemsWhenStable)
        {
            item.SetActive(true);
        }
        progressStableSprite.gameObject.SetActive(false);
        stableParticleSystem.SetActive(false);
    }

    /// <summary>
    /// Same start-flag pattern as atomize, using hideItemsWhenStable[0]. The particle system turns
    /// with progress, 90 × persentage degrees about z, reaching 90° at full charge. When a module
    /// is inserted but dust is short, no toast is shown; the red cost label set in
    /// OnClickOnModOnSelecter is the only cue.
    /// </summary>
    void StableButtonPress(float persentage)
    {
        if (stableButton.IsActiv)
        {
            if (hideItemsWhenStable[0].activeSelf)
            {
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", "reaload_12", 1f, true, MessengerMode.DONT_REQUIRE_LISTENER);

                foreach (GameObject item in hideItemsWhenStable)
                {
                    item.SetActive(false);
                }
                progressStableSprite.fillAmount = 0;
                progressStableSprite.gameObject.SetActive(true);
                stableParticleSystem.SetActive(true);
            }

            progressStableSprite.fillAmount = persentage;
            stableParticleSystem.transform.localRotation = Quaternion.Euler(0,0, 90f * persentage);
        }
        else if (stableSlot.ModName == string.Empty)
            Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Insert_modules_stable"), MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Guarded like the other cancels, so an inactive button never triggers the revert.
    /// </summary>
    void CanceStabilization()
    {
        if (stableButton.IsActiv)
        {
            ReverStabilizationAnimation();
        }
    }


    #region Init and clear
    /// <summary>
    /// Resets every tab to empty slots. Slots are emptied with Init alone, without handing their
    /// modules back through AddToModSelecter: the selector has just received a fresh copy of the
    /// player's modules, and placing a module in a slot never removed it from player data.
    /// </summary>
    public void Refresh(bool firstTime = false)
    {
        if (firstTime)
        {
            // The first-time init gives the selector its container rectangle, the pick callback, a
            // copy of the player's modules and the modules placed in towers.
            modSelecter.Init((int)(modSelectorContainer.transform.localPosition.x), (int)(modSelectorContainer.transform.localPosition.y),
                modSelectorContainer.width, modSelectorContainer.height, OnClickOnModOnSelecter, PlayerDataHolder.Link.Modules.ExtensionCopy(), true, PlayerDataHolder.Link.GetModsInTowers());

            // Seeding with mod2Slot means the OnModSlotClick(mod1Slot) call below takes the switch
            // branch and selects mod1Slot, instead of taking the clear branch.
            // OnCraftButtonClick(true) opens the craft tab without calling back into Refresh.
            lastClickedSlot = mod2Slot;
            OnCraftButtonClick(firstTime);

        }
        else
            modSelecter.Refresh(PlayerDataHolder.Link.Modules.ExtensionCopy(), PlayerDataHolder.Link.GetModsInTowers());

        //craft part
        fusionDustCost.text = "0";
        // Makes mod1Slot the target of the next pick before both slots are cleared.
        OnModSlotClick(mod1Slot);
        mod1Slot.Init(string.Empty, 0);
        mod2Slot.Init(string.Empty, 0);
        mod1result.gameObject.SetActive(false);
        mod2result.gameObject.SetActive(false);
        unindefenitResult.SetActive(true);
        fusionButton.Init(false);

        //recycle part
        atomizeDustCost.text = "0";
        atomizeModSlot.Init(string.Empty, 0);
        // The single recycle and stabilization slots are always highlighted, since they are the
        // only targets in their tabs.
        atomizeModSlot.Activate(true);
        atomizeButton.Init(false);
      
        //stable part
        stableCostLabel.text = "0";
        stableSlot.Init(string.Empty, 0);
        stableResultSlot.Init(string.Empty, 0);
        stableSlot.Activate(true);
        stableButton.Init(false);
    }


    /// <summary>
    /// With withAnimation false, the current layout is captured as the reference state. This covers
    /// the border position, the fusion slot positions, and moving atomizePanel to where the atomize
    /// slot was while zeroing the slot's local position. The atomize wipe later shifts that panel's
    /// clip offset relative to this point.
    /// </summary>
    public void Hide(bool withAnimation = true)
    {
        if (!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;

            mod1StartPos = mod1Slot.transform.localPosition;
            mod2StartPos = mod2Slot.transform.localPosition;

            progressFuseSprite.gameObject.SetActive(false);
            progressAtomizeSprite.gameObject.SetActive(false);
            progressStableSprite.gameObject.SetActive(false);


            atomizePanel.transform.localPosition = atomizeModSlot.transform.localPosition;
            atomizeModSlot.transform.localPosition = Vector3.zero;
        }

        // modSelecter.Hide is passed as the selector's own close step.
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider, modSelecter.Hide);     
    }

    /// <summary>
    /// Every opening calls Refresh(true), so the panel always opens on the craft tab with empty
    /// slots and a selector rebuilt from player data.
    /// </summary>
    public void Show(int widgetDepth, object[] parametres = null)
    {

        Refresh(true);

        myPanel.depth = widgetDepth;
        // The selector and the atomize clip panel are stacked one and two depths above the root
        // panel.
        modSelecter.Depth = widgetDepth + 1;
        atomizePanel.depth = widgetDepth + 2;

        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider, modSelecter.Show);     
    }
    #endregion




    /// <summary>
    /// Keeps the selector's count of each "name_level" key in step with the slots; name "A" at
    /// level 2 becomes "A_2". An empty name is ignored, so clearing an empty slot changes nothing.
    /// Adding inserts the key with count 1 or increments it. Removing drops the key at count 1 and
    /// otherwise decrements, and expects the key to be present.
    /// </summary>
    void AddToModSelecter(string modName, int modLevel, bool add)
    {
        if (modName == string.Empty)
            return;

        string modDef = modName + "_" + modLevel;
        if (add)
        {
            if (modSelecter.ModsToShow.ContainsKey(modDef))
                modSelecter.ModsToShow[modDef] += 1;
            else
                modSelecter.ModsToShow.Add(modDef, 1);
        }
        else
        {
            if (modSelecter.ModsToShow[modDef] == 1)
                modSelecter.ModsToShow.Remove(modDef);
            else
                modSelecter.ModsToShow[modDef] -= 1;
        }
    }


    /// <summary>
    /// Selector callback. Each tab whose container is active in the hierarchy handles the pick. The
    /// picked module is then removed from the selector counts once, unless an early return rejected
    /// it.
    /// </summary>
    void OnClickOnModOnSelecter(string modName, int modLevel)
    {

        if (craftContainer.gameObject.activeInHierarchy)
        {
            // Fusion results are level + 1, so a level 5 module is refused. The return also skips
            // the count decrement, leaving the module in the selector.
            if (modLevel == 5)
            {
                Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Mod_max_level"), MessengerMode.DONT_REQUIRE_LISTENER);
                return;
            }
            else if (mod1Slot.IsActive)
            {
                if(mod1Slot.ModName != string.Empty)
                    AddToModSelecter(mod1Slot.ModName, mod1Slot.ModLevel, true);
                mod1Slot.Init(modName, modLevel);
                if (mod2Slot.ModName == string.Empty)
                    OnModSlotClick(mod2Slot);
            }
            else
            {
                if (mod2Slot.ModName != string.Empty)
                    AddToModSelecter(mod2Slot.ModName, mod2Slot.ModLevel, true);
                mod2Slot.Init(modName, modLevel);
                if (mod1Slot.ModName == string.Empty)
                    OnModSlotClick(mod1Slot);
            }
            RefreshCraftResults();
        }

        // Atomizing earns dust instead of spending it, so the button is enabled with no dust
        // check; the label shows the gain from AtomizeCount.
        if (recycleContainer.gameObject.activeInHierarchy)
        {
            if (atomizeModSlot.ModName != string.Empty)
                AddToModSelecter(atomizeModSlot.ModName, atomizeModSlot.ModLevel, true);

            atomizeModSlot.Init(modName, modLevel);
            atomizeButton.Init(true);
            atomizeDustCost.text = AtomizeCount(ModImageFiller.IsModStable(atomizeModSlot.ModName), atomizeModSlot.ModLevel).ToString();
        }

        // Only unstable modules can be stabilized. The result slot previews the stable counterpart
        // at the same level, and the button and label colour reflect whether the database cost can
        // be paid.
        if(stabilizationContainer.gameObject.activeInHierarchy)
        {           
            if(ModImageFiller.IsModStable(modName))
            {
                Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Need_unstable_mode"), MessengerMode.DONT_REQUIRE_LISTENER);
                return;
            }
            else
            {
                if (stableSlot.ModName != string.Empty)
                    AddToModSelecter(stableSlot.ModName, stableSlot.ModLevel, true);

                stableSlot.Init(modName, modLevel);
                stableResultSlot.Init(ModImageFiller.GetStableModName(modName), modLevel);
                int cost = ScriptableObjectDatabase.GetStabilizationCost(modLevel);
                stableCostLabel.text = cost.ToString();
                stableButton.Init(PlayerDataHolder.Link.CanSpendDust(cost));
                stableCostLabel.color = stableButton.IsActiv ? Color.white : Color.red;
            }
        }

        // Any accepted pick is taken out of the selector's counts here, whichever tab used it.
        AddToModSelecter(modName, modLevel, false);
        modSelecter.Refresh(null, null);
    }


    /// <summary>
    /// Same-name fusion yields one result at the higher level plus one: levels 2 and 3 give 4.
    /// Different names yield two candidates, each one level up, and OnFusionButtonClick picks one
    /// at random. With a slot empty, the placeholder is shown and the button is disabled.
    /// </summary>
    void RefreshCraftResults()
    {
        if (mod1Slot.ModName != string.Empty && mod2Slot.ModName != string.Empty)
        {
            if (mod1Slot.ModName == mod2Slot.ModName)
            {
                mod1result.Init(mod1Slot.ModName, Mathf.Max(mod1Slot.ModLevel, mod2Slot.ModLevel) + 1);
                mod1result.gameObject.SetActive(true);
                mod2result.gameObject.SetActive(false);
            }
            else
            {
                mod1result.Init(mod1Slot.ModName, mod1Slot.ModLevel + 1);
                mod2result.Init(mod2Slot.ModName, mod2Slot.ModLevel + 1);
                mod1result.gameObject.SetActive(true);
                mod2result.gameObject.SetActive(true);
            }

            int cost = GetCost(mod1Slot, mod2Slot);
            fusionDustCost.text = cost.ToString();
            unindefenitResult.SetActive(false);

            fusionButton.Init(PlayerDataHolder.Link.CanSpendDust(cost));
            fusionDustCost.color = fusionButton.IsActiv ? Color.white : Color.red;
        }
        else
        {
            unindefenitResult.SetActive(true);
            fusionDustCost.text = "0";
            mod1result.gameObject.SetActive(false);
            mod2result.gameObject.SetActive(false);
            fusionButton.Init(false);
            fusionDustCost.color = Color.white;
        }
    }

    /// <summary>
    /// For the same name, the charge is the higher level-up cost plus the gap to the lower one:
    /// costs 100 and 60 give 100 + 40 = 140, and equal costs give just that cost. For different
    /// names, it is the integer average: 100 and 61 give 80.
    /// </summary>
    int GetCost(ModulePresenterOnLaboratory mod1, ModulePresenterOnLaboratory mod2)
    {
        int lvl1cost = ScriptableObjectDatabase.GetModuleLevelUpCost(mod1.ModLevel);
        int lvl2cost = ScriptableObjectDatabase.GetModuleLevelUpCost(mod2.ModLevel);
        if (mod1.ModName == mod2.ModName)
        {
            int minCost = lvl1cost;
            // Swaps so that lvl1cost holds the larger value and lvl2cost the smaller.
            if (lvl1cost < lvl2cost)
            {
                lvl1cost = lvl2cost;
                lvl2cost = minCost;
            }

            return lvl1cost + (lvl1cost - lvl2cost);
        }

        return (lvl1cost + lvl2cost) / 2;
    }


    /// <summary>
    /// Pending fades are completed first, so their OnComplete deactivates the old container before
    /// new tweens replace tw1 and tw2. Any other visible tab fades out, with its button dimmed to
    /// half alpha, and the craft tab fades in from zero.
    /// </summary>
    public void OnCraftButtonClick(bool firstTime = false)
    {
        if(tw1 != null && !tw1.IsComplete())
            tw1.Complete();
        if (tw2 != null && !tw2.IsComplete())
            tw2.Complete();

        if (recycleContainer.gameObject.activeSelf)
        {
            tw1 = DOTween.To(() => recycleButton.alpha, x => recycleButton.alpha = x, 0.5f, fadeAnimationTime);
            tw2 = DOTween.To(() => recycleContainer.alpha, x => recycleContainer.alpha = x, 0, fadeAnimationTime).OnComplete(delegate
            {
                recycleContainer.gameObject.SetActive(false);
                tw2 = null;
                tw1 = null;
            });

        }

        if (stabilizationContainer.gameObject.activeSelf)
        {
            tw1 = DOTween.To(() => stabilizationButton.alpha, x => stabilizationButton.alpha = x, 0.5f, fadeAnimationTime);
            tw2 = DOTween.To(() => stabilizationContainer.alpha, x => stabilizationContainer.alpha = x, 0, fadeAnimationTime).OnComplete(delegate
            {
                stabilizationContainer.gameObject.SetActive(false);
                tw2 = null;
                tw1 = null;
            });
        }

        DOTween.To(() => craftButton.alpha, x => craftButton.alpha = x, 1, fadeAnimationTime);
        craftContainer.alpha = 0;
        craftContainer.gameObject.SetActive(true);
        DOTween.To(() => craftContainer.alpha, x => craftContainer.alpha = x, 1, fadeAnimationTime);

        // With firstTime set, the caller is Refresh(true) itself, so calling Refresh here would
        // repeat the reset.
        if (!firstTime)
            Refresh();
    }

    /// <summary>
    /// Same cross-fade pattern, ending on the recycle tab. The Refresh call empties every slot, so
    /// switching tabs drops any modules waiting in slots.
    /// </summary>
    public void OnRecycleButtonClick()
    {
        if (tw1 != null && !tw1.IsComplete())
            tw1.Complete();
        if (tw2 != null && !tw2.IsComplete())
            tw2.Complete();

        if (craftContainer.gameObject.activeSelf)
        {
            tw1 = DOTween.To(() => craftButton.alpha, x => craftButton.alpha = x, 0.5f, fadeAnimationTime);
            tw2 = DOTween.To(() => craftContainer.alpha, x => craftContainer.alpha = x, 0, fadeAnimationTime).OnComplete(delegate
            {
                craftContainer.gameObject.SetActive(false);
                tw2 = null;
                tw1 = null;
            });
        }

        if (stabilizationContainer.gameObject.activeSelf)
        {
            tw1 = DOTween.To(() => stabilizationButton.alpha, x => stabilizationButton.alpha = x, 0.5f, fadeAnimationTime);
            tw2 = DOTween.To(() => stabilizationContainer.alpha, x => stabilizationContainer.alpha = x, 0, fadeAnimationTime).OnComplete(delegate
            {
                stabilizationContainer.gameObject.SetActive(false);
                tw2 = null;
                tw1 = null;
            });
        }

        DOTween.To(() => recycleButton.alpha, x => recycleButton.alpha = x, 1, fadeAnimationTime);
        recycleContainer.alpha = 0;
        recycleContainer.gameObject.SetActive(true);
        DOTween.To(() => recycleContainer.alpha, x => recycleContainer.alpha = x, 1, fadeAnimationTime);
        Refresh();
    }


  
    /// <summary>
    /// Same cross-fade pattern, ending on the stabilization tab, followed by a full Refresh.
    /// </summary>
    public void OnStabilizationButtonClick()
    {
        if (tw1 != null && !tw1.IsComplete())
            tw1.Complete();
        if (tw2 != null && !tw2.IsComplete())
            tw2.Complete();

        if (craftContainer.gameObject.activeSelf)
        {
            tw1 = DOTween.To(() => craftButton.alpha, x => craftButton.alpha = x, 0.5f, fadeAnimationTime);
            tw2 = DOTween.To(() => craftContainer.alpha, x => craftContainer.alpha = x, 0, fadeAnimationTime).OnComplete(delegate
            {
                craftContainer.gameObject.SetActive(false);
                tw2 = null;
                tw1 = null;
            });
        }

        if (recycleContainer.gameObject.activeSelf)
        {
            tw1 = DOTween.To(() => recycleButton.alpha, x => recycleButton.alpha = x, 0.5f, fadeAnimationTime);
            tw2 = DOTween.To(() => recycleContainer.alpha, x => recycleContainer.alpha = x, 0, fadeAnimationTime).OnComplete(delegate
            {
                recycleContainer.gameObject.SetActive(false);
                tw2 = null;
                tw1 = null;
            });
        }

        DOTween.To(() => stabilizationButton.alpha, x => stabilizationButton.alpha = x, 1, fadeAnimationTime);
        stabilizationContainer.alpha = 0;
        stabilizationContainer.gameObject.SetActive(true);
        DOTween.To(() => stabilizationContainer.alpha, x => stabilizationContainer.alpha = x, 1, fadeAnimationTime);
        Refresh();
    }


    /// <summary>
    /// Clicking the slot that is already the target empties it and returns its module to the
    /// selector. Clicking the other slot only moves the target and the highlight, each with its own
    /// sound.
    /// </summary>
    public void OnModSlotClick(ModulePresenterOnLaboratory slot)
    {
        if (lastClickedSlot == slot)
        {
            Messenger<string, float>.Broadcast("Play_sound", "Mech_Gear_Clunk_Lock_21", fadeAnimationTime, MessengerMode.DONT_REQUIRE_LISTENER);
            AddToModSelecter(slot.ModName, slot.ModLevel, true);
            slot.Init(string.Empty, 0);
            fusionDustCost.text = "0";
            modSelecter.Refresh(null, null);
            RefreshCraftResults();
        }
        else
        {
            Messenger<string, float>.Broadcast("Play_sound", "Modern_App_UI_Button_1", fadeAnimationTime, MessengerMode.DONT_REQUIRE_LISTENER);
            lastClickedSlot.Activate(false);
            lastClickedSlot = slot;
            lastClickedSlot.Activate(true);
        }
    }

    /// <summary>
    /// Dust is checked again here because the player's balance can change after RefreshCraftResults
    /// enabled the button. Both source modules are deleted by their "name_level" key before the
    /// result is added.
    /// </summary>
    public void OnFusionButtonClick()
    {

        if (mod1Slot.ModName != string.Empty && mod2Slot.ModName != string.Empty)
        {
            int cost = GetCost(mod1Slot, mod2Slot);

            if (!PlayerDataHolder.Link.CanSpendDust(cost))
            {
                Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Not_enough_dust"), MessengerMode.DONT_REQUIRE_LISTENER);
                return;
            }

            PlayerDataHolder.Link.DeleteModule(mod1Slot.ModName + "_" + mod1Slot.ModLevel);
            PlayerDataHolder.Link.DeleteModule(mod2Slot.ModName + "_" + mod2Slot.ModLevel);

            if (mod1Slot.ModName == mod2Slot.ModName)//если крафтим один и тот же модуль
            {
                PlayerDataHolder.Link.AddModule(mod1result.ModName + "_" + mod1result.ModLevel, 1, true);
            }
            else
                PlayerDataHolder.Link.AddModule(UnityEngine.Random.Range(0, 2) == 0 ? mod1result.ModName + "_" + mod1result.ModLevel : mod2result.ModName + "_" + mod2result.ModLevel, 1, true);

            Messenger.Broadcast("create_new_module_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
            // Dust is spent after the module swap. The revert and Refresh then reload every tab
            // from the updated player data.
            PlayerDataHolder.Link.SpendDust(cost);
            RevertFusionAnimation();
            Refresh();
        }
    }


    /// <summary>
    /// Empties the recycle slot and returns its module to the selector; an empty slot is ignored.
    /// </summary>
    public void OnAtomizeModSlotClick()
    {
        if (atomizeModSlot.ModName != string.Empty)
        {
            Messenger<string, float>.Broadcast("Play_sound", "Mech_Gear_Clunk_Lock_21", fadeAnimationTime, MessengerMode.DONT_REQUIRE_LISTENER);
            AddToModSelecter(atomizeModSlot.ModName, atomizeModSlot.ModLevel, true);

            atomizeModSlot.Init(string.Empty, 0);
            atomizeButton.Init(false);
            atomizeDustCost.text = "0";
            modSelecter.Refresh(null, null);
        }
    }


    /// <summary>
    /// Also clears the result preview and restores the white cost colour that an unaffordable pick
    /// may have turned red.
    /// </summary>
    public void OnStabilizationModClick()
    {
        if (stableSlot.ModName != string.Empty)
        {
            Messenger<string, float>.Broadcast("Play_sound", "Mech_Gear_Clunk_Lock_21", fadeAnimationTime, MessengerMode.DONT_REQUIRE_LISTENER);
            AddToModSelecter(stableSlot.ModName, stableSlot.ModLevel, true);

            stableSlot.Init(string.Empty, 0);
            stableResultSlot.Init(string.Empty, 0);
            stableButton.Init(false);
            stableCostLabel.text = "0";
            stableCostLabel.color = Color.white;
            modSelecter.Refresh(null, null);
        }
    }


    /// <summary>
    /// The slot still holds the module until Refresh runs at the end, so the dust added and the
    /// amount shown in the gift panel come from the same AtomizeCount inputs.
    /// </summary>
    public void OnAtomizeButtonClick()
    {
        if (atomizeModSlot.ModName != string.Empty)
        {
            PlayerDataHolder.Link.AddDust(AtomizeCount(ModImageFiller.IsModStable(atomizeModSlot.ModName), atomizeModSlot.ModLevel));
            PlayerDataHolder.Link.DeleteModule(atomizeModSlot.ModName + "_" + atomizeModSlot.ModLevel);
            Messenger<object[]>.Broadcast("show_gift_panel", new TransactionData[1] { new TransactionData() { type = TransactionType.DUST, IntValue = AtomizeCount(ModImageFiller.IsModStable(atomizeModSlot.ModName), atomizeModSlot.ModLevel) } }, MessengerMode.DONT_REQUIRE_LISTENER);

            Messenger.Broadcast("module_atomize_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
            RevertAtomizeAnimation();
            Refresh();
        }
    }

    /// <summary>
    /// Returns without a message when dust is short. Otherwise the unstable module is replaced by
    /// its stable counterpart at the same level.
    /// </summary>
    public void OnStableButtonClick()
    {
        if (stableSlot.ModName != string.Empty)
        {
            int cost = ScriptableObjectDatabase.GetStabilizationCost(stableSlot.ModLevel);
            if (!PlayerDataHolder.Link.CanSpendDust(cost))
                return;


            PlayerDataHolder.Link.SpendDust(cost);
            PlayerDataHolder.Link.DeleteModule(stableSlot.ModName + "_" + stableSlot.ModLevel);
            PlayerDataHolder.Link.AddModule(ModImageFiller.GetStableModName(stableSlot.ModName) + "_" + stableSlot.ModLevel, 1, true);
            Messenger.Broadcast("module_stabilization_achiv", MessengerMode.DONT_REQUIRE_LISTENER);

            ReverStabilizationAnimation();
            Refresh();
        }
    }




    /// <summary>
    /// Dust gained from atomizing: a base of 25 for unstable or 75 for stable, plus 25 per level.
    /// At level 3, an unstable module gives 100 and a stable one gives 150.
    /// </summary>
    int AtomizeCount(bool isStable, int level)
    {
        int result = isStable ? 75 : 25;

        result += level * 25;

        return result;
    }
}
