using UnityEngine;

/// <summary>
/// Tracks polling event sprite border
/// </summary>

public class PollWindowUIManager : MonoBehaviour
{
	#region Draw Variables
	
	// The transparent gui border
	public GameObject textureBorder;
	
	// The attached ui sprite background
	public GameObject uiSpriteBG;
	
	// The attached ui sprite border 
	public GameObject uiSpriteBorder;
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Determines whether the PollBorder Sprite  is url or terrain and is rendered accordingly.
	/// </summary>
	/// <param name='url'>
	/// If it's a URL.
	/// </param>
	public void isBorderURL(bool url)
	{
		
		// Exactly one border is active after this call: the image border for web content, the
		// sprite border otherwise. Calling it again with the same value changes nothing.
		if(url)
		{
			// Both fields must be assigned before this runs, or SetActive throws.
			uiSpriteBorder.SetActive (false);
			textureBorder.SetActive(true);
		}
		else
		{
			uiSpriteBorder.SetActive (true);
			textureBorder.SetActive(false);
		}
	}
	
	#endregion
	
	
	#region Accessors
	
	public GameObject UISpriteBorder{
		get{
			return uiSpriteBorder;
		}
		
		set{
			uiSpriteBorder=value;
			
		}
	}
	
	public GameObject UISpriteBG{
		get{
			return uiSpriteBG;
		}
		
		set{
			uiSpriteBG=value;
			
		}
	}
	
	public GameObject TextureBorder{
		get{
			return textureBorder;
		}
		
		set{
			textureBorder=value;
			
		}
	}


	/// <summary>
	/// Public so it can be assigned in the Inspector; the property below reads and writes the same
	/// field.
	/// </summary>
	public GameObject backgroundPanel;

	public GameObject BackgroundPanel {
		get {
			return backgroundPanel;
		}

		set {
			backgroundPanel = value;
		}
	}

	#endregion
}
