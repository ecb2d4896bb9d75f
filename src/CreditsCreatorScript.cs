/*
 * Returns one localized credit line per GetCredit call, in order from key Credits/1_cr to
 * Credits/7_cr, and empty strings after that; the static Link exposes the instance.
 */
using UnityEngine;
using DG.Tweening;

public class CreditsCreatorScript : MonoBehaviour
{
    int CountCredit = 8;
    int counter = 1;

    public static CreditsCreatorScript Link = null;

    void Awake()
    {
        Link = this;
    }

    public string GetCredit()
    {
        string output = string.Empty;
        if (counter < CountCredit)
        {
            output = I2.Loc.ScriptLocalization.Get("Credits/"+counter+"_cr");
        }
        counter++;
        return output;
    }

    void OnDestroy()
    {
        Link = null;
    }
}
