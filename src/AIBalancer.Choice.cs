/*
 * Defines the candidate action record that the balancer's action picker scores. Each Choice pairs
 * a drop area and tower type with an action kind, its damage gain and energy cost, and keeps one
 * score per wave number in Effectiveness before a final score is set.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AIBalancer : MonoBehaviour {
    public enum ActionType {
        BuildTower,
        UpgradeTower,
        UseDoor,
        UseSkill,
    }
    public class Choice {
        public float Cost;
        public TowerType towerType;
        public ActionType actionType;
        public short DropId;
        public float DmgDiff;
        public float FinalEffectiveness;
        public SortedList<short, float> Effectiveness = new SortedList<short, float>();

        public Choice (short dropId, ActionType actionType, TowerType type, float dmgDiff, float cost) {
            this.DropId = dropId;
            this.towerType = type;
            this.actionType = actionType;
            this.DmgDiff = dmgDiff;
            this.Cost = cost;

        }

        /// <summary>
        /// Sums the raw per-path damages into the total, then normalizes tDamages in place by its
        /// maximum, so the caller's array is changed. The rating starts at 3 and loses each path's
        /// gap to damageDiffs. Example: damages [2,4] and diffs [0.5,1] give total 6, normalized
        /// [0.5,1], rating 3, result 18/Cost.
        /// </summary>
        public float getEffectivness (float[] tDamages, float[] damageDiffs) {
            float resultEffectivness = 0f,
            maxDamage = Mathf.Max (tDamages);
            for (int i = 0; i < tDamages.Length; i++) {
                resultEffectivness += tDamages[i];
                tDamages[i] /= maxDamage;
            }
            float rating = 3;
            for (int i = 0; i < tDamages.Length; i++) {
                rating -= Mathf.Abs (tDamages[i] - damageDiffs[i]);
            }
            return rating * resultEffectivness / Cost;
        }

    }
}
