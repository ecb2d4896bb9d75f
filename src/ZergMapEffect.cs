/*
 * One debuff indicator. Init shows its icon and the wave count until it starts. UpdateCurrentWave
 * counts waves down and, once the debuff's level is reached, runs a linear timer over its duration
 * that updates a mm:ss label and fills a bar, then hides itself and raises DebuffComplete.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class ZergMapEffect : MonoBehaviour {

    [SerializeField]
    private UISprite debuffIcon;

    [SerializeField]
    private UILabel wavesCounter;

    [SerializeField]
    private UITexture backgound;

    [SerializeField]
    private UITexture foreground;

    public ZergDebuffDate MyData;

    /// <summary>
    /// Keeps later wave updates from restarting the timer; Init clears it.
    /// </summary>
    private bool timerStarted;


    public event Action DebuffComplete;

    public void Init(ZergDebuffDate zergData)
    {
        MyData = zergData;
        switch (zergData.debuffType)
        {
            case ZergGlobalDebuffType.Speed:
                debuffIcon.spriteName = "Sandstorm_icon";
                break;
            case ZergGlobalDebuffType.Range:
                debuffIcon.spriteName = "Eclipse_icon";
                break;
            case ZergGlobalDebuffType.Energy:
                debuffIcon.spriteName = "Electromagneticstorm_icon";
                break;
        }
        wavesCounter.gameObject.SetActive(true);
        wavesCounter.text = I2.Loc.ScriptLocalization.Get("Panels/After_waves").Replace("%wave%", zergData.level.ToString()); 
        foreground.fillAmount = 0;
        timerStarted = false;
        gameObject.SetActive(true);
    }

    public void UpdateCurrentWave(int wave)
    {
        // Example: level 5 at wave 3 shows 2 waves left; wave 5 or later starts the timer.
        int needWavesLeft = MyData.level - wave;
        if(needWavesLeft > 0)
        {
            wavesCounter.text = I2.Loc.ScriptLocalization.Get("Panels/After_waves").Replace("%wave%", needWavesLeft.ToString());
        }
        else
        {

            // An inactive indicator never starts its timer.
            if (gameObject.activeSelf && !timerStarted)
            {
                timerStarted = true;
                int time = MyData.duration;
                // Counts an int down from duration to 0 over duration seconds, one label step per
                // second.
                DOTween.To(() => time, x => wavesCounter.text = GetBeautifulTime(x) , 0, MyData.duration).SetEase(Ease.Linear);  
                DOTween.To(() => foreground.fillAmount, x => foreground.fillAmount = x, 1, MyData.duration).SetEase(Ease.Linear).OnComplete(()=> {
                    gameObject.SetActive(false);
                    DebuffComplete?.Invoke(); 
                });
            }
           
        }
    }

    private string GetBeautifulTime(int timeInSec)
    {
        // Formats as minutes:seconds, zero-padded to two digits: 125 gives 02:05 and 45 gives
        // 00:45; minutes above 99 widen, so 6000 gives 100:00.
        var beutyfulTime = timeInSec >= 60 ? (timeInSec / 60 > 9 ? (timeInSec / 60).ToString() + ":" : "0" + (timeInSec / 60).ToString() + ":") +
            ((timeInSec - ( timeInSec / 60 * 60) > 9 ? (timeInSec - ( timeInSec / 60 * 60)).ToString() : "0" + (timeInSec - ( timeInSec / 60 * 60))))
             : "00:" + (timeInSec > 9 ? timeInSec.ToString() : "0" + timeInSec);
        return beutyfulTime;
    }
}
