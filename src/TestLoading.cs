/*
 * Loading screen that shows a localized hint or a tower-combo picture. It then loads the next
 * scene asynchronously and holds it until the load is ready and at least three seconds have
 * passed. DataHolder decides both the hint pool and the target scene, and ComboResolver supplies
 * the combos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;
using DG.Tweening;
using I2.Loc;

public class TestLoading : MonoBehaviour
{
    [SerializeField]
    UILabel hintLabel;

    [SerializeField]
    UISprite towerSprite;

    [SerializeField]
    UISprite[] modSprites;

    /// <summary>
    /// Maps a mission level to the hint numbers picked from for that level; the end-level table is
    /// used instead when returning to the main menu.
    /// </summary>
    public Dictionary<int, List<int>> HintPerLevel = new Dictionary<int, List<int>>
    {
        {1, new List<int>{52}}, {2, new List<int>{54}}, {3, new List<int>{56}}
    };

    public Dictionary<int, List<int>> HintPerEndLevel = new Dictionary<int, List<int>>
    {
        {1, new List<int>{53}}, {2, new List<int>{55}}
    };

    AsyncOperation asyncOperation;

    private float time;
    private float minTime = 3f;

    private void Awake()
    {
        SetNewHint();
    }

    public void SetNewHint(int rHint = 0)
    {
        hintLabel.text = string.Empty;
        // Hint numbers 1 to count are text hints; numbers above count select combo hint - count -
        // 1.
        var count = LocalizationManager.GetTermsList("Hints").Count;
        var hint = 0;
        if (DataHolder.Link.goToMainMenu && HintPerEndLevel.ContainsKey(DataHolder.Link.mission.Level))
        {
            // A nonzero rHint overrides the random pick in every branch.
            hint = rHint == 0 ? HintPerEndLevel[DataHolder.Link.mission.Level][UnityEngine.Random.Range(0, HintPerEndLevel[DataHolder.Link.mission.Level].Count)] : rHint;
        }
        else if (HintPerLevel.ContainsKey(DataHolder.Link.mission.Level))
        {
            hint = rHint == 0 ? HintPerLevel[DataHolder.Link.mission.Level][UnityEngine.Random.Range(0, HintPerLevel[DataHolder.Link.mission.Level].Count)] : rHint;
        }
        else
            hint = rHint == 0 ? UnityEngine.Random.Range(1, count + ComboResolver.Link.Combos.Count) : rHint;

        if (hint > count)
        {
            hintLabel.text = "[78fff7]" + ScriptLocalization.Get("Encyclopedia/About_modules_combo") + "[-]\n\n\n\n";
            // Example: with 40 text hints, hint 42 shows combo 1.
            SetPositions(ComboResolver.Link.Combos[hint - count - 1].Modules.Count);
            towerSprite.spriteName = ComboResolver.Link.Combos[hint - count - 1].MyTowerType.ToString();
            towerSprite.gameObject.SetActive(true);
            // Assumes modSprites has at least as many entries as the combo has modules.
            for (int i = 0; i < ComboResolver.Link.Combos[hint - count - 1].Modules.Count; i++)
            {
                modSprites[i].gameObject.SetActive(true);
                modSprites[i].spriteName = ComboResolver.Link.Combos[hint - count - 1].Modules[i].SpriteName;
            }
        }
        else
        {
            // Localized text stores escaped "\n" sequences, which are turned into real line breaks
            // here.
            hintLabel.text = "[78fff7]" + ScriptLocalization.Get("Panels/Loading_tooltip") + "[-]\n" + ScriptLocalization.Get("Hints/Hint_" + hint).Replace("\\n", "\n");
        }
    }

    private void SetPositions(int modsCont)
    {
        // Lays out the tower and 1 to 5 module icons in one row at y = -95. Modules sit 140 apart,
        // and the tower sits 160 left of the first module; other counts leave positions unchanged.
        // Example: 3 modules put the tower at -230 and the modules at -70, 70 and 210.
        switch (modsCont)
        {
            case 1:
                towerSprite.transform.localPosition = new Vector3(-90, -500 + 405f, 0f);
                modSprites[0].transform.localPosition = new Vector3(70, -500 + 405f, 0f);
                break;
            case 2:
                towerSprite.transform.localPosition = new Vector3(-160f, -500 + 405f, 0f);
                modSprites[0].transform.localPosition = new Vector3(0f, -500 + 405f, 0f);
                modSprites[1].transform.localPosition = new Vector3(140f, -500 + 405f, 0f);
                break;
            case 3:
                towerSprite.transform.localPosition = new Vector3(-230f, -500 + 405f, 0f);
                modSprites[0].transform.localPosition = new Vector3(-70f, -500 + 405f, 0f);
                modSprites[1].transform.localPosition = new Vector3(70f, -500 + 405f, 0f);
                modSprites[2].transform.localPosition = new Vector3(210f, -500 + 405f, 0f);
                break;
            case 4:
                towerSprite.transform.localPosition = new Vector3(-300f, -500 + 405f, 0f);
                modSprites[0].transform.localPosition = new Vector3(-140f, -500 + 405f, 0f);
                modSprites[1].transform.localPosition = new Vector3(0f, -500 + 405f, 0f);
                modSprites[2].transform.localPosition = new Vector3(140f, -500 + 405f, 0f);
                modSprites[3].transform.localPosition = new Vector3(280f, -500 + 405f, 0f);
                break;
            case 5:
                towerSprite.transform.localPosition = new Vector3(-370f, -500 + 405f, 0f);
                modSprites[0].transform.localPosition = new Vector3(-210f, -500 + 405f, 0f);
                modSprites[1].transform.localPosition = new Vector3(-70f, -500 + 405f, 0f);
                modSprites[2].transform.localPosition = new Vector3(70f, -500 + 405f, 0f);
                modSprites[3].transform.localPosition = new Vector3(210f, -500 + 405f, 0f);
                modSprites[4].transform.localPosition = new Vector3(350f, -500 + 405f, 0f);
                break;
        }
    }

    private void Start()
    {
        StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene()
    {
        // A time scale of 0 would stall the scaled WaitForSeconds below, so it is reset first.
        Time.timeScale = 1f;

        yield return new WaitForEndOfFrame();
        if (DataHolder.Link != null)
        {
            if (DataHolder.Link.goToMainMenu)
            {
                asyncOperation = SceneManager.LoadSceneAsync("MainMenuScene");
            }
            else
            {
                asyncOperation = SceneManager.LoadSceneAsync(DataHolder.Link.GetLoadingSceneName);
            }
        }
        else
        {
            // Without DataHolder, a fixed test scene is loaded.
            asyncOperation = SceneManager.LoadSceneAsync("Level_path_test");
        }

        asyncOperation.allowSceneActivation = false;

        // Start of the minimum display time, measured in unscaled time.
        time = Time.unscaledTime;

        while (asyncOperation.progress < 0.9f)    // Loading (in editor 90%) done when progress == 1.f, but stoped proggress on 0.9f
        {
            yield return new WaitForEndOfFrame();
        }
        // Remaining display time: a load finishing after 1.2 s waits another 1.8 s, and a slower
        // one waits nothing.
        var tmp = time + minTime - Time.unscaledTime;

        if (tmp > 0)
        {
            yield return new WaitForSeconds(tmp);
        }

        asyncOperation.allowSceneActivation = true;  // start the next level

        yield return new WaitForEndOfFrame();
    }
}
