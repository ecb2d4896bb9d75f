/*
 * Base for effects shown at a point: Show moves the object, stores the area of effect, lets the
 * subclass pick its element look and then starts the effect.
 */
using UnityEngine;

public abstract class VisualEffect : MonoBehaviour {
    public bool InUse;
    public float AOE;
    public abstract void StartEffect();
    public abstract void StopEffect();

    public virtual void Show(Vector3 pos, ElementType element, float aoe)
    {
        this.transform.position = pos;
        this.AOE = aoe;
        SwitchOnElement(element);
        StartEffect();
    }

    protected abstract void SwitchOnElement(ElementType element);
}
