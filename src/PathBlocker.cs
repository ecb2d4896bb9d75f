/*
 * Lets the player pay energy to close a door on a path for a limited time. OnButtonClick spends
 * the cost of the current closing and starts BlockCorotine. That coroutine marks the drop area's
 * path point busy, raises the door and counts the remaining seconds on a time bar, then lowers the
 * door and frees the point. The cost label turns red whenever energy_updated shows the next
 * closing is unaffordable. tweenComplite and upCorotine together block a second closing while one
 * is running.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PathBlocker : MonoBehaviour
{
	[SerializeField]
	public float timeToBlock;
	[SerializeField] private int[] costPerLift;
	[SerializeField] private GameObject door;
	[SerializeField] private GameObject obstacle;
	[SerializeField] private TextMesh text;
	[SerializeField] private SpriteRenderer energyIcon;
	[SerializeField] private GameObject sprites;
	[SerializeField] private PathBlockerDropArea dropArea;
	[SerializeField] private GameObject timeBar;
	[SerializeField] private TextMesh timeText;
	[SerializeField] private SpriteRenderer sprite;

	private float timeToAnimate = 0.5f;

	private bool tweenComplite = true;

	private Coroutine upCorotine = null;

	private int currentLift = 0;
	private bool showSprites = true;

	public float RemainingTime = 0;

	public void SetCost(int[] costs)
	{
		this.costPerLift = costs;
	}

	public void SetBlockTime(float time)
	{
		this.timeToBlock = time;
	}

	private void Start()
	{
		Messenger<float>.AddListener("energy_updated", OnEnergyUpdate);
		obstacle.SetActive(false);
		if (dropArea != null)
		{
			dropArea.BlockBlocker += OnBlockBlocker;
		}
		text.text = GetCost().ToString();
	}

	private void OnDestroy()
	{
		Messenger<float>.RemoveListener("energy_updated", OnEnergyUpdate);
		if (dropArea != null)
		{
			dropArea.BlockBlocker -= OnBlockBlocker;
		}
	}

	/// <summary>
	/// Sprites stay hidden during a closing even if the drop area unblocks; the completion handler
	/// then restores them from showSprites.
	/// </summary>
	private void OnBlockBlocker(bool block)
	{
		showSprites = !block;
		if (block)
		{
			sprites.SetActive(false);
		}
		if (!block && tweenComplite && this.upCorotine == null)
		{
			sprites.SetActive(true);
		}
	}

	private void OnEnergyUpdate(float value)
	{
		text.color = EnergyGenerator.Link.CanBuy(GetCost()) ? Color.white : Color.red;
		energyIcon.color = text.color;
	}

	public int GetCost()
	{
		// Costs beyond the array repeat the last entry. With costs 10, 20, 30 and currentLift 5,
		// the cost is 30.
		return  (currentLift < costPerLift.Length) ? costPerLift[currentLift]: costPerLift[costPerLift.Length-1];
	}


	public void OnButtonClick()
	{
		if (tweenComplite && this.upCorotine == null)
		{
			var ok = EnergyGenerator.Link.SpendEnergy(GetCost(), false);

			if (ok)
			{
				Close();
			}
		}
	}

	/// <summary>
	/// Starts a closing without charging energy.
	/// </summary>
	public void Close()
	{
		this.upCorotine = StartCoroutine(this.BlockCorotine());
	}

	/// <summary>
	/// Closes the door with no countdown and no reopening. tweenComplite stays false, so button
	/// clicks do nothing afterwards.
	/// </summary>
	public void ClosePermanently()
	{
		if (this.dropArea != null)
		{
			this.dropArea.lockPathPoint.IsBusy = true;
		}

		this.tweenComplite = false;
		sprites.SetActive(false);
		this.obstacle.SetActive(true);

		door.transform.DOLocalMoveY(-0.5f, timeToAnimate);
	}

	IEnumerator BlockCorotine()
	{
		if (this.dropArea != null)
		{
			this.dropArea.lockPathPoint.IsBusy = true;
		}

		this.tweenComplite = false;
		sprites.SetActive(false);
		this.obstacle.SetActive(true);

		// The broadcasts go out one frame after the obstacle is activated.
		yield return null;

		Messenger.Broadcast("door_opened", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("build_tower_on_path", MessengerMode.DONT_REQUIRE_LISTENER);

		door.transform.DOLocalMoveY(-0.5f, timeToAnimate);
		// Raising the counter here makes the next closing use the next entry in costPerLift.
		currentLift++;

		sprite.color = Color.white;
		this.timeBar.SetActive(true);

		// Counts down once per second. With timeToBlock 15 the label shows 15 down to 1 and turns
		// red from 10. A fractional 2.5 runs three steps, showing 2.5, 1.5 and 0.5.
		for (int i = 0; i < timeToBlock; i++)
		{
			this.RemainingTime = this.timeToBlock - i;
			if (this.timeToBlock - i <= 10)
			{
				this.sprite.color = Color.red;
			}

			this.timeText.text = (this.timeToBlock - i).ToString();
			yield return new WaitForSeconds(1);
		}

		this.timeBar.SetActive(false);

		// The path is freed and a new closing allowed only after the door finishes lowering.
		door.transform.DOLocalMoveY(-1f-2.25f, timeToAnimate).OnComplete(() =>
		{
			this.obstacle.SetActive(false);
			this.RemainingTime = 0;
			this.tweenComplite = true;
			this.upCorotine = null;
			sprites.SetActive(showSprites);
			text.text = GetCost().ToString();
			if (dropArea != null)
			{
				dropArea.lockPathPoint.IsBusy = false;
			}
			Messenger.Broadcast("build_tower_on_path", MessengerMode.DONT_REQUIRE_LISTENER);
		});
	}
}
