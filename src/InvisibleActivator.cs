using UnityEngine;

/// <summary>
/// When hit, makes its unit invisible and three times faster for 1.5 seconds, then adds a 7 second
/// buff of the same type.
/// </summary>
public class InvisibleActivator : MonoBehaviour
{
    const float timeRestor = 7;
    const float timeActivate = 1.5f;
    const float speedFactor = 3;
    [SerializeField] private InvisibleVisual visual;
    [SerializeField] UnitTarget myTarget;
    bool hasDoneEffect;
    private void FixedUpdate()
    {
    }

    void AddInvis()
    {
        Debug.LogError("AddInvis");
        // Buff lasting two physics steps.
        var buff = Buff.AddBuff(myTarget, null, GetType(), Time.fixedDeltaTime * 2, 1, BuffTag.Control, false, false);
        if (buff != null)
        {
            visual.ActivateInvisible();
            myTarget.IsInvisible = true;
            
            // Speed is multiplied here and divided by the same factor on end, so 2 becomes 6 and
            // returns to 2.
            buff.MyMovement.MoveSpeed *= speedFactor;
            buff.OnEnd += () =>
            {
                visual.CompleteInvisible();
                myTarget.IsInvisible = false;
                buff.MyMovement.MoveSpeed /= speedFactor;

            };
        }
    }

    /// <summary>
    /// True in the last 1.5 seconds of each 8.5 second cycle: at 8.0 the remainder 8.0 exceeds 7,
    /// at 9.0 it is 0.5.
    /// </summary>
    static bool InvisibleIsActiv => ( (Time.time % (timeRestor + timeActivate)) > timeRestor ) ;

    private void Awake()
    {
        myTarget.TakeDamageEvent += Esacpe;
    }

    void Esacpe(int arg1, DamageType arg2)
    {
        // Ignores damage while inactive, unable to attack, or already invisible, so effects do not
        // stack.
        if (!gameObject.activeInHierarchy || !myTarget.EnabledToAttack || myTarget.IsInvisible)
        {
            return;
        }

        var buff = Buff.AddBuff(myTarget, null, GetType(), InvisibleActivator.timeActivate, 0, BuffTag.Control, false, false);
        // A null buff means nothing was applied, so visuals and speed stay unchanged.
        if (buff != null)
        {
            visual.ActivateInvisible();
            myTarget.IsInvisible = true;

            buff.MyMovement.MoveSpeed *= speedFactor;
            buff.OnEnd += () =>
            {
                visual.CompleteInvisible();
                myTarget.IsInvisible = false;
                buff.MyMovement.MoveSpeed /= speedFactor;

                // Follow-up 7 second buff, added with the fifth flag set to true.
                Buff.AddBuff(myTarget, null, this.GetType(), 7, 0, BuffTag.Control, true, false);
            };

        }
    }

    private void OnEnable()
    {
    }


    private void OnDisable()
    {
    }
}
