/*
 * Shows one blueprint combo as a tower sprite plus module sprites, and an insert button whose
 * state, set from available, is read back through CanInsert.
 */
using UnityEngine;

public class ComboSelectorView : MonoBehaviour
{
	[SerializeField] private UISprite towerSprite;
	[SerializeField] private UISprite[] modSprites;

	[SerializeField] private LongButton insertButton;

	public BlueprintCombo MyCombo;

	public bool CanInsert
	{
		get { return insertButton.IsActiv; }
	}

	public void Init(BlueprintCombo combo, bool available)
	{
		MyCombo = combo;
		towerSprite.spriteName = combo.MyTowerType.ToString();

		// Module sprites past the combo's module count are hidden; modules past the sprite count
		// are not shown.
		for (int i = 0; i < modSprites.Length; i++)
		{
			if(i < combo.Modules.Count)
			{
				modSprites[i].gameObject.SetActive(true);
				modSprites[i].spriteName = combo.Modules[i];
			}
			else
			{
				modSprites[i].gameObject.SetActive(false);
			}
		}

		insertButton.Init(available);
		gameObject.SetActive(true);
	}
}
