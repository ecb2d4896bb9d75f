/*
 * When WithClearStart is set, SetData erases every saved PlayerPref and stores -1 as
 * level_gift_gotten, then logs the gold amount as an error.
 */
using UnityEngine;

public class SetPlayerData : MonoBehaviour {
    public bool WithClearStart = true;
    public int Level = 10;

    public void SetData()
    {
        int coins = 0;
        int gold = 0;
        float onePersentsHp = 100f;

        if (WithClearStart)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("level_gift_gotten", -1);
            gold = 0;
            coins = 20;
        }

        Debug.LogError(string.Format("Gold: {0}", gold));
    }
}
