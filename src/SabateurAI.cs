/*
 * Mine-laying AI for a saboteur tower. While turned on, Update calls SpawnMines once per attacker
 * AttackDelay. It places up to three pooled mines at random ground points within MaxRange, keeping
 * MinesInUse below MaxActiveMines. MineSpawnEvent reports the positions and mines, and each mine's
 * explosion decreases MinesInUse again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SabateurAI : MonoBehaviour, IUnitAI
{

    public int Side { get; private set; }


    public bool Enabled { get { return this.enabled; } }

    public event Action<List<Vector3>, List<SimpleMine>> MineSpawnEvent;
    public event Action<AIStatesEnum, AIStatesEnum> StateChangedEvent;

    [SerializeField]
    protected ViewRelay myViewRelay;

    private bool isDie;

    public bool IsWaitingForAnimationEnd { get; set; }

    public Action DieStart;

    public void Die_Uninit()
    {
        if (DieStart != null)
            DieStart();
        isDie = true;
        SetTurnedOn(false);


    }

    public void OnSpawnEnd()
    {
        if (myViewRelay != null)
            myViewRelay.gameObject.SetActive(true);
    }


    public float RangeOfView
    {
        get
        {
            if (myViewRelay != null)
                return myViewRelay.Range;

            return 0.0f;
        }

        set
        {
            if (myViewRelay == null && value > 0.0f)
            {
                GameObject g = new GameObject("ViewRelay");
                g.layer = 2;
                g.transform.parent = transform;
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                g.transform.localRotation = Quaternion.Euler(Vector3.zero);
                g.SetActive(false);
                myViewRelay = g.AddComponent<ViewRelay>();
            }

            if (myViewRelay != null)
                myViewRelay.Range = value;
        }
    }

    private ModuleAttacker MyAttacker;
    private bool IsTurnedOn;

    public void SetComponent(ITarget myTarget, IMovement myMovement, IAttacker[] myAttackers, ISpawner mySpawner, float rangeOfView)
    {
        RangeOfView = rangeOfView;
        MyAttacker = myAttackers[0] as ModuleAttacker;
        IsTurnedOn = false;
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    public void SetTurnedOn(bool turned)
    {
        // Turning off also disables the component, so Update stops. StateChangedEvent fires on
        // every call, even when the state has not changed.
        base.enabled = turned;
        if (base.enabled)
        {
            if (StateChangedEvent != null)
                StateChangedEvent(AIStatesEnum.TurnedOffState, AIStatesEnum.AttackState);
        }
        else
        {
            if (StateChangedEvent != null)
                StateChangedEvent(AIStatesEnum.AttackState, AIStatesEnum.TurnedOffState);
        }
        IsTurnedOn = turned;
    }

    private float nextSpawnTime;
    public int MaxActiveMines;
    public int MinesInUse;
    private List<Vector3> positions = new List<Vector3>();
    private List<SimpleMine> mines = new List<SimpleMine>();
    private void Update()
    {
        if (Time.time > nextSpawnTime && IsTurnedOn)
        {
            SpawnMines();
            nextSpawnTime = Time.time + MyAttacker.AttackDelay;
        }
    }


    private void SpawnMines()
    {
        positions.Clear();
        mines.Clear();
        Vector2 tmp;
        SimpleMine tmpM;
        Vector3 tmpPosition;
        RaycastHit ray;
        // Stops after three mines, after thirty tries, or when the cap is reached. For example,
        // with MaxActiveMines 4 and three in use, one mine is placed.
        for (int i = 0, j = 0; i < 3 && MinesInUse < MaxActiveMines && j < 30; j++)
        {
            tmp = UnityEngine.Random.insideUnitCircle * MyAttacker.MaxRange;
            tmpPosition = new Vector3(tmp.x, 0, tmp.y) + transform.position;
            // Casts down from 10 above a random point over 20 units, hitting only physics layer
            // 12.
            if (Physics.Raycast(tmpPosition + Vector3.up * 10, Vector3.down, out ray, 20, 1 << 12))
            {
                positions.Add(ray.point);
                tmpM = EffectsVisualManager.Link.GetSimpleMineFromPool(MyAttacker.MyElementType);
                // The as cast leaves attacker null unless the first attacker is a RelayAttacker.
                tmpM.attacker = MyAttacker as RelayAttacker;
                tmpM.SetAi(this);
                MinesInUse++;
                tmpM.OnExplode += OnExplode;
                mines.Add(tmpM);

                i++;
            }
        }
        if (MineSpawnEvent == null)
            return;
        // The same two lists are cleared and reused on the next spawn, so listeners must copy them
        // to keep their contents.
        MineSpawnEvent(positions, mines);
    }

    void OnExplode()
    {
        MinesInUse--;
    }
}
