/*
 * Represents one grid cell where a tower can be placed, with its row (Ypos), column (Xpos), a
 * placement bonus and three view states. The Availiable setter switches the view between VISIBLE
 * and UNAVALEBLE. SetVisibleState then shows or hides the bonus objects, tints the sprites, and
 * turns the collider and particle object on or off to match. SetObstacle marks the cell busy,
 * toggles NavMeshObstacle carving and announces the change. Clicks and drops are reported only
 * while the cell is available.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class DropArea : MonoBehaviour {
    public short id;
    public int Ypos;
    public int Xpos;
    public bool IsDefaultDropZone = false;

    public CurrentDropAreaBonus bonus = CurrentDropAreaBonus.None;
    protected bool _isBusy = false;
    private Collider mCol;

    [SerializeField]
    public PathPoint lockPathPoint;
    [SerializeField] public GameObject ps = null;
    [SerializeField] public GameObject damageBonus = null;
    [SerializeField] public GameObject rangeBonus = null;
    [SerializeField] public GameObject speedBonus = null;
    [SerializeField] public SpriteRenderer[] noneBonus = null;

    /// <summary>
    /// Search flag that CheckCalculetePath sets and resets during its path check; no visual depends
    /// on it.
    /// </summary>
    public bool IsVisited = false;
    private NavMeshObstacle obstacle;
    public DropAreaViewState myState;

    [SerializeField] public SpriteRenderer[] sprites = null;
    /// <summary>
    /// Without a lockPathPoint the cell always reports busy; otherwise it mirrors that point's
    /// flag. The setter updates the point, when present, and the local IsBusy flag.
    /// </summary>
    public bool Busy
    {
        get { 
                if (lockPathPoint == null)
                     return true; 
                else 
                     return lockPathPoint.IsBusy; 
            }
        set
        {
            if(lockPathPoint != null)
            {
                lockPathPoint.IsBusy = value;
            }

            IsBusy = value;
        }
    }

    protected bool _availiable = true;


    [ExposeProperty]
    public bool Availiable
    {
        get
        {
            return _availiable;
        }

        // Becoming available only lifts the UNAVALEBLE state to VISIBLE, so a SELECT state is
        // kept. Becoming unavailable always ends in UNAVALEBLE.
        set
        {
            _availiable = value;
            if(_availiable)
            {
                if(myState == DropAreaViewState.UNAVALEBLE)
                {
                    SetVisibleState(DropAreaViewState.VISIBLE);
                }
            }
            else
            {
                if (myState != DropAreaViewState.UNAVALEBLE)
                      SetVisibleState(DropAreaViewState.UNAVALEBLE);

            }
        }
    }

    /// <summary>
    /// Enables or disables the obstacle and sets Busy and IsBusy to the same value.
    /// </summary>
    public virtual void SetObstacle(bool enable, bool sendMessage = true)
    {
        // A cell without a NavMeshObstacle still gets its busy flags set.
        if (obstacle != null)
        {
            obstacle.enabled = enable;
            obstacle.carving = enable;
        }
        IsBusy = enable;
        Busy = enable;

        // Passing false skips the "build_tower_on_path" broadcast but still updates the flags and
        // the obstacle.
        if(sendMessage)
            Messenger.Broadcast("build_tower_on_path", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public bool IsBusy
    {
        get { return _isBusy; }
        set
        {
            _isBusy = value;
        }
    }

    /// <summary>
    /// Reports the obstacle's carving flag, which SetObstacle keeps equal to its enabled state.
    /// </summary>
    public bool IsObstacle
    {
        get { return obstacle.carving; }
    }

    void Start()
    {
        SetVisual();
    }

    /// <summary>
    /// Caches the collider and obstacle and starts with the obstacle off, so a new cell does not
    /// carve the navmesh until SetObstacle(true). A NavMeshObstacle is needed on the same object.
    /// </summary>
    public virtual void Awake()
    {
        mCol = GetComponent<Collider>();
        obstacle = GetComponent<NavMeshObstacle>();
        obstacle.enabled = false;
    }

    public event System.Action<Vector3> Clicked;

    /// <summary>
    /// Runs once at Start, and only for available cells. It hides every bonus object, then shows
    /// the one that matches bonus.
    /// </summary>
    void SetVisual()
    {
        if (!Availiable)
            return;
        if (damageBonus!= null)
        {
            damageBonus.gameObject.SetActive(false);
        }
        if (speedBonus != null)
        {
            speedBonus.gameObject.SetActive(false);
        }
        if (rangeBonus != null)
        {
            rangeBonus.gameObject.SetActive(false);
        }
        if (noneBonus != null)
        {
            foreach (var item in noneBonus)
            {
                item.gameObject.SetActive(false);
            }
        }
            switch (bonus)
            {
                case CurrentDropAreaBonus.Damage:

                    if (damageBonus != null)
                    {
                        damageBonus.gameObject.SetActive(true);
                    }
                    break;

                case CurrentDropAreaBonus.None:

                    // For no bonus, sprites is rebuilt from its first two entries plus the first
                    // two noneBonus renderers, so later view states recolor and hide them too.
                    // noneBonus is then cleared so this runs only once. Both arrays need at least
                    // two entries here.
                    if (noneBonus != null && noneBonus.Length > 0)
                        {
                            
                            sprites = new SpriteRenderer[] { sprites[0], sprites[1], noneBonus[0], noneBonus[1] };
                            noneBonus[0].gameObject.SetActive(true);
                            noneBonus[1].gameObject.SetActive(true);
                            noneBonus = null;
                        }

                        break;

                case CurrentDropAreaBonus.Range:

                    if (rangeBonus != null)
                    {
                        rangeBonus.gameObject.SetActive(true);
                    }
                    break;

                case CurrentDropAreaBonus.Speed:

                    if (speedBonus != null)
                    {
                        speedBonus.gameObject.SetActive(true);
                    }

                    break;
            }
        

    }

    /// <summary>
    /// Does nothing when the state is unchanged. VISIBLE shows the bonus object, sets the sprites
    /// to half-transparent white and turns the particle object off. SELECT sets the sprites to
    /// opaque green and turns particles on, and both states keep the collider on. UNAVALEBLE hides
    /// the bonus objects and sprites and disables the collider, so the cell cannot be clicked.
    /// </summary>
    public virtual void SetVisibleState(DropAreaViewState state)
    {
        if (state == myState)
            return;
        

        myState = state;
        switch (state)
        {
            case DropAreaViewState.VISIBLE:

                switch (bonus)
                {
                    case CurrentDropAreaBonus.Damage:

                        if (damageBonus != null)
                        {
                            damageBonus.gameObject.SetActive(true);
                        }
                        break;
                    case CurrentDropAreaBonus.Range:

                        if (rangeBonus != null)
                        {
                            rangeBonus.gameObject.SetActive(true);
                        }

                        break;

                    case CurrentDropAreaBonus.Speed:

                        if (speedBonus != null)
                        {
                            speedBonus.gameObject.SetActive(true);
                        }

                        break;
                }

                foreach (var item in sprites)
                {
                    item.gameObject.SetActive(true);
                    item.color = new Color(1, 1, 1, 0.5f);
                }
                mCol.enabled = true;

                ps.SetActive(false);
                break;
            case DropAreaViewState.SELECT:

                foreach (var item in sprites)
                {
                    item.gameObject.SetActive(true);
                    item.color = new Color(0.2f, 1f, 0.717f, 1);
                }

                ps.SetActive(true);

                mCol.enabled = true;
                break;

            case DropAreaViewState.UNAVALEBLE:
                if (damageBonus != null)
                {
                    damageBonus.gameObject.SetActive(false);
                }
                if (speedBonus != null)
                {
                    speedBonus.gameObject.SetActive(false);
                }
                if (rangeBonus != null)
                {
                    rangeBonus.gameObject.SetActive(false);
                }
                if (noneBonus != null && noneBonus != null)
                {
                    foreach (var item in noneBonus)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
                foreach (var item in sprites)
                {
                    item.gameObject.SetActive(false);

                }
                mCol.enabled = false;

                ps.SetActive(false);
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// Broadcasts "drop_area_click" with this cell, but only while the cell is available.
    /// </summary>
    protected virtual void OnClick()
    {
        if (Availiable)
        {
            Messenger<DropArea>.Broadcast("drop_area_click", this, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// A drop is handled the same way as a click.
    /// </summary>
    protected virtual void OnDrop()
    {
        OnClick();
    }

    /// <summary>
    /// Shows or hides the whole object; v defaults to showing.
    /// </summary>
    internal void TurnOn(bool v = true)
    {
        this.gameObject.SetActive(v);
    }
}
