/*
 * An atlas and the name of one of its sprites (AssetUtils.LoadSpriteOrDefault).
 */

public class AtlasSpriteInfo
{
	public UIAtlas atlas;
	public string spriteName;

	public UIAtlas.Sprite GetAtlasSprite()
	{
		return atlas != null ? atlas.GetSprite(spriteName) : null;
	}
}
