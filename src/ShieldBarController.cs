/*
 * Shows the shield value as up to three segments, lit at one third, two thirds and one, so 0.7
 * lights two. Value returns the last value set.
 */
using UnityEngine;

public class ShieldBarController : HPBarController 
{
    [SerializeField]
    private SpriteRenderer shield1;
    [SerializeField]
    private SpriteRenderer shield2;
    [SerializeField]
    private SpriteRenderer shield3;

    private float _value;

    public override float Value
    {
        get { return _value; }
        set
        {
            _value = value;
            shield1.gameObject.SetActive(_value >= 1f/3);
            shield2.gameObject.SetActive(_value >= 2f/3);
            shield3.gameObject.SetActive(_value >= 1f);
        }
    }
}
