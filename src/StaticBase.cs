/*
 * Sets up a base that stays where it is placed: Awake caches its own components and hands them to
 * its AI, Start spawns it at its current position, and SpawnEnd switches on the AI, target and
 * attackers once spawning finishes.
 */
using UnityEngine;

public class StaticBase : Base {
    public override void Start()
    {
        base.Start();
        SpawnItselfStart(Side, transform.position, null);
    }

    public override void Awake()
    {
        // Awake does not call base.Awake, so these cached references, including attackers gathered
        // from all children, are the ones the AI receives.
        myTarget = GetComponent<ITarget>();
        myMovement = GetComponent<IMovement>();
        myAttackers = GetComponentsInChildren<IAttacker>();
        mySpawner = GetComponent<ISpawner>();
        myAI = GetComponent<IUnitAI>();
        if (myAI != null)
        {
            myAI.SetComponent(myTarget, myMovement, myAttackers, mySpawner, rangeOfView);
        }
    }

    /// <summary>
    /// Left empty so the spawn position is not adjusted to navmesh height.
    /// </summary>
    protected override void MoveToNavmeshHeight(Vector3 v3)
    {
        
    }

    public override void SpawnEnd()
    {
        //счетчик начала жизни
        startTime = Time.time;

        if (myAI != null)
        {
            myAI.OnSpawnEnd();
            myAI.SetTurnedOn(true);
        }
        if (myTarget != null)
        {
            myTarget.OnSpawnEnd(false);
        }

        if (TimeMax > 0)
        {
            StartCoroutine(DieAfterTimeToLifeLeft(TimeMax));
        }
        foreach (IAttacker attacker in myAttackers)
        {
            attacker.OnSpawnEnd();
        }


        OnSpawnEnd();

        if (myMovement == null)
        {
            //если стрелочная с установленными оружием
            StartCoroutine(TurnIntoStone());
        }
    }
    protected override void OnAttackStartEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        base.OnAttackStartEvent(attacker, point, target, OnAttackConnected);
    }
}
