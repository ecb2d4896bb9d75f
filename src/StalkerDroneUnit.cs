using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Drone that roams around its tower, closes on or backs away from a target to Range, then circles
/// it and attacks until the target dies or the drone strays past BreakRange from its tower.
/// </summary>
public class StalkerDroneUnit : MonoBehaviour
{

    public GameObject DisableSprite;
    public TowerType EffectsType;
    float BreakRange;
    public Transform BarrelEndLeft;
    public Transform BarrelEndRight;
    public RelayAttacker MyAttacker;
    public DroneUnit.DroneUnitState State;
    public Animator Controller;
    /// <summary>
    /// Текущий агент юнита
    /// </summary>
    public NavMeshAgent agent;

    // Цель юнита
    protected ITarget target;

    //Вспомогательный вектор для промежуточных вычеслений
    private Vector3 temp;

    // Расстояния до которого юнит будет стремиться
    public float Range;
    // Радиус кружения вокруг цели, вычисляется при начале атаки
    private float CircleRange;
    // Скорость вращения вокруг цели - умножить на delta
    public float CirclingSpeed;

    /// <summary>
    /// Определяет ширину области возвращения юнита после стрельбы
    /// </summary>
    const float BREAK_RANGE_F = 1.5f;

    public event Action<StalkerDroneUnit> OnStalkingStop;

    private Coroutine circleCoroutine;
    private Tweener goUpTweener;
    private Tweener GoDownTweener;
    private Tweener faceEnemyTweener;

    private void Update()
    {
        // A partial path outside Searching means the target cannot be reached; the drone is warped
        // to a random point 2 units from its tower so it does not stay stuck.
        if (State != DroneUnit.DroneUnitState.Searching && agent.pathStatus == NavMeshPathStatus.PathPartial )
        {
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
            agent.Warp(MyAttacker.transform.position + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 2);
        }

        // The Move flag needs real speed, a remaining distance beyond the agent radius and a
        // running agent, so drifting or stopped agents show no walk animation.
        Controller.SetBool("Move", agent.velocity.magnitude > 0.5f && agent.remainingDistance > agent.radius && !agent.isStopped);

        // Обрабатываем текущее состояние
        switch (State)
        {
            case DroneUnit.DroneUnitState.Disabled:
                //ничего не делаем
                break;
            case DroneUnit.DroneUnitState.Searching:
                //Если закончили двигаться
                if (Stopped && !agent.pathPending)
                {
                    MoveToNext();
                }
                break;
            // Homing assumes target is set; Attack sets it before entering this state.
            case DroneUnit.DroneUnitState.Homing:
                // Если цель невидима или цель умерла
                if (target.IsInvisible || target.HP <= 0 || !target.EnabledToAttack)
                {
                    State = DroneUnit.DroneUnitState.Searching;
                    target.DieStartEvent -= OnTargetDie;
                    target = null;
                }
                else
                {
                    // Если конечная точка пути агента далека от
                    // цели больше, чем Range/2
                    temp = agent.pathEndPosition - target.GlobalPosition;
                    temp.y = 0;
                    // The path is rebuilt only when its end drifts more than Range/2 from the
                    // target, e.g. Range 4 rebuilds past 2 units, so the agent does not repath
                    // every frame.
                    if (temp.sqrMagnitude > Range * Range / 4)
                        // то переустанавливаем ее
                        agent.SetDestination(target.GlobalPosition);

                    temp = transform.position - target.GlobalPosition;
                    temp.y = 0;
                    // Если расстояние до цели меньше Range
                    if (temp.sqrMagnitude < Range * Range)
                    {
                        // то агент останавливается и 
                        agent.isStopped = true;
                        // ResetPath and zero velocity together stop the agent at once; otherwise
                        // it would coast on into the circling start.
                        agent.ResetPath();
                        //переходит в состояние Атаки.
                        State = DroneUnit.DroneUnitState.Attacking;
                        // Обнуляем скорость, что-бы объект при переходе в
                        // состояние атаки остановился
                        agent.velocity = Vector3.zero;
                    }

                }
                break;
            case DroneUnit.DroneUnitState.Fleeing:
                if (target.IsInvisible || target.HP <= 0 || !target.EnabledToAttack)
                {
                    State = DroneUnit.DroneUnitState.Searching;
                    target.DieStartEvent -= OnTargetDie;
                    target = null;
                }
                else
                {
                    // Если текущая цель движения слишком близка к
                    //   текущей позиции цели
                    if ((agent.pathEndPosition - target.GlobalPosition).sqrMagnitude < Range * Range * 1.1f)
                    {
                        // то переустанавливаем цель движения
                        temp = (transform.position - target.GlobalPosition).normalized * Range * BREAK_RANGE_F + target.GlobalPosition;
                        temp.y = 0;
						agent.SetDestination(temp);
                    }
                    // Определям расстояние до цели
                    temp = transform.position - target.GlobalPosition;
                    temp.y = 0;
                    // Если расстояние больше, чем Range
                    if (temp.sqrMagnitude > Range * Range)
                    {
                        // то агент останавливается и переходит в состояние Атаки.
                        agent.isStopped = true;
                        agent.ResetPath();
                        State = DroneUnit.DroneUnitState.Attacking;
                        // Обнуляем скорость, что-бы объект при переходе в
                        // состояние атаки остановился
                        agent.velocity = Vector3.zero;
                    }
                }
                break;
            case DroneUnit.DroneUnitState.Attacking:
                // Поворачиваемся в сторону цели и после этого начинаем атаку
                if (faceEnemyTweener == null && circleCoroutine == null)
                {
                    // BreakRange is the tower's MaxRange * 1.5, e.g. MaxRange 10 gives a 15-unit
                    // leash from the tower.
                    this.BreakRange = this.MyAttacker.MaxRange * BREAK_RANGE_F;
                    this.faceEnemyTweener = this.transform.DOLookAt(this.target.GlobalPosition, 480)
                                                .SetSpeedBased()
                                                .SetAutoKill(false)
                                                .OnComplete(this.StartAttack);

                }
                // Leaving the leash drops the target and returns the drone to Searching, and
                // OnStalkingStop lets listeners hand it a new target.
                if (UnityEngine.Vector3.SqrMagnitude(this.MyAttacker.transform.position - this.transform.position) > BreakRange * BreakRange)
                {
                    this.StopAttack();
                    this.State = DroneUnit.DroneUnitState.Searching;
                    this.Controller.SetBool("Move", true);
                    this.OnStalkingStop?.Invoke(this);
                }
                break;
        }
    }

    /// <summary>
    /// Заставить юнит перейти в состояние "выключен". Этот метод можно вызвать из других классов
    /// </summary>
    internal void Disable()
    {
        // Fixed rotation of the disabled icon, independent of how the drone is turned.
        DisableSprite.transform.rotation = Quaternion.Euler(-65, 90, 0);
        DisableSprite.SetActive(true);

        // ResetPath and isStopped are used only on an active agent; the drone may be mid-attack
        // with its agent disabled.
        if (agent.isActiveAndEnabled)
        {
            agent.isStopped = true;
            agent.ResetPath();
        }

		
        State = DroneUnit.DroneUnitState.Disabled;

        // Обнуляем скорость, что-бы объект при выключении остановился
        agent.velocity = Vector3.zero;
        // StopAttack re-enables the agent, which the circling coroutine had turned off.
        StopAttack();
        Controller.SetTrigger("Dock");
        Controller.SetBool("Move", false);
    }

    /// <summary>
    /// Запустить анимацию распаковки юнита и скрыть значок "выключен"
    /// </summary>
    internal void Enable()
    {
        Controller.SetTrigger("UnPack");
        DisableSprite.SetActive(false);
    }

    /// <summary>
    /// Включить агента и, если юнит был выключен, перевести его в состояние Searching.
    /// </summary>
    public void OnUnpack()
    {
        // Raised before the agent is enabled so listeners see the drone as free again after
        // unpacking.
        this.OnStalkingStop?.Invoke(this);
        agent.enabled = true;

        if (State == DroneUnit.DroneUnitState.Disabled)
        {
            State = DroneUnit.DroneUnitState.Searching;
            Controller.SetBool("Move", true);
        }
    }

    /// <summary>
    /// Прекратить атаку: остановить поворот и кружение, отписаться от цели.
    /// </summary>
    protected virtual void StopAttack()
    {
        // The agent is re-enabled first because StartAttack disabled it so that direct transform
        // moves while circling are not fought by the NavMeshAgent.
        agent.enabled = true;


        if (faceEnemyTweener != null)
        {
            this.faceEnemyTweener.Kill();
            this.faceEnemyTweener = null;
        }

        if (circleCoroutine != null)
        {
            StopCoroutine(circleCoroutine);
            circleCoroutine = null;
        }

        if (target != null)
        {
            target.DieStartEvent -= OnTargetDie;
            target = null;
        }

    }

    private void StartAttack()
    {
        // The agent is off while circling because the coroutine sets transform.position directly.
        agent.enabled = false;
        if (circleCoroutine != null)
        {
            StopCoroutine(circleCoroutine);
            circleCoroutine = null;
        }
        if (circleCoroutine == null)
            circleCoroutine = StartCoroutine(CircleCoroutine(target.AttackPoint));

    }

    // Кружение вокруг цели с периодической атакой
	    protected IEnumerator CircleCoroutine(Transform targetToWatch)
    {
		//create the pseudo-random direction of a circle
        int sign = UnityEngine.Random.Range(0, 2);
        // A sign of -1 or 1 picks clockwise or counter-clockwise circling at random.
        sign = sign == 0 ? -1 : 1;
        Vector3 positionToLookAt = transform.position - targetToWatch.position;
        positionToLookAt.y = 0;
        // The circle radius is the horizontal distance at the moment the attack starts, so the
        // drone keeps that distance from the target.
        CircleRange = positionToLookAt.magnitude;
        // The starting angle comes from the current offset, so the first circle position matches
        // where the drone already is and there is no jump.
        float angle = Vector3.SignedAngle(Vector3.right, positionToLookAt, Vector3.up);
        angle *= Mathf.Deg2Rad;
        float AttackTime = Time.time;
        while (true)
        {  
			// The z term is negated to match the sign convention of SignedAngle around the up
			// axis.
			Vector3 pos = targetToWatch.position + new Vector3(CircleRange * Mathf.Cos(angle), 0,
                          -CircleRange * Mathf.Sin(angle));
            pos.y = transform.position.y;
            transform.position = pos;
			//step to the new position on the next frame
            angle += CirclingSpeed * Time.deltaTime * sign;
            //calculate the new position orientation
            positionToLookAt = targetToWatch.position;
            positionToLookAt.y = transform.position.y;

            transform.LookAt(positionToLookAt, Vector3.up);
			// AttackTime starts at the current time, so the first hit lands on the first frame,
			// then once every AttackDelay seconds.
			if (Time.time >= AttackTime)
			{
				//create animation
				DoAnimation();
				//hit the unit
				DoAttack();
				
				AttackTime += MyAttacker.AttackDelay;
			}
			//synchronize with the main Update function
			yield return new WaitForEndOfFrame();
		}
	}
	
	protected virtual void DoAttack(){}
	
	protected virtual void DoAnimation(){}

    /// <summary>
    /// Есть ли достигнутый пункт назначения или нет
    /// </summary>
    private bool Stopped
    {
        get
        {
            // Counted as arrived when the agent cannot path (disabled or off the NavMesh), so
            // Searching then asks for a new point.
            return !agent.isActiveAndEnabled || !agent.isOnNavMesh || agent.remainingDistance == 0;
        }
    }

    public bool isFree
    {
        get { return State == DroneUnit.DroneUnitState.Searching; }
    }

    /// <summary>
    /// Сдвинуть юнит в следующую точку поиска цели
    /// </summary>
    private void MoveToNext()
    {
        // Находим место куда сдвинуться
        Vector3 point = PickPoint();
        
        agent.SetDestination(point);
        agent.isStopped = false;
    }

    /// <summary>
    /// Находим случайную точку через которую будет двигаться дрон во 
    /// время Searching.
    /// </summary>
    /// <returns>Случайная точка на окружности вокруг башни</returns>
    private Vector3 PickPoint()
    {
        var angle = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
        // Points lie on a circle of radius MaxRange - Range around the tower, e.g. 10 - 4 = 6,
        // keeping searches inside the tower's reach.
        return new Vector3(Mathf.Sin(angle) * (MyAttacker.MaxRange - Range), 0,
                Mathf.Cos(angle) * (MyAttacker.MaxRange - Range)) + MyAttacker.transform.position;
    }

    /// <summary>
    ///  Заставляем юнит начать движение в сторону цели
    /// </summary>
    /// <param name="target"></param>
    internal void Attack(ITarget target)
    {
        this.target = target;
        // The subscription is removed in StopAttack or when the target is dropped, so dying
        // targets do not keep calling this drone.
        target.DieStartEvent += OnTargetDie;
        temp = transform.position - target.GlobalPosition;
        temp.y = 0;
        // Closer than Range means back off first; farther means close in.
        if (temp.sqrMagnitude < Range * Range)
        {
            State = DroneUnit.DroneUnitState.Fleeing;
        }
        else
        {
            State = DroneUnit.DroneUnitState.Homing;
        }
        // A previous attack leaves the agent stopped; resume it so the drone can move to the new target.
        if (agent.isActiveAndEnabled)
            agent.isStopped = false;
    }

    public void OnTargetDie(ITarget t)
    {
        StopAttack();
        State = DroneUnit.DroneUnitState.Searching;
        this.OnStalkingStop?.Invoke(this);
    }

  

}
