/*
 * Keeps a path point and an obstacle in step with an IBrige view, switching between blocked and
 * open as waves start. On each "new_wave_start" message it counts the levelsSwithBridge entries at
 * or below the wave and wants the path blocked when that count is even. If that differs from
 * isBlock, it sets editorShowOrHid, and the next Update toggles the state. Blocking marks the path
 * point busy and shows the obstacle at once, then asks the view to block. Unblocking asks the view
 * first and clears the path point only when the view raises UnBlockComplete. Once a wave has
 * started, each finished change broadcasts "build_tower_on_path".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BridgePathBlocker : MonoBehaviour
{    
    [SerializeField]
    private IBrige view;
    [SerializeField]
    private PathBlockerDropArea dropArea;
    [SerializeField]
    private GameObject obstacle;

    public bool isBlock;

    private bool gameStart;
    private bool needBlock = false;
    private int counter;

    [SerializeField]
    private bool editorShowOrHid;

    [SerializeField]
    private List<int> levelsSwithBridge = new List<int>();

    private void Awake()
    {
        Messenger<int, bool>.AddListener("new_wave_start", StartViewWave);
        view = gameObject.GetComponentInChildren<IBrige>();      
        view.UnBlockComplete += OnUnBlockComplete;        
    }

    private void OnDestroy()
    {
        Messenger<int, bool>.RemoveListener("new_wave_start", StartViewWave);
        view.UnBlockComplete -= OnUnBlockComplete;      
    }

    private void OnUnBlockComplete()
    {
        StartCoroutine(UnBlockCorotine());
    }

    private void StartViewWave(int wave, bool isFinal)
    {
        gameStart = true;
        counter = 0;
        // The loop breaks at the first entry above the wave, so the list must be ascending. For
        // example, {3, 6} at wave 4 gives counter 1 (odd, so open), and at wave 2 gives 0 (even,
        // so blocked).
        foreach (int i in levelsSwithBridge)
        {
            if (i > wave)
                break;           
            counter++;
        }
        needBlock = counter % 2 == 0 ? true : false;
        if (!isBlock && needBlock)
        {
            editorShowOrHid = true;
        }
        else if (isBlock && !needBlock)
        {
            editorShowOrHid = true;
        }
    }

    private void Start()
    {
        if (isBlock)
            Block();
        else
            UnBlock();           
    }

    private void Update()
    {
        if (editorShowOrHid)
        {
            editorShowOrHid = false;
            if (isBlock)
                UnBlock();
            else
                Block();
        }
    }

    private void Block()
    {
        isBlock = true;
        StartCoroutine(BlockCorotine());
    }

    private void UnBlock()
    {
        view.UnBlock();
        isBlock = false;
    }

    private IEnumerator BlockCorotine()
    {
        if (dropArea != null)
            dropArea.lockPathPoint.IsBusy = true;

        obstacle.SetActive(true);
        yield return null;
        if (gameStart)
        {
            Messenger.Broadcast("build_tower_on_path", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        view.Block();
    }

    private IEnumerator UnBlockCorotine()
    {
        if (dropArea != null)
            dropArea.lockPathPoint.IsBusy = false;
        obstacle.SetActive(false);
        yield return null;
        if (gameStart)
        {
            Messenger.Broadcast("build_tower_on_path", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }
}
