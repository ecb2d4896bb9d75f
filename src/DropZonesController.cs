/*
 * Holds the scene's drop areas, spins their decorative sprites every frame, and toggles whether
 * the available ones are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropZonesController : MonoBehaviour
{
    public static DropZonesController Link;
    private const string TAG = "DropZonesController";
    GameObject DropAreaPanel;
    private bool isShow;
    public List<DropArea> dropAreaList =new List<DropArea>();
    private List<Vector3> RotationSpeed = new List<Vector3>() { Vector3.zero, Vector3.forward * 100, -Vector3.forward * 100, Vector3.forward * 100 };

    void Awake()
    {
        Link = this;
        DropAreaPanel = this.gameObject;
    }

    /// <summary>
    /// Sprite j of each area not in UNAVALEBLE rotates at RotationSpeed[j]. Sprites 1 and 3 turn
    /// 100 degrees per second one way and sprite 2 the other way, while sprite 0 and any index past
    /// 3 stay still. Unscaled time keeps them turning when Time.timeScale is 0.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < dropAreaList.Count; i++)
        {
            if (dropAreaList[i].myState == DropAreaViewState.UNAVALEBLE)
                continue;

            for (int j = 1; j < dropAreaList[i].sprites.Length; j++)
            {
                if (RotationSpeed.Count > j)
                    dropAreaList[i].sprites[j].transform.Rotate(RotationSpeed[j] * Time.unscaledDeltaTime);
            }
        }
    }

    /// <summary>
    /// Works as a toggle: a second call hides every area instead.
    /// </summary>
    public void ShowAvaleble()
    {
        
        if(isShow)
        {
            Hide();
            return;
        }

        for (int i = 0; i < dropAreaList.Count; i++)
        {
            if (dropAreaList[i] != null && dropAreaList[i].Availiable)
                dropAreaList[i].TurnOn();
        }
        isShow = true;
    }

    public void Hide()
    {
        for (int i = 0; i < dropAreaList.Count; i++)
        {
            if(dropAreaList[i] != null)
                dropAreaList[i].TurnOn(false);
        }
        isShow = false;
    }
}
