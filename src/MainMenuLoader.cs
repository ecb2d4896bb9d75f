/*
 * Starts loading the main menu scene asynchronously when the object starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MainMenuLoader : MonoBehaviour {

    [SerializeField]
    private UITexture progress;

    private void Start()
    {
        SceneManager.LoadSceneAsync("MainMenuScene");
    }

    /// <summary>
    /// Copies the load progress, clamped to 0..1, into the texture's fill amount every frame until
    /// the operation finishes.
    /// </summary>
    IEnumerator LoadMainMenuScene()
    {
        AsyncOperation acyncOperation = SceneManager.LoadSceneAsync("MainMenuScene");
        while (!acyncOperation.isDone)
        {            
            progress.fillAmount = Mathf.Clamp01(acyncOperation.progress);
            yield return null;
        }
    }
	
}
