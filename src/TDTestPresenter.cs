/*
 * A test display of hit points that starts at countmaxHp and drops by one on every watcher units
 * update. Restart reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TDTestPresenter : MonoBehaviour
{
    [SerializeField]
    private UILabel labelHp;

    private int hp;

    [SerializeField]
    private Watcher watcher;

    [SerializeField]
    private int countmaxHp = 10;

    private void SetHp()
    {
        if (labelHp != null)
        {
            labelHp.text = string.Empty + hp;
        }  
    }

    private void Awake()
    {
        watcher.UnitsUpdated += UnitsUpdated;

        hp = countmaxHp;
        SetHp();
    }

    public void OnDestroy()
    {
        watcher.UnitsUpdated -= UnitsUpdated;
    }

    private void UnitsUpdated(Watcher watcher)
    {
        hp--;
        SetHp();
    }

    public void Restart()
    {
        StopAllCoroutines();
        // Reloading by build index restarts the current scene from scratch, resetting hp through
        // Awake.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }   
}
