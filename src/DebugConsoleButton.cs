/*
 * Draws one on-screen button that flips the shared DevManager's visible flag. Awake switches the
 * component off outside debug builds. Start caches the manager and builds a custom skin. Each
 * OnGUI pass then rescales the GUI matrix and rebuilds the button rect from the manager's device
 * size before drawing.
 */
using UnityEngine;

public class DebugConsoleButton : MonoBehaviour
{	
	public string text = "C";
	public Color textColor = Color.green;
	public Texture2D texture;
	
	public TextAnchor align = TextAnchor.MiddleCenter;
	public int fontSize = 40;
	
	public Vector2 pos;
	public Vector2 size;
	
	private Rect _rect;
	private GUISkin _skin;
	
	private DevManager _devManager;
		
	public void Awake() {
		if (!Debug.isDebugBuild){
			enabled = false;
			return;
		}
	}
	
	public void Start(){		
		_devManager = DevSingleTon<DevManager>.Instance;
		InitStyle ();
		UpdateSetting ();
	}
	
	public void OnGUI ()
	{	
		// Depth and skin are set on every pass because GUI state is global and shared with other
		// OnGUI callers.
		GUI.depth = 0;
		GUI.skin = _skin;
		
		GUIAdjustRatio();
		UpdateSetting ();
		
		if (GUI.Button (_rect, text)) {
			DevSingleTon<DevManager>.Instance.visible = !DevSingleTon<DevManager>.Instance.visible;
		}
	}
	
	/// <summary>
	/// pos is a fraction of the device size clamped to 0–1, while size is in device units clamped
	/// to the device dimensions. For example, pos.x 0.9 with width 200 on a 1000-wide device gives
	/// x 900, which the check below pulls back to 800.
	/// </summary>
	public void UpdateSetting (){		
		_rect = new Rect (
			Mathf.Clamp(pos.x,0,1)*_devManager.deviceWidth,
			Mathf.Clamp(pos.y,0,1)*_devManager.deviceHeight,
			Mathf.Clamp(size.x,0,_devManager.deviceWidth),
			Mathf.Clamp(size.y,0,_devManager.deviceHeight));
		
		// Clamp position to screen area
		if (_rect.x+_rect.width > _devManager.deviceWidth){
			_rect.x = Mathf.Clamp(_rect.x,0,_devManager.deviceWidth-_rect.width);
		}
		if (_rect.y+_rect.height > _devManager.deviceHeight){
			_rect.y = Mathf.Clamp(_rect.y,0,_devManager.deviceHeight-_rect.height);
		}
	}
	
	void InitStyle (){
		_skin = ScriptableObject.CreateInstance<GUISkin>();
		_skin.button = new GUIStyle();
	 
		_skin.button.alignment = align;
		_skin.button.fontSize = fontSize;
		_skin.button.normal.textColor = textColor;
		_skin.button.hover.textColor = textColor;
		_skin.button.active.textColor = textColor;
	 
		_skin.button.normal.background = texture;
		_skin.button.hover.background = texture;
		_skin.button.active.background = texture;
	 
		_skin.button.stretchWidth = true;
		_skin.button.stretchHeight = true;
	}
	
	/// <summary>
	/// Uses the manager's ResizeRatio as the matrix scale and its x and y as the translation, so
	/// rects in device units are drawn scaled to the screen.
	/// </summary>
	void GUIAdjustRatio (){
		Vector3 _adjust = _devManager.ResizeRatio;
		GUI.matrix = Matrix4x4.TRS( 
			new Vector3( _adjust.x, _devManager.ResizeRatio.y, 0 ), 
			Quaternion.identity, 
			_devManager.ResizeRatio );
	}
}
