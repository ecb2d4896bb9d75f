/*
 * Grants temporary immortality to units inside a sphere that scales in, lasts about 20 seconds,
 * then scales out. The watcher reports units entering and leaving, and UnitPassed adds or removes
 * an Immortality buff for each, tracked in buffList. A unit with the buff cannot attack until its
 * last such buff ends. Show starts the cycle, and when the shrink finishes the sphere removes any
 * buffs still held, marks itself free and deactivates.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImmortalSphere : MonoBehaviour
{
    [SerializeField] SimpleWatcher watcher;
    [SerializeField] Transform ps;
    [SerializeField] SphereCollider col;
    const float duration = 20f;
    const float timeToscale = 1f;

    public bool isFree;
    /// <summary>
    /// Label that Awake extends with a random integer in [0, 9999999).
    /// </summary>
    private string rnd = "name : ";

    /// <summary>
    /// Pairs each buff this sphere added with the unit it was added to, so leaving or the sphere
    /// ending can destroy the right buff.
    /// </summary>
    List<MPair<Buff, IBaseControl>> buffList = new List<MPair<Buff, IBaseControl>>();
    
    private void Awake()
    {
        watcher.UnitPassed += UnitPassed;
        rnd += Random.Range(0, 9999999);
    }

    void UnitPassed(IBaseControl baseCnt, bool isCome)
    {
        if (baseCnt != null)
        {
            if (isCome)
            {
                // The float.MaxValue duration keeps the buff until the unit leaves or the sphere
                // ends.
                var buff = Buff.AddBuff(baseCnt.myTarget, null, GetType(), float.MaxValue, -1, BuffTag.Immortality, false, false);
                if(buff != null)
                {
                    
                    buffList.Add(new MPair<Buff, IBaseControl>(buff, baseCnt));
                    baseCnt.myTarget.EnabledToAttack = false;
                    buff.OnEnd += () => {
                        // Counts this class's buffs on the same object, so a unit inside
                        // overlapping spheres stays unable to attack while another such buff is
                        // counted.
                        var buffs = buff.GetComponents<Buff>();
                        int count = 0;
                        foreach (Buff b in buffs)
                        {
                            if (b.BuffType == this.GetType()) count++;
                        }
                        if (count <= 1)
                            baseCnt.myTarget.EnabledToAttack = true;
                    };
                }
            }
            else 
            {
                foreach (MPair<Buff, IBaseControl> item in buffList)
                {
                    if (item.Second == baseCnt)
                    {
                        // The break right after Remove ends the foreach before the changed list is
                        // enumerated again.
                        Destroy(item.First);
                        buffList.Remove(item);
                        break;
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        watcher.UnitPassed -= UnitPassed;
    }

    public void Show()
    {
        isFree = false;
        // Sizes the effect transform to the collider radius before the sphere itself grows from
        // zero.
        ps.localScale = new Vector3(col.radius,  col.radius, col.radius);
        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        StartCoroutine(ShowCoroutine());
    }

    IEnumerator ShowCoroutine()
    {
        transform.DOScale(Vector3.one, timeToscale);
        // Waiting 19 seconds and then shrinking for 1 second gives a 20 second total after the
        // grow starts.
        yield return new WaitForSeconds(duration - 1);
        transform.DOScale(Vector3.zero, timeToscale).OnComplete(()=> {
            foreach (var item in buffList)
            {
                Destroy(item.First);
            }
            buffList.Clear();
            isFree = true;
            gameObject.SetActive(false);
        });
        
    }
}
