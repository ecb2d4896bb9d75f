/*
 * Plays a particle effect each time the linked aura casts its buff, and picks that effect from the
 * owning tower's element. The choice is made on the first cast and then cached, so later casts
 * replay the same effect even if the element changes. The subscription is made in Awake before the
 * base setup runs, and it is removed in OnDestroy.
 */
using UnityEngine;

public class AuraTowerVisual : TowerVisual
{
    [SerializeField] private Aura myAura;

    [SerializeField] private ParticleSystem noneEffect;

    [SerializeField] private ParticleSystem fireEffect;
    
    [SerializeField] private ParticleSystem waterEffect;
    
    [SerializeField] private ParticleSystem earthEffect;  
    
    [SerializeField] private ParticleSystem airEffect;

    private ParticleSystem currentEffect;
    
    protected override void Awake()
    {
        myAura.CastBuff += OnCastBuff;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        myAura.CastBuff -= OnCastBuff;
        base.OnDestroy();
    }

    private void OnCastBuff()
    {
        // The element lookup runs only while nothing is cached; MyBase is cast to TowerBase to
        // read MyElement.
        if (currentEffect == null)
        {
            switch (((TowerBase) MyBase).MyElement)
            {
                case ElementType.None:
                    currentEffect = noneEffect;
                    break;
                case ElementType.Air:
                    currentEffect = airEffect;
                    break;
                case ElementType.Earth:
                    currentEffect = earthEffect;
                    break;
                case ElementType.Fire:
                    currentEffect = fireEffect;
                    break;
                case ElementType.Water:
                    currentEffect = waterEffect;
                    break;
            }
        }
        
        currentEffect.Play();
    }
}
