// Stand-in for NGUI's helpers (NGUITools, NGUIMath, UICamera): they work on the engine's objects; UICamera.Notify delivers an event such as OnClick.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state)
			go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
			t.GetChild(i).gameObject.SetActive(state);
	}

	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			// Only what each object holds: a placeholder on the way up has none of its own to give.
			T[] comps = t.gameObject.GetComponents<T>();
			if (comps.Length > 0)
				return comps[0];
		}
		return null;
	}

	// The camera that draws the layer, as NGUI looks for it.
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
		{
			if ((cam.cullingMask & layerMask) != 0)
				return cam;
		}
		return null;
	}
}

public static class NGUIMath
{
	// Bounds of the widgets under t, in t's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			Vector3 half = new Vector3(w.width * 0.5f, w.height * 0.5f, 0f);
			foreach (Vector3 corner in new[] { -half, half, new Vector3(half.x, -half.y, 0f), new Vector3(-half.x, half.y, 0f) })
			{
				Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (first)
				{
					b = new Bounds(p, Vector3.zero);
					first = false;
				}
				else
					b.Encapsulate(p);
			}
		}
		return b;
	}
}

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask = -1;

	// The event camera whose camera draws the layer.
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (UICamera uiCam in Object.FindObjectsOfType(typeof(UICamera)))
		{
			Camera cam = uiCam.GetComponent<Camera>();
			if (cam != null && (cam.cullingMask & layerMask) != 0)
				return uiCam;
		}
		return null;
	}

	// Delivers an event (OnClick, OnPress...) to the object's scripts, as a touch on it would; a
	// disabled button's collider is off, so it hears nothing.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		UIButton button = go != null ? go.GetComponent<UIButton>() : null;
		if (go != null && go.activeInHierarchy && (button == null || button.isEnabled))
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
