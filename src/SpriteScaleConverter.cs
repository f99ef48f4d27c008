/*
 * Turns a sprite name into a display scale that keeps the sprite's aspect ratio and fits a fixed
 * box. The sprite's size comes from the atlas passed as the parameter. Each subclass only sets the
 * box size: 50, 80 or 30 units square.
 */
using UnityEngine;
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public abstract class BaseSpriteScaleConverter : MvxValueConverter<string, Vector3> {
    protected float MaxWidth {
        get;
        set;
    }
    protected float MaxHeight {
        get;
        set;
    }
    /// <summary>
    /// The parameter must be a UIAtlas that holds the named sprite. A null name gives a unit scale.
    /// </summary>
    protected override Vector3 Convert(string value, Type targetType, object parameter, CultureInfo culture) {
        if (value == null)
            return Vector3.one;
        string spriteName = (string)value;
        UIAtlas atlas = (UIAtlas)parameter;
        UISpriteData spriteData = atlas.GetSprite(spriteName);
        float spriteWidth = spriteData.width;
        float spriteHeight = spriteData.height;
        float ratio = spriteWidth / spriteHeight;
        float maxRatio = MaxWidth / MaxHeight;
        int scaleWidth;
        int scaleHeight;
        // A sprite narrower than the box in proportion fills the box height, and any other sprite
        // fills its width. For example, a 100x50 sprite in a 50x50 box has ratio 2 against 1, so
        // it scales to 50x25.
        if (ratio < maxRatio) {
            scaleWidth = (int)(MaxHeight * ratio);
            scaleHeight = (int)MaxHeight;
        } else {
            scaleWidth = (int)MaxWidth;
            scaleHeight = (int)(MaxWidth / ratio);
        }
        // Clamping to the sprite's own size stops a scale beyond its pixel size. For example, a
        // 20x10 sprite first fits the box as 50x25, then clamps back to 20x10.
        scaleWidth = (int)Math.Min(scaleWidth, spriteWidth);
        scaleHeight = (int)Math.Min(scaleHeight, spriteHeight);
        return new Vector3(scaleWidth, scaleHeight, 1);

    }
}

public class SpriteScaleConverter : BaseSpriteScaleConverter {
    public SpriteScaleConverter() {
        MaxWidth = 50;
        MaxHeight = 50;
    }
}
public class BuildSpriteScaleConverter : BaseSpriteScaleConverter {
    public BuildSpriteScaleConverter() {
        MaxWidth = 80;
        MaxHeight = 80;
    }
}
public class DesireSpriteScaleConverter : BaseSpriteScaleConverter {
    public DesireSpriteScaleConverter() {
        MaxWidth = 30;
        MaxHeight = 30;
    }
}
