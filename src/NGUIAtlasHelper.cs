using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Replaces an atlas's content at run time: its texture, and its sprites from the sprite data
/// (TexturePacker's JSON hash: "frames" keyed by file name, each with "frame", "trimmed",
/// "spriteSourceSize" and "sourceSize").
/// </summary>
public static class NGUIAtlasHelper
{
	/// <summary>
	/// The first texture becomes the atlas material's main texture.
	/// </summary>
	public static void LoadAtlasTextures(UIAtlas atlas, Texture2D[] textures)
	{
		if (atlas == null || textures == null || textures.Length == 0 || atlas.spriteMaterial == null)
			return;
		atlas.spriteMaterial.mainTexture = textures[0];
		atlas.MarkAsChanged();
	}

	/// <summary>
	/// Rebuilds the sprite list from the data, sorted by name; a sprite of the same name keeps its
	/// borders. The name drops the file extension ("icon.png" gives "icon").
	/// </summary>
	public static void LoadSpriteData(UIAtlas atlas, string data)
	{
		if (atlas == null || string.IsNullOrEmpty(data))
			return;
		var frames = JObject.Parse(data)["frames"] as JObject;
		if (frames == null)
			return;

		var oldSprites = new Dictionary<string, UISpriteData>();
		foreach (var old in atlas.spriteList)
			oldSprites[old.name] = old;

		var sprites = new List<UISpriteData>();
		foreach (var pair in frames)
		{
			var frame = (JObject)pair.Value;
			var name = pair.Key;
			var dot = name.LastIndexOf('.');
			if (dot >= 0)
				name = name.Substring(0, dot);

			var sprite = new UISpriteData();
			sprite.name = name;
			var rect = (JObject)frame["frame"];
			sprite.SetRect((int)rect["x"], (int)rect["y"], (int)rect["w"], (int)rect["h"]);

			// A trimmed sprite is padded back to its source size: e.g. a 10x10 frame cut from a
			// 16x16 source at (2,3) gets padding left 2, top 3, right 4, bottom 3.
			if (frame["trimmed"] != null && (bool)frame["trimmed"])
			{
				var source = (JObject)frame["spriteSourceSize"];
				var size = (JObject)frame["sourceSize"];
				int left = (int)source["x"];
				int top = (int)source["y"];
				sprite.SetPadding(left, (int)size["h"] - top - (int)source["h"], (int)size["w"] - left - (int)source["w"], top);
			}

			UISpriteData old;
			if (oldSprites.TryGetValue(name, out old))
				sprite.SetBorder(old.borderLeft, old.borderBottom, old.borderRight, old.borderTop);
			sprites.Add(sprite);
		}
		sprites.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		atlas.spriteList = sprites;
	}
}
