/*
 * Pulses the alpha of each assigned sprite, NGUI sprite, panel or texture between minTransparency
 * and maxTransparency, read as percents. Every timePerTick seconds of real time, each assigned
 * target moves 0.01 in alpha. One shared direction flag flips when a checked target passes a
 * bound, so with several targets the last one checked decides the direction. Real time is used, so
 * the pulse keeps going when the time scale is zero.
 */
using UnityEngine;

public class TransparencyChange : MonoBehaviour
{
	[SerializeField]
	private int minTransparency;
	[SerializeField]
	private int maxTransparency;
	[SerializeField]
	private float loopTime;
	[SerializeField]
	private SpriteRenderer spriteToChange;
	[SerializeField]
	private UISprite nguiSpriteToChange;
	[SerializeField]
	private UIPanel nguiPanelToChange;
	[SerializeField]
	private UITexture nguiTextureToChange;

    float timePerTick;

    float timeFromLastUpdate;

    float timeNow;

    bool toLow = true;

	void Start()
    {
		// One step per percent of range; for example, 20 to 80 with loopTime 3 gives 0.05 s per
		// step and 3 s per sweep. Equal bounds give an infinite or NaN interval, so alpha never
		// changes.
		timePerTick = loopTime / (maxTransparency - minTransparency);
    }

	void Update()
	{
		timeNow = Time.realtimeSinceStartup;
		// timeFromLastUpdate starts at 0, so the first step comes once timePerTick seconds have
		// passed since startup.
		if (timeNow - timeFromLastUpdate > timePerTick)
		{
			if (spriteToChange != null) {
				spriteToChange.color = toLow ? new Color(spriteToChange.color.r, spriteToChange.color.g, spriteToChange.color.b, spriteToChange.color.a - 0.01f) : new Color(spriteToChange.color.r, spriteToChange.color.g, spriteToChange.color.b, spriteToChange.color.a + 0.01f);
				// Bounds sit one percent inside the range; with max 80, the direction turns down
				// once alpha exceeds 0.79.
				if (spriteToChange.color.a > (maxTransparency-1) / 100f)
				{
					toLow = true;
				}
				if (spriteToChange.color.a < (minTransparency+1) / 100f)
				{
					toLow = false;
				}
			}
			if (nguiSpriteToChange != null){
				nguiSpriteToChange.color = toLow ? new Color(nguiSpriteToChange.color.r, nguiSpriteToChange.color.g, nguiSpriteToChange.color.b, nguiSpriteToChange.color.a - 0.01f) : new Color(nguiSpriteToChange.color.r, nguiSpriteToChange.color.g, nguiSpriteToChange.color.b, nguiSpriteToChange.color.a + 0.01f);
				if (nguiSpriteToChange.color.a > (maxTransparency-1) / 100f)
				{
					toLow = true;
				}
				if (nguiSpriteToChange.color.a < (minTransparency+1) / 100f)
				{
					toLow = false;
				}
			}
			if (nguiPanelToChange != null){
				// Panel alpha is a single float, so it is stepped directly.
				nguiPanelToChange.alpha = toLow ? nguiPanelToChange.alpha - 0.01f : nguiPanelToChange.alpha + 0.01f;
				if (nguiPanelToChange.alpha > (maxTransparency-1) / 100f)
				{
					toLow = true;
				}
				if (nguiPanelToChange.alpha < (minTransparency+1) / 100f)
				{
					toLow = false;
				}
			}
			if (nguiTextureToChange != null) {
				nguiTextureToChange.color = toLow ? new Color(nguiTextureToChange.color.r, nguiTextureToChange.color.g, nguiTextureToChange.color.b, nguiTextureToChange.color.a - 0.01f) : new Color(nguiTextureToChange.color.r, nguiTextureToChange.color.g, nguiTextureToChange.color.b, nguiTextureToChange.color.a + 0.01f);
				if (nguiTextureToChange.color.a > (maxTransparency-1) / 100f)
				{
					toLow = true;
				}
				if (nguiTextureToChange.color.a < (minTransparency+1) / 100f)
				{
					toLow = false;
				}
			}

			// Stamped after stepping, so lost time is not caught up and at most one step runs per
			// frame.
			timeFromLastUpdate = Time.realtimeSinceStartup;
		}
	}
}
