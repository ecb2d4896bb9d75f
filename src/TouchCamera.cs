/*
 * Pans a camera with a single touch or the left mouse button, and zooms it by moving it along its
 * local Y axis, keeping its position inside a rectangle on the XZ plane. Init converts the
 * designer rectangle into camera-position limits so that the view's edges stay inside it, and
 * ConstrainCamera clamps every move to those limits. In orthographic mode, pixel movement is
 * scaled by pixelToWorld; in perspective mode, screen points are raycast onto layer 30 and the
 * camera moves by the difference between world points. lastPosition equal to zero means no drag is
 * in progress. Init must run before dragging and runs again after each zoom.
 */
using UnityEngine;
using DG.Tweening;

public class TouchCamera : MonoBehaviour
{
	public Animator animatorToDisable;
    /// <summary>
    /// Rectangle in world space: Left and Right bound X, while Top is the larger Z and Bot the
    /// smaller.
    /// </summary>
    public float LeftPoint;
	public float RightPoint;
	public float TopPoint;
	public float BotPoint;
    /// <summary>
    /// Limits for the camera position, derived by Init; they stay 0 until Init runs.
    /// </summary>
    float aLeftPoint;
    float aRightPoint;
    float aTopPoint;
    float aBotPoint;
	Vector2 oldTouchVector;
	float oldTouchDistance;
	public float minZoom = 20f;
	public float maxZoom = 42f;
	public Camera camera1;
    /// <summary>
    /// World units per screen pixel, set only in orthographic mode.
    /// </summary>
    float pixelToWorld;
    public Vector3 delta;
    Vector2?[] oldTouchPositions = { new Vector2?(), new Vector2?() };
	Ray ray;
	RaycastHit hit;
	/// <summary>
	/// Used as a layer index in 1 &lt;&lt; lm, so raycasts hit layer 30 only.
	/// </summary>
	LayerMask lm = 30;
	/// <summary>
	/// Vector3.zero marks that no drag is in progress, so a hit point exactly at the world origin
	/// also reads as no drag.
	/// </summary>
	Vector3 lastPosition = Vector3.zero;
	Vector3 deltaTmp;
	Vector3 origin;
	public const float TimeToZoomAnimate = 0.3f;
	/// <summary>
	/// When set, the next ConstrainCamera tweens instead of snapping and then clears the flag;
	/// isZooming blocks new zoom requests.
	/// </summary>
	bool isAnimate = false;
	bool isZooming = false;
    public GameObject hitIndicator;

	public void StartUp()
	{
		animatorToDisable.enabled = false;
	}

	void Start()
	{
		camera1.depthTextureMode = DepthTextureMode.DepthNormals;
	}

	public void Init()
	{
		if (camera1.orthographic)
		{
			Vector3 p1, p2;
			p1 = camera1.ScreenToWorldPoint(Vector3.zero);
			p2 = camera1.ScreenToWorldPoint(Vector3.right);
			// Distance between screen points one pixel apart gives world units per pixel.
			pixelToWorld = Vector3.Distance(p1, p2);
			
			// The limits shrink by half the view. pixelWidth / 2 uses integer division: 1001 px
			// gives 500. With 0.02 units per pixel and LeftPoint −50, aLeftPoint is −50 + 500 ×
			// 0.02 = −40.
			aLeftPoint = LeftPoint + (camera1.pixelWidth / 2 * pixelToWorld);
			aRightPoint = RightPoint - (camera1.pixelWidth / 2 * pixelToWorld);
			aTopPoint = TopPoint - (camera1.pixelHeight / 2 * pixelToWorld);
			aBotPoint = BotPoint + (camera1.pixelHeight / 2 * pixelToWorld);
		}
		else
		{
            Vector3 v1, v2, v3, v4;
            v1 = GetHitPoint(new Vector3(0, 0));
            v2 = GetHitPoint(new Vector3(camera1.pixelWidth, 0));
            v3 = GetHitPoint(new Vector3(0, camera1.pixelHeight));
            v4 = GetHitPoint(new Vector3(camera1.pixelWidth, camera1.pixelHeight));
            // A corner ray that misses returns zero, which would distort the limits below.
            if(v1 == Vector3.zero || v2 == Vector3.zero || v3 == Vector3.zero || v4 == Vector3.zero)
            {
                Debug.LogError("Камера не настроена");
            }
            float minX = Mathf.Min(new float[] { v1.x, v2.x, v3.x, v4.x });
			float maxX = Mathf.Max(new float[] { v1.x, v2.x, v3.x, v4.x });
			float minZ = Mathf.Min(new float[] { v1.z, v2.z, v3.z, v4.z });
			float maxZ = Mathf.Max(new float[] { v1.z, v2.z, v3.z, v4.z });

			aTopPoint = TopPoint + camera1.transform.position.z - maxZ;
			aBotPoint = BotPoint + camera1.transform.position.z - minZ;
			// Subtracting the corner offset means that when the camera sits at aLeftPoint, the
			// view's leftmost hit lands on LeftPoint. For example, camera x 0, minX −15 and
			// LeftPoint −50 give −35. The offsets depend on camera height, which is why Zoom calls
			// Init again.
			aLeftPoint = LeftPoint + camera1.transform.position.x - minX;
			aRightPoint = RightPoint + camera1.transform.position.x - maxX;
		}
	}

	void Awake()
	{
		Messenger<bool>.AddListener("ChangeZoom", Zoom);
	}

	void OnDestroy()
	{
		// Removes the listener added in Awake, so a destroyed camera no longer receives zoom
		// events.
		Messenger<bool>.RemoveListener("ChangeZoom", Zoom);
	}

	void OnDragStart()
	{
        if (camera1.orthographic)
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    lastPosition = Input.GetTouch(0).position;
                }
            }
            // The mouse is checked after touch, so it overrides a touch start recorded in the same
            // frame.
            if (Input.GetMouseButton(0))
            {
                lastPosition = Input.mousePosition;
            }
        }
        else
        {
			if (Input.touchCount == 1)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					lastPosition = GetHitPoint(Input.GetTouch(0).position);
				}
			}
			if (Input.GetMouseButton(0))
			{
				lastPosition = GetHitPoint(Input.mousePosition);
			}
        }
	}

    public void Update()
    {
		// A frame that begins a drag only records the start point and does not move the camera.
		if (lastPosition == Vector3.zero)
		{
			OnDragStart();
			return;
		}
		deltaTmp = Vector3.zero;
		if (Input.GetMouseButton(0))
		{
			deltaTmp = GetHitPoint(Input.mousePosition);
		}
		// The touch check runs second, so touch wins over the mouse. A zero result means nothing
		// is pressed or the ray missed, and either ends the drag.
		if (Input.touches.Length > 0)
		{
			deltaTmp = GetHitPoint(Input.GetTouch(0).position);
		}
		if (deltaTmp == Vector3.zero && lastPosition != Vector3.zero)
		{
			OnDragEnd();
		}
		else
		{
			// OnDrag ignores this argument and reads the input again itself.
			OnDrag(new Vector3(deltaTmp.x, deltaTmp.y));
		}
    }

	void OnDrag(Vector2 unusedParameter)
	{		
        if (camera1.orthographic)
        {
            switch (Input.touchCount)
            {
                case 1:
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        lastPosition = Input.GetTouch(0).position;
                    }
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // The camera moves opposite to the finger, so the content follows it, and
                        // screen Y maps to world Z. For example, 50 px to the right at 0.02 moves
                        // the camera −1 on X.
                        delta = (Vector3)Input.GetTouch(0).position - lastPosition;
                        lastPosition = Input.GetTouch(0).position;
                        ConstrainCamera(camera1.transform.position - new Vector3(delta.x * pixelToWorld, 0, delta.y * pixelToWorld));
                    }
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
						lastPosition = Vector3.zero;
                    }
                    break;
                case 2:
					//KILL ONE FINGER DRAG
					lastPosition = Vector3.zero;
                    break;
            }

            if (Input.GetMouseButton(0))
            {
                if (lastPosition == Vector3.zero)
                {
                    lastPosition = Input.mousePosition;
                }
                else
                {
                    delta = (Vector3)Input.mousePosition - lastPosition;
                    lastPosition = Input.mousePosition;
                    ConstrainCamera(camera1.transform.position - new Vector3(delta.x * pixelToWorld, 0, delta.y * pixelToWorld));
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                lastPosition = Vector3.zero;
            }
        }
        else
        {
			switch (Input.touchCount)
            {
                case 1:
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
						lastPosition = GetHitPoint(Input.GetTouch(0).position);
                    }
					if (Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						delta = GetHitPoint(Input.GetTouch(0).position) - lastPosition;
						// Moves the camera opposite to the ground delta, then samples the hit
						// point again, because it has shifted with the camera; measuring the next
						// delta from the old point would double-count the move.
						ConstrainCamera(camera1.transform.position - new Vector3(delta.x, 0, delta.z));
						lastPosition = GetHitPoint(Input.GetTouch(0).position);
					}
					if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        lastPosition = Vector3.zero;
                    }
                    break;
                case 2:
                    break;
            }

			//mouse
            if (Input.GetMouseButtonDown(0))
            {
				lastPosition = GetHitPoint(Input.mousePosition);
            }
			if (Input.GetMouseButton(0))
			{
				delta = GetHitPoint(Input.mousePosition) - lastPosition;
				ConstrainCamera(camera1.transform.position - new Vector3(delta.x, 0, delta.z));
				lastPosition = GetHitPoint(Input.mousePosition);
			}
            if (Input.GetMouseButtonUp(0))
            {
                lastPosition = Vector3.zero;
            }
        }
	}

    void OnDragEnd()
    {
        lastPosition = Vector3.zero;
    }



    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(new Vector3((RightPoint + LeftPoint) / 2, 0, (TopPoint + BotPoint) / 2),
			new Vector3(RightPoint - LeftPoint, 1, (TopPoint - BotPoint)));
    }

	/// <summary>
	/// Each clamp is applied in order, so if aLeftPoint exceeds aRightPoint (area narrower than the
	/// view), X ends at aRightPoint; the same holds for Z with aBotPoint.
	/// </summary>
	public void ConstrainCamera(Vector3 v3)
	{
		if (v3.x < aLeftPoint)
		{
			v3.x = aLeftPoint;
		}
		if (v3.x > aRightPoint)
		{
			v3.x = aRightPoint;
		}
		if (v3.z > aTopPoint)
		{
			v3.z = aTopPoint;
		}
		if (v3.z < aBotPoint)
		{
			v3.z = aBotPoint;
		}
        if (isAnimate)
        {
            // Tweens over 0.15 s only once, for the constrain that follows a zoom.
            camera1.transform.DOMove(v3, 0.15f);
            isAnimate = false;
        }
        else
        {
            camera1.transform.position = v3;
        }        
	}

	public void ZoomUp()
	{
		Zoom(false);
	}
	public void ZoomDown()
	{
		Zoom(true);
	}

	/// <summary>
	/// up = true raises the camera by 10 and false lowers it by 10; ZoomUp passes false.
	/// </summary>
	void Zoom(bool up)
	{
		if (isAnimate || isZooming)
		{
			return;
		}
		if (up && ZoomIsMax)
		{
			return;
		}
		if (!up && ZoomIsMin)
		{
			return;
		}

		// Blocks further zoom requests until the tween finishes.
		isZooming = true;
		camera1.transform.DOLocalMoveY(camera1.transform.localPosition.y + (up ? 10 : -10), TimeToZoomAnimate).OnComplete(
			delegate
			{
				// After the height tween, the limits are recomputed for the new view and the
				// position is clamped with a tween before zoom is unblocked.
				Init();
				isAnimate = true;
				ConstrainCamera(camera1.transform.localPosition);
				isZooming = false;
			}
		);
	}
    public bool ZoomIsMax
    {
        get
        {
            // The height is truncated before comparing: at y = 41.9 the value is 41, below 42, so
            // one more step up to 51.9 is allowed.
            return (int)camera1.transform.localPosition.y >= maxZoom;
        }
    }
    public bool ZoomIsMin
    {
        get
        {
            return (int)camera1.transform.localPosition.y <= minZoom;
        }
    }
	/// <summary>
	/// x holds the minimum zoom height and y the maximum.
	/// </summary>
	public Vector2 CameraRange
	{
		get { return new Vector2(minZoom, maxZoom); }
		set
		{
			minZoom = value.x;
			maxZoom = value.y;
		}
	}
    Vector3 GetHitPoint(Vector3 v3)
    {
		ray = camera1.ScreenPointToRay(v3);
		Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << lm);
		// On a miss, the raycast sets hit to its default, so the result is Vector3.zero, which
		// callers treat as no hit.
		return hit.point;
    }
}
