// Stand-in for NGUI's UITexture: a sprite widget showing a whole texture.
public class UITexture : UIBasicSprite
{
	public UnityEngine.Texture mainTexture;
}
