using UnityEngine;
using Vellatix;

/// <summary>
/// How an asset is shown: its prefab, graphics, icon, sprite, title and description, each kept
/// under a fixed key of the asset's resources.
/// </summary>
public static class AssetUtils
{
	public static Texture LoadTexIconOrDefault(Asset asset)
	{
		Texture icon = LoadTexIcon(asset);
		return icon != null ? icon : LoadTexIcon(Assets.GetSingleton<DefaultAssets>());
	}

	public static Texture LoadTexIcon(this Asset asset)
	{
		return asset.Load<Texture>("icon");
	}

	public static GameObject LoadGraphics(Asset asset)
	{
		return asset.Load<GameObject>("graphics");
	}

	public static GameObject LoadPrefab(this Asset asset)
	{
		return asset.Load<GameObject>("prefab");
	}

	/// <summary>
	/// The asset's "atlas" resource with its "sprite" name, or the default assets' when it has none.
	/// </summary>
	public static AtlasSpriteInfo LoadSpriteOrDefault(Asset asset)
	{
		UIAtlas atlas = asset != null ? asset.Load<UIAtlas>("atlas") : null;
		if (atlas == null)
		{
			asset = Assets.GetSingleton<DefaultAssets>();
			atlas = asset.Load<UIAtlas>("atlas");
		}
		var sprite = new AtlasSpriteInfo();
		sprite.atlas = atlas;
		sprite.spriteName = asset.GetString("sprite");
		return sprite;
	}

	public static string GetTitle(this Asset asset)
	{
		return asset.caption;
	}

	public static string GetDescription(this Asset asset)
	{
		return asset.GetString("description").Localize();
	}
}
