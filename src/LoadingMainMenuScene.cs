using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the main menu scene asynchronously once the first frame has ended.
/// </summary>
public class LoadingMainMenuScene : MonoBehaviour
{
    private void Awake()
    {
        StartCoroutine(StartMainScene());
    }

    private void Start()
    {

    }

    IEnumerator StartMainScene()
    {
        yield return new WaitForEndOfFrame();
        // The scene is loaded by name, so it must be in the build's scene list.
        SceneManager.LoadSceneAsync("MainMenuScene");
    }
}
