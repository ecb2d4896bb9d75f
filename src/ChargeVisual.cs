/*
 * Shows a charge value as a whole-number percentage on a TextMesh.
 */
using UnityEngine;

public class ChargeVisual : MonoBehaviour
{
    [SerializeField] private TextMesh text;

    public void SetText(float persent)
    {
        text.text = (int) persent + "%";
    }
}
