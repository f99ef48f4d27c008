/*
 * Debug panel that spawns configured prefabs and lets the spawned copies be deleted again.
 * HandleDebugGUI, an override from DevMonoBehaviour, draws one row for each entry with a non-null
 * prefab through EachComponent. EachComponent instantiates, names, parents and records clones in
 * that entry's createdObject list. That list is the shared state: the per-clone Delete buttons,
 * Delete All and OnDisable all destroy objects from it and remove them.
 */
using UnityEngine;
using System.Collections.Generic;

public class DevComponentLoader : DevMonoBehaviour
{	
	[Range(0, 100)]
	public float rowHeightFix = 20;
	public List<ScriptSetting> prefabLoader = new List<ScriptSetting>();
	
	#region ObjectInfo
	[System.Serializable]
	public class ScriptSetting{
		public Component prefab;
		public Transform parent;
		public Transform spawnPoint;
		/// <summary>
		/// Caps how many live clones the entry may track, and 0 means no cap. For example, 1 allows
		/// one Create until that clone is deleted, and a negative value blocks creation.
		/// </summary>
		public int AllowCloned = 1;
		[HideInInspector] public Vector2 scroll = Vector2.zero;
		[HideInInspector] public List<GameObject> createdObject = new List<GameObject>();
	}
	#endregion
	
	public override void OnEnable(){
		base.OnEnable();
		base.useGUILayout = false;
	}
	
	/// <summary>
	/// Destroys every tracked clone so none outlive the panel. The empty catch swallows any
	/// exception from a destroy call so the remaining clones are still processed.
	/// </summary>
	public override void OnDisable(){		
		base.OnDisable();
			
		// clean all loaded prefab
		for (int i = 0; i < prefabLoader.Count; i++){
			for (int j = 0; j < prefabLoader[i].createdObject.Count; j++){
				try{
					Destroy(prefabLoader[i].createdObject[j]);
				}catch{}
			}
			prefabLoader[i].createdObject.Clear();
		}
	}
	
	public override void HandleDebugGUI (){	
		for (int i = 0; i < prefabLoader.Count; i++){
			if (prefabLoader[i].prefab == null){
				continue;
			}
			
			EachComponent(prefabLoader[i]);
		}
		
		GUILayout.FlexibleSpace();
	}
	
	private void EachComponent (ScriptSetting _obj){
		GUILayout.BeginHorizontal();
		GUILayout.Box(_obj.prefab.name);
	
		// create prefab
		if (GUILayout.Button("Create", GUILayout.ExpandWidth(false))){
			
			var spawnPos = Vector3.zero;
			var spawnRot = Quaternion.identity;
			
			if (_obj.spawnPoint != null){
				spawnPos = _obj.spawnPoint.position;
				spawnRot = _obj.spawnPoint.rotation;
			}
			
			var spawnObj = _obj.prefab;
			
			if (_obj.AllowCloned == 0 || _obj.AllowCloned > _obj.createdObject.Count){
				var createdObject = (Instantiate(spawnObj, spawnPos, spawnRot) as Component).transform;
								
				// return to original name, so it can be removed afterward
				var cloneModifier = string.Format("(Clone {0:000})", _obj.createdObject.Count+1);
				createdObject.name = spawnObj.name + cloneModifier;
				
				// set parent
				if (_obj.parent != null){
					createdObject.transform.parent = _obj.parent;
				}
				
				_obj.createdObject.Add(createdObject.gameObject);
			}
		}
	
		// remove prefab
		if (GUILayout.Button("Delete All", GUILayout.ExpandWidth(false))){
			// DestroyImmediate removes the objects during this GUI pass instead of at frame end.
			for (int i = 0; i < _obj.createdObject.Count; i++){
				DestroyImmediate(_obj.createdObject[i]);
			}			
			_obj.createdObject.Clear();
		}
		
		GUILayout.EndHorizontal();
		
		// created object
		if (_obj.createdObject.Count >0){
			// Grows by rowHeightFix per clone up to 100. For example, 3 clones at 20 give 60, and
			// 6 clones give 100.
			var scrollHeight = Mathf.Min(_obj.createdObject.Count * rowHeightFix, 100);
			
			_obj.scroll = GUILayout.BeginScrollView(_obj.scroll, GUILayout.MaxHeight(scrollHeight));
			// Walks backward so RemoveAt, which also drops entries Unity reports as null after
			// being destroyed elsewhere, never shifts an index still to be visited.
			for (int i = _obj.createdObject.Count-1; i >= 0; i--){
				if (_obj.createdObject[i] != null){
					GUILayout.BeginHorizontal();
					GUILayout.Label(_obj.createdObject[i].name, GUILayout.ExpandWidth(false));
					
					if (GUILayout.Button("Delete", GUILayout.ExpandWidth(false))){
						DestroyImmediate(_obj.createdObject[i]);
						_obj.createdObject.RemoveAt(i);
						GUILayout.EndHorizontal();
						// Stops after one deletion, closing the row's horizontal group first so
						// Begin and End calls stay paired for this pass.
						break;
					}
					GUILayout.EndHorizontal();
				}
				else{
					_obj.createdObject.RemoveAt(i);
				}
			}			
			GUILayout.EndScrollView();
		}
		
		GUILayout.Space(1);
	}
}
