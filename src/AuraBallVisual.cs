using UnityEngine;

/// <summary>
/// The ball an aura sends from its tower to the towers it buffs, coloured by element.
/// </summary>
public class AuraBallVisual : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem ball;

    public void SetColor(ElementType element)
    {
        ball.startColor = MyAssetStaticManager.GetEmmisionTowerColor(element);
    }
}
