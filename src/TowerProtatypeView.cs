/*
 * Shows one buildable prototype card. Init fills in the cost, or shows a lock for a closed
 * prototype. ColliderEnabled turns clicking on or off and grays the card's parts, and a click
 * passes the prototype id to the towerClick callback.
 */
using UnityEngine;
using System;

public class TowerProtatypeView : MonoBehaviour
{
	[SerializeField]
	private BoxCollider boxCollider;

	[SerializeField]
	private TextMesh costLabel;

	[SerializeField]
	private SpriteRenderer bg;
	[SerializeField]
	private SpriteRenderer elementBorder;
	[SerializeField]
	private SpriteRenderer elementIcon;
	[SerializeField]
	private SpriteRenderer separateLine;
	[SerializeField]
	private SpriteRenderer energyIcon;
	[SerializeField]
	private SpriteRenderer lockIcon;

	[SerializeField]
	private Color borderNormalColor;

	public int Cost { get; internal set; }
	private string protatypeId;
	public Action<string> towerClick;

	public void Init(Prototype prototype)
	{
		// For a closed prototype, protatypeId and Cost keep their earlier values and only the
		// label is emptied.
		if (!prototype.IsClosed)
		{
			protatypeId = prototype.PrototypeId;
			Cost = prototype.GetBaseCost();
			costLabel.text = Cost.ToString();
			
			lockIcon.gameObject.SetActive(false);
		} else
        {
			lockIcon.gameObject.SetActive(true);
			costLabel.text = string.Empty;
        }
	}

	public void ColliderEnabled(bool enabled)
	{
		// A locked card stays disabled even when enabled is true, because the lock icon's active
		// state is part of the test.
		bool isEnabled = !lockIcon.gameObject.activeSelf && enabled;

		boxCollider.enabled = isEnabled;
		
		costLabel.color = isEnabled ? Color.white : Color.gray;
		energyIcon.color = isEnabled ? Color.white : Color.gray;
		bg.color = isEnabled ? Color.white : Color.gray;
		elementBorder.color = isEnabled ? borderNormalColor : Color.gray;
		elementIcon.color = isEnabled ? Color.white : Color.gray;
		separateLine.color = isEnabled ? Color.white : Color.gray;
	}

	private void OnClick()
	{
		// Sends the id stored by the last Init of an open prototype.
		if (towerClick != null)
			towerClick(protatypeId);
	}
}
