/*
 * Makes units that a Watcher reports die once they are exiting, and pulses the watcher's collider
 * every few seconds. Awake subscribes to the watcher's update event and OnDestroy removes it.
 * Update turns the collider off and back on at the end of the same frame.
 */
using System.Collections;
using UnityEngine;

public class EnemyWatcher : MonoBehaviour
{
   [SerializeField]
    private Watcher watcher;
   private float saveTime;
   /// <summary>
   /// Seconds between pulses. saveTime starts at zero, so the first Update pulses at once.
   /// </summary>
   private float minTime = 5;


    private void Awake()
    {
       if (watcher == null)
           watcher = GetComponent<Watcher>();
       if (watcher != null)
           watcher.UnitsUpdated += UnitsUpdated;
    }


    public void OnDestroy()
    {
        if (watcher != null)
            watcher.UnitsUpdated -= UnitsUpdated;
    }

    private void Update()
    {

        if (Time.time > saveTime)
        {
            watcher.MyCollider.enabled = false;
            saveTime = Time.time + minTime;
            StartCoroutine(ActivateCol());
        }
    }


    private IEnumerator ActivateCol()
    {
        yield return new WaitForEndOfFrame();
        watcher.MyCollider.enabled = true;
    }

   private void UnitsUpdated(Watcher watcher)
   {
       try
       {
           // Iterates over a copy, so a change to units during DieOnReachedTheExit can't break the
           // enumeration. A failure is logged, and the list is still cleared afterward.
           foreach (var item in new System.Collections.Generic.List<IBaseControl>(watcher.units))
           {
               UnitBase uni = item as UnitBase;
               if (uni != null && uni.IsExitMove)
                   uni.DieOnReachedTheExit();
           }
       }
       catch (System.Exception ex)
       {
           Debug.LogError(ex.ToString());
       }


       if (watcher != null && watcher.units != null)
           watcher.units.Clear();
   }
}
