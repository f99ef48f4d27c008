/*
 * Singleton FPS overlay. Each Update adds one frame's rate to a running sum; once per
 * updateInterval the average becomes fps, a colored bar for it is appended to a rolling history of
 * at most fpsWidth bars, and a texture is rebuilt from that history. OnGUI draws that texture and
 * the latest FPS text into widgetRect. The same bands, below 10, below 30 and the rest, pick both
 * the bar color and the text color. Update depends on OnEnable, which sizes the widget from
 * widgetRect and creates the history list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// HUDFPS 类。
/// </summary>
public class HUDFPS : DevSingleTon<HUDFPS>
{
	/// <summary>
    /// Color Set 类。
    /// </summary>
	[Serializable]
	public class ColorSet
	{
        public Color32 fast = new Color(0, 1, 0);
        public Color32 normal = new Color(1, 1, 0);
        public Color32 slow = new Color(1, 0, 0);
        public Color32 none = new Color(0, 0, 0, .2f);
        /// <summary>
        /// Fraction used by each bar to lerp its band color toward none for the pixels below its
        /// top.
        /// </summary>
        public float blend = .5f;
	}

	/// <summary>
    /// Each Bar 类。
    /// </summary>
    public class EachBar
    {
        public EachBar( int _fps , HUDFPS.ColorSet _colorSet , int _maxLength)
        {
            this.bar = new Color32[_maxLength];

            Color32 _highColor = _colorSet.fast;
            if (_fps < 10)
            {
                _highColor = _colorSet.slow;
            }
            else if (_fps < 30)
            {
                _highColor = _colorSet.normal;
            }

            // With blend at 0.5, the lower pixels sit halfway between the band color and the
            // translucent none color, so only the top pixel shows the full color.
            Color32 _highColor2 = Color.Lerp(_highColor, _colorSet.none, _colorSet.blend);
            Color32 _noneColor = _colorSet.none;

            // Clamping turns FPS into a pixel index. With a 50-pixel bar, 25 FPS lights index 25,
            // and 120 FPS is capped at index 49, the last pixel.
            int _fpsCylinder = Mathf.Clamp(_fps, 0, _maxLength - 1);

            for (int i = 0; i < _maxLength; ++i)
            {
                if (i == _fpsCylinder)
                {
                    this.bar[i] = _highColor;
                }
                else if (i < _fpsCylinder)
                {
                    this.bar[i] = _highColor2;
                }
                else
                {
                    this.bar[i] = _noneColor;
                }
            }
        }

        public Color32[] bar { get; private set; }
    }


	/// <summary>
    ///  更新屏幕上面FPS的数字刷新频率。
    /// </summary>
	public float updateInterval = 0.5f;

    /// <summary>
    /// 文字框，fps数据范围。
    /// </summary>
    public Rect widgetRect = new Rect(10, 10, 50, 50);

    private float accumulate;
    private int frames;
    private float timeCount;
    private float fps;
    GUIStyle ImageStyle = new GUIStyle();

    /// <summary>
    /// 历史记录。
    /// </summary>
    List<EachBar> fpsHistory;
    Texture2D fpsImg;
    int fpsWidth;
    int fpsHeight;
    public ColorSet colorSet;


    public void OnEnable()
    {
        fpsWidth = Mathf.FloorToInt(widgetRect.width);
        fpsHeight = Mathf.FloorToInt(widgetRect.height);
        // The countdown starts at a full interval, so the first average is taken one interval
        // after enabling.
        this.timeCount = updateInterval;
        fpsHistory = new List<EachBar>(fpsWidth);
        // Skips Unity's layout pass for OnGUI, which only calls GUI.* methods here.
        this.useGUILayout = false;

        ImageStyle.fixedWidth = fpsWidth;
        ImageStyle.fixedHeight = fpsHeight;
        ImageStyle.fontSize = 10;
        ImageStyle.padding.top = 5;
        ImageStyle.padding.bottom = 5;
        ImageStyle.padding.left = 5;
        ImageStyle.padding.right = 5;
    }

    void Update()
    {
        FPSUpdate();
    }

    public void OnGUI()
    {
		FPSDisplay();
    }

    /// <summary>
    /// 计算FPS数据。
    /// </summary>
    private void FPSUpdate()
    {
        timeCount -= Time.deltaTime;
        // Time.timeScale divided by Time.deltaTime gives one frame's rate scaled by timeScale.
        // Frames of 0.02s and 0.025s at scale 1 add 50 and 40, so the average is 45.
        accumulate += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (this.timeCount <= 0.0)
        {
            fps = accumulate / frames;
            this.timeCount = updateInterval;
            accumulate = 0;
            frames = 0;

            // Each bar is fpsHeight pixels long, so one bar spans the widget's height.
            fpsHistory.Add(new EachBar(Mathf.FloorToInt(fps), this.colorSet, fpsHeight));
            if (fpsHistory.Count >= fpsWidth)
            {
                // Drops the oldest bars from the front so at most fpsWidth remain; when Count
                // equals fpsWidth the range is zero and nothing is removed.
                fpsHistory.RemoveRange(0, (fpsHistory.Count - fpsWidth));
            }

            fpsImg = FPSImage();
            // A new texture is made every interval; this call lets the previous one, now
            // unreferenced, be unloaded.
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// 真正绘制FPS数据。
    /// </summary>
    public void FPSDisplay()
    {
        if (fps < 10)
        {
            ImageStyle.normal.textColor = Color.red;
        }
        else if (fps < 30)
        {
            ImageStyle.normal.textColor = Color.yellow;
        }
        else
        {
            ImageStyle.normal.textColor = Color.green;
        }

        string _fpsText = string.Format("{0:F2} FPS", fps);
        GUI.DrawTexture(widgetRect, fpsImg);
        GUI.Label(widgetRect, _fpsText, ImageStyle);
    }

    /// <summary>
    /// FPS背景图像数据。
    /// </summary>
    public Texture2D FPSImage()
    {
        // The texture is created fpsHeight wide and fpsWidth tall, so each bar fills one row.
        // Rotating left then turns those rows into columns, and the size becomes fpsWidth by
        // fpsHeight.
        Texture2D _image = new Texture2D(this.fpsHeight, this.fpsWidth);

        List<Color32> _colors = new List<Color32>(this.fpsWidth * this.fpsHeight);
        List<Color32> _lastColors = new List<Color32>(this.fpsHeight);

        for (int i = 0; i < this.fpsHeight; ++i)
        {
            _lastColors.Add(colorSet.none);
        }

        for (int i = 0; i < this.fpsWidth; ++i)
        {
            // Rows with no bar yet are filled with none, so the pixel count always matches width
            // times height.
            if (fpsHistory.Count > i)
            {
                _colors.AddRange(new List<Color32>(fpsHistory[i].bar));
            }
            else
            {
                _colors.AddRange(_lastColors);
            }
        }

        _image.SetPixels32(_colors.ToArray());
        // Apply(false) uploads the pixels without recalculating mipmaps; Rotate then reads them
        // back with GetPixels32.
        _image.Apply(false);
        _image.Rotate(Texture2DExtensions.Rotation.Left);

        return _image;
    }
}
