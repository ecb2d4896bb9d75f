/*
 * Fills an encyclopedia page from a localisation key: the title and description come from the key
 * and key + "_desc", and the sprite name is the key with its prefix removed.
 */
using I2.Loc;
using System.Linq;
using UnityEngine;

public class EncyclopediaEnemiesDesc : MonoBehaviour
{
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel enemyDesc;

	[SerializeField]
	private UISprite enemyImage;

	[SerializeField]
	private UIAtlas atlas1;

	[SerializeField]
	private UIAtlas atlas2;

	public void Init(string key)
	{
		// Unit entries get a 780 by 248 image and map objects 484 by 248; other keys keep the
		// current size unless the sprite is enemies_rank.
		if (key.Contains("Encyclopedia/Unitname_"))
		{
			enemyImage.width = 780;
			enemyImage.height = 248;
			SetImage(key.Replace("Encyclopedia/Unitname_", string.Empty));
		}
		else if (key.Contains("Encyclopedia/Mapobject_"))
		{
			enemyImage.width = 484;
			enemyImage.height = 248;
			SetImage(key.Replace("Encyclopedia/Mapobject_", string.Empty));
		}
		else
		{
			SetImage(key.Replace("Encyclopedia/About_", string.Empty));
			switch (enemyImage.spriteName)
			{
				case "enemies_rank":
					enemyImage.width = 780;
					enemyImage.height = 248;
					break;
			}
		}

		title.text = ScriptLocalization.Get(key);
		// Escaped \n sequences in the text become real line breaks followed by indentation.
		enemyDesc.text = ScriptLocalization.Get(key + "_desc").Replace("\\n", "\n   ");

	}

	void SetImage(string spriteName)
	{
		// Sprites not found in atlas1 are taken from atlas2.
		enemyImage.atlas = atlas1.GetListOfSprites().Contains(spriteName) ? atlas1 : atlas2;
		enemyImage.spriteName = spriteName;
	}
}
