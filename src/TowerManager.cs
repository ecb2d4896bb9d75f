/*
 * Drives the tower selection panel. It listens through Messenger for tower clicks, drop-area
 * clicks and energy updates, keeps the selected tower in saveTower, and hands all display work to
 * TowerManagerView. Upgrade requests come back from the view's TowerUpgradeClick event into
 * LevelUpClick, which spends energy, levels the tower and reselects the tower that LevelUp
 * returns. Show fades the widget alpha from 0 to 1, and Hide fades it back to 0, clearing
 * saveTower only when that fade completes. The consumable buff adds half of each attacker's base
 * damage and base attack speed, and adds it again on every level-up until the buff ends.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TowerManager : MonoBehaviour
{
	[SerializeField]
	private TowerManagerView view;

	/// <summary>
	/// These are the fractions of base damage and base attack speed that the consumable buff adds;
	/// with 0.5, an attacker with base damage 10 gains 5 per application.
	/// </summary>
	public const float DamageFactor = 0.5f;
	public const float SpeedFactor = 0.5f;

	/// <summary>
	/// Tower the panel shows. TowerClick sets it, and it is cleared only when the hide fade
	/// finishes.
	/// </summary>
	private TowerBase saveTower;
	private UIWidget myWidget;
	/// <summary>
	/// Seconds for the alpha fade in both Show and Hide.
	/// </summary>
	private float timeToAnimate = 0.3f;
	private float sellTime = 4;

	public void UseConsumableBuff()
	{
		// With items left, the buff is applied and TowerClick runs on the same tower, which takes
		// its already-selected branch: it re-inits the view and selects the tower. With no items
		// left, the purchase flow starts instead.
		if (DataHolder.Link.CountConsumableItems > 0)
		{
			view.UseConsumablePlatform();
			TowerClick(saveTower);
		}
		else
		{
			GoToMarket();
		}
	}

	private void GoToMarket()
	{
		Debug.LogError("Идем в магазин");
		// Requests a purchase of the first entry in IAP.ModuleTd2Products, and needs no listener
		// to be registered.
		Messenger<string>.Broadcast("click_buy_product", IAP.ModuleTd2Products[0].Key, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public static void AddConsumableBuff(TowerBase towerBase)
	{
		// The buff has an infinite duration and the Consumable tag that HasConsumableBuff looks
		// for. Stats change only when AddBuff returns a buff and the tower is not an aura.
		Buff b = Buff.AddBuff(towerBase, towerBase, typeof(ConsumableBuffButton), float.PositiveInfinity, 0, BuffTag.Consumable);
		if (b != null && !towerBase.IsAura)
		{
			for (int i = 0; i < towerBase.MyAttackers.Length; i++)
			{
				towerBase.MyAttackers[i].Damage += towerBase.MyAttackers[i].BaseDamage * DamageFactor;
				towerBase.MyAttackers[i].AttackSpeed += towerBase.MyAttackers[i].BaseAttackSpeed * SpeedFactor;
			}
			if (!towerBase.MyAI.Enabled)
			{
				towerBase.MyAI.SetTurnedOn(true);
			}
			// Adds the same bonus again to the leveled tower's attackers on each level-up. The
			// handler is detached when the buff ends, so later level-ups no longer add it.
			Action<TowerBase> lvUp = delegate(TowerBase x) {
				if (x.IsAura) return;
				for (int i = 0; i < towerBase.MyAttackers.Length; i++)
				{
					x.MyAttackers[i].Damage += x.MyAttackers[i].BaseDamage * DamageFactor;
					x.MyAttackers[i].AttackSpeed += x.MyAttackers[i].BaseAttackSpeed * SpeedFactor;
				}
			};
			towerBase.OnLevelUpEvent += lvUp;
			b.OnEnd += delegate {
				towerBase.OnLevelUpEvent -= lvUp;
			};
		}
	}

	public static bool HasConsumableBuff(TowerBase bas)
	{
		if (bas == null)
		{
			return false;
		}

		// Searches the buffs on the tower and its children; a single buff tagged Consumable is
		// enough to return true.
		foreach (Buff buff in bas.GetComponentsInChildren<Buff>())
		{
			if (buff.MyTag == BuffTag.Consumable)
            {
				return true;
            }
        }

		return false;
	}

	private void Awake()
	{
		// Each subscription here is removed with the same handler in OnDestroy, so the messenger
		// holds no handler of a destroyed manager.
		Messenger<TowerBase>.AddListener("tower_click", TowerClick);
		Messenger<DropArea>.AddListener("drop_area_click", DropAreaClick);
		Messenger<float>.AddListener("energy_updated", EnergyUpdated);

		view.TowerUpgradeClick += LevelUpClick;
	}

	private void OnDestroy()
	{
		Messenger<TowerBase>.RemoveListener("tower_click", TowerClick);
		Messenger<DropArea>.RemoveListener("drop_area_click", DropAreaClick);
		Messenger<float>.RemoveListener("energy_updated", EnergyUpdated);

		view.TowerUpgradeClick -= LevelUpClick;
	}

	private void Start()
	{
		myWidget = GetComponent<UIWidget>();
		// The panel starts hidden. myWidget must be assigned first, because Hide's tween reads and
		// writes its alpha.
		Hide();
	}

	private void EnergyUpdated(float energy)
	{
		// Upgrade buttons are rechecked for affordability only while a tower is selected.
		if (saveTower != null)
		{
			view.UpdateView();
		}
	}

	private void TowerClick(TowerBase towerBase)
	{
		if (towerBase != null)
		{
			// Clicking the tower that is already selected re-inits the view and selects it at
			// once. A different tower deselects the old one, becomes saveTower, fades the panel
			// in, and is selected at end of frame through the coroutine.
			if (saveTower == towerBase)
			{
				view.Init(towerBase);
				if (saveTower != null)
				{
					saveTower.SelectTower(true);

				}
			}
			else
			{
				if (saveTower != null)
				{
					saveTower.SelectTower(false);
				}
				saveTower = towerBase;
				Show();
				if (saveTower != null)
				{
					StartCoroutine(SelectTowerCoroutinue(saveTower, true));
				}
			}
		}
	}

	private IEnumerator SelectTowerCoroutinue(TowerBase towerBase, bool activate)
	{
		// Selection waits for the end of the frame, so the tower is checked again in case it was
		// destroyed in the meantime.
		yield return new WaitForEndOfFrame();
		if (towerBase != null)
		{
			towerBase.SelectTower(activate);
		}
	}

	private void DropAreaClick(DropArea drop)
	{
		if (drop != null)
		{
			Hide();
		}
	}

	public void LevelUpClick(int choosenMod, int cost)
	{
		if (saveTower != null)
		{
			// Both checks must pass: CanBuy first, then a successful SpendEnergy. Otherwise a
			// toast reports that there is not enough energy.
			if (EnergyGenerator.Link.CanBuy(cost) && EnergyGenerator.Link.SpendEnergy(cost))
			{
				saveTower.SelectTower(false);
				view.ShowLevelUpEffect(saveTower.Position);
				// The tower returned by LevelUp goes through TowerClick, so if it is a different
				// object it replaces saveTower and is selected at end of frame.
				TowerClick(saveTower.LevelUp(choosenMod, cost));
				Show();
			}
			else
			{
				view.ShowToast(I2.Loc.ScriptLocalization.Get("Panels/Not_enough_energy"));
			}
		}
	}

	private void Show()
	{
		if (saveTower != null)
		{
			// Alpha is reset to 0 before activation so the fade always starts from invisible.
			// SetUpdate(true) runs the tween on unscaled time, so it still plays while
			// Time.timeScale is 0.
			myWidget.alpha = 0;
			view.Init(saveTower);
			gameObject.SetActive(true);
			DOTween.To(() => myWidget.alpha, x => myWidget.alpha = x, 1, timeToAnimate).SetUpdate(true);
		}
		else
		{
			Hide();
		}
	}

	public void SellClick()
	{
		if (saveTower != null)
		{
			saveTower.SelectTower(false);
			saveTower.SellTower(sellTime);
			// The sale is broadcast with the tower before Hide clears saveTower.
			Messenger<TowerBase>.Broadcast("tower_sale", saveTower, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		Hide();
	}

	private void Hide()
	{
		if (saveTower)
		{
			saveTower.SelectTower(false);
		}
		view.HideStability();
		// The reset waits for the fade to complete; until OnComplete runs, saveTower still holds
		// the tower and the object stays active.
		DOTween.To(() => myWidget.alpha, x => myWidget.alpha = x, 0, timeToAnimate).SetUpdate(true).OnComplete(() =>
		{
			view.Hide();
			saveTower = null;
			gameObject.SetActive(false);
		});
	}
}
