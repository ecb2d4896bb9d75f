// Stand-in for NGUI's UISprite: a sprite widget naming its sprite in an atlas.
public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}
