/*
 * Shows a module's relationships as two rows of icons, positive and negative, drawn from fixed
 * sprite pools. Awake sizes the grids once. SetRelationships hides every sprite and reparents it
 * to this object, then moves the needed ones into their grid and repositions both grids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModRelationshipsVisual : MonoBehaviour
{
    [SerializeField] private UIGrid positiveModsGrid;
    [SerializeField] private UIGrid negativeModsGrid;
    [SerializeField] private List<UISprite> positiveSprites;
    [SerializeField] private List<UISprite> negativeSprites;
    [SerializeField] private UIWidget myWidget;

    private void Awake()
    {
        // width and Count are ints, so the cell width comes from integer division, e.g. 400 / 6 =
        // 66; an empty list throws DivideByZeroException.
        positiveModsGrid.cellWidth = myWidget.width / positiveSprites.Count;
        negativeModsGrid.cellWidth = myWidget.width / negativeSprites.Count;
        positiveModsGrid.maxPerLine = positiveSprites.Count;
        negativeModsGrid.maxPerLine = negativeSprites.Count;
        // Below 81 the sprites shrink to the cell width; the loop indexes negativeSprites by the
        // positive count, so both lists need the same length.
        if (positiveModsGrid.cellWidth < 81f)
        {
            for (int i = 0; i < positiveSprites.Count; i++)
            {
                positiveSprites[i].width = (int)positiveModsGrid.cellWidth;
                negativeSprites[i].width = (int)positiveModsGrid.cellWidth;
            }
        }
    }

    public void HideAll()
    {
        for (int i = 0; i < positiveSprites.Count; i++)
        {
            positiveSprites[i].gameObject.SetActive(false);
            negativeSprites[i].gameObject.SetActive(false);
            positiveSprites[i].transform.parent = transform;
            negativeSprites[i].transform.parent = transform;
        }
    }

    public void SetRelationships(List<MTrine<Type, Type, bool>> relations)
    {
        int posCount = 0;
        int negCount = 0;
        HideAll();
        foreach (var item in relations)
        {
            // Third selects the row, and the name of the Second type becomes the sprite name;
            // relations beyond a pool's size are dropped.
            if (item.Third)
            {
                if (posCount < positiveSprites.Count)
                {
                    positiveSprites[posCount].transform.parent = positiveModsGrid.transform;
                    positiveSprites[posCount].spriteName = item.Second.ToString();
                    positiveSprites[posCount].gameObject.SetActive(true);
                    posCount++;
                }
            }
            else
            {
                if (negCount < negativeSprites.Count)
                {
                    negativeSprites[negCount].transform.parent = negativeModsGrid.transform;
                    negativeSprites[negCount].spriteName = item.Second.ToString();
                    negativeSprites[negCount].gameObject.SetActive(true);
                    negCount++;
                }
            }
        }
        positiveModsGrid.Reposition();
        negativeModsGrid.Reposition();
    }
}
