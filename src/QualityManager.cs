using System;
using UnityEngine;

public class QualityManager : MonoBehaviour
{
	#region STATIC
	public static Quality quality = Quality.Lowest;
	public static UIAtlasScale uiAtlasScale = UIAtlasScale.Hd;
	public static int frameRate = 60;
	#endregion

	#region PUBLIC
	public UIAtlas[] uiAtlasList;
	public bool autoChoseQualityOnStart = true;
	public Quality currentQuality = Quality.Lowest;
	public bool autoChoseUIAtlasScaleOnStart = true;
	public UIAtlasScale currentUIAtlasScale = UIAtlasScale.Hd;
	public bool autoChoseFrameRateOnStart = true;
	[Range(0, 60)] public int currentFrameRate = 60;
	#endregion
	
	/// <summary>
	/// Detection runs first so the Apply calls use detected values; each Apply also sets the static
	/// copy.
	/// </summary>
	void Awake()
	{
		// Defines right quality, atlasScale and frameRate
		if (autoChoseQualityOnStart) { AutoDetectQuality(); }
		if (autoChoseUIAtlasScaleOnStart) { AutoDetectUIAtlasScale(); }
		if (autoChoseFrameRateOnStart) { AutoDetectFrameRate(); }
		// Apply and set the settings
		ApplyAndSetQuality(currentQuality);
		ApplyAndSetUIAtlasScale(currentUIAtlasScale);
		ApplyAndSetFrameRate(currentFrameRate);
	}
	
	/// <summary>
	/// Puts every atlas back on its Sd variant when this component is disabled.
	/// </summary>
	void OnDisable()
	{
		ApplyAndSetUIAtlasScale(UIAtlasScale.Sd);
	}
	
	// Set a default quality level at game startup (before anything else is loaded).
	void AutoDetectQuality()
	{
		Debug.Log("quality set to 'Low' (current default for all Android)");
		currentQuality = Quality.Lowest;
	}
	
	// Detect current device memory and set a default UIAtlasScale level at game startup (before anything else is loaded).
	void AutoDetectUIAtlasScale()
	{
		// systemMemorySize is in MB; below 513 the inspector value is kept rather than lowered.
		if (SystemInfo.systemMemorySize > 512)
		{
			currentUIAtlasScale = UIAtlasScale.Hd;
		}
		Debug.Log("AutoDetectUIAtlasScale: " + currentUIAtlasScale);
	}
	
	// Set a default frameRate level at game startup (before anything else is loaded).
	void AutoDetectFrameRate()
	{
		currentFrameRate = 60;
	}
	
	private void ApplyAndSetQuality(Quality newQuality)
	{
		quality = newQuality;
		// Enum order maps to quality levels 0 to 5 of the QualitySettings list.
		if (quality == Quality.Lowest)
		{
			QualitySettings.SetQualityLevel(0);
		}
		else if (quality == Quality.Poor)
		{
			QualitySettings.SetQualityLevel(1);
		}
		else if (quality == Quality.Low)
		{
			QualitySettings.SetQualityLevel(2);
		}
		else if (quality == Quality.Medium)
		{
			QualitySettings.SetQualityLevel(3);
		}
		else if (quality == Quality.High)
		{
			QualitySettings.SetQualityLevel(4);
		}
		else if (quality == Quality.Highest)
		{
			QualitySettings.SetQualityLevel(5);
		}
	}

	private void ApplyAndSetUIAtlasScale(UIAtlasScale newUIAtlasScale)
	{
		uiAtlasScale = newUIAtlasScale;
		for (int i = 0, count = uiAtlasList.Length; i < count; ++i)
		{
			var uiAtlas = uiAtlasList[i];
			// For an atlas named Main_Atlas and a scale whose value is 2, this loads
			// Atlases/Main/Main_Atlas_2x.
			var path = string.Format("Atlases/{0}/{1}_{2}x", uiAtlas.name.Replace("_Atlas", string.Empty), uiAtlas.name, (int)newUIAtlasScale);
			var replacement = Resources.Load(path, typeof(GameObject)) as GameObject;
			// The current texture is unloaded, then the atlas is redirected to the loaded prefab's
			// atlas.
			Resources.UnloadAsset(uiAtlas.texture);
			uiAtlas.replacement = replacement.GetComponent<UIAtlas>();
		}
	}
	
	private void ApplyAndSetFrameRate(int newFrameRate)
	{
		frameRate = newFrameRate;
		Application.targetFrameRate = frameRate;
	}
}
