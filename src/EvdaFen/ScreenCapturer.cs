using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace EvdaFen
{
	/// <summary>
	/// Sits on a camera and reads what the screen shows into a texture once the frame is drawn.
	/// </summary>
	public class ScreenCapturer : MonoBehaviour
	{
		/// <summary>
		/// Captures the whole screen at the end of the current frame and hands the texture to
		/// onCaptured; onFailed gets the exception when reading the screen fails.
		/// </summary>
		public void CaptureWholeScreen(Action<Texture2D> onCaptured, Action<Exception> onFailed)
		{
			StartCoroutine(Capture(new Rect(0, 0, Screen.width, Screen.height), onCaptured, onFailed));
		}

		private IEnumerator Capture(Rect area, Action<Texture2D> onCaptured, Action<Exception> onFailed)
		{
			yield return new WaitForEndOfFrame();

			Texture2D texture;
			try
			{
				texture = new Texture2D((int)area.width, (int)area.height, TextureFormat.RGB24, false);
				texture.ReadPixels(area, 0, 0);
				texture.Apply();
			}
			catch (Exception e)
			{
				if (onFailed != null)
				{
					onFailed(e);
				}
				yield break;
			}

			if (onCaptured != null)
			{
				onCaptured(texture);
			}
		}

		/// <summary>
		/// Writes the texture to the file, as PNG or else as JPEG.
		/// </summary>
		public static void Save(string fullFilename, Texture2D texture, bool asPng)
		{
			var bytes = asPng ? texture.EncodeToPNG() : texture.EncodeToJPG();
			File.WriteAllBytes(fullFilename, bytes);
		}
	}
}
