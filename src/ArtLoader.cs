/*
 * Loads one prefab, named by bundle and prefab name, through a shared PrefabLoader, then
 * instantiates it as a child at local origin and raises OnLoaded. Load stops any running load
 * coroutine and unloads the earlier art and loader first. OnDestroy unloads as well. LoadImpl
 * drives the loader's enumerator step by step, so the same code can run as a coroutine or be
 * drained in one call.
 */
using System;
using System.Collections;
using EvdaFen;
using EvdaFen.Loader;
using UnityEngine;
using Debug = EvdaFen.EvdaFenDebugTrace;

public class ArtLoader : MonoBehaviour{
	public string AssetBundleName;
	public string PrefabName;
	public event Action OnLoaded;
	
	public GameObject Prefab;
	public Transform Art;

	private PrefabLoader prefabLoader;
	
	private IEnumerator loadAsyncEnumerator;

	public void Load()
	{
		// A loader exists only after an earlier load. Its coroutine is stopped before Unload so
		// that it cannot set Prefab or Art after the reset.
		if(prefabLoader!=null)
		{
			StopCoroutine(loadAsyncEnumerator);
			Unload();
		}
		loadAsyncEnumerator = LoadAsync();
		StartCoroutine(loadAsyncEnumerator);
	}
	
	void OnDestroy()
	{
		Unload();
	}

	void Unload()
	{
		if(Art!=null)
		{
			Destroy(Art.gameObject);
			Art = null;
		}

		Prefab = null;

		if(prefabLoader!=null)
		{
			prefabLoader.Unload();
			prefabLoader = null;
		}
	}

	void LoadFromUpdate()
	{
		IEnumerator iter = LoadImpl(true);
		while(iter.MoveNext());

	}

	IEnumerator LoadAsync()
	{
		return LoadImpl(false);
	}

	IEnumerator LoadImpl(bool updateTime)
	{
		// If either name is empty, the load ends without a loader, art or an OnLoaded call.
		if(string.IsNullOrEmpty(AssetBundleName) || string.IsNullOrEmpty(PrefabName))
		{
			yield break;
		}

		prefabLoader = PrefabLoader.GetOrCreate(AssetBundleName, PrefabName);

		//We need to make sure we get faster access to art in Tutorial
		if(updateTime) {
			prefabLoader.From = LoadPrefabFrom.Resources;
		}

		IEnumerator iter = prefabLoader.Load();
		// Each step of the loader is passed on, so this coroutine waits on whatever the loader
		// waits on.
		while(iter.MoveNext())
		{
			yield return iter.Current;
		}

		Prefab = prefabLoader.Prefab;

		if(Prefab == null)
		{
			Debug.TaggedError(GetType().Name, "Error Loading Prefab: {0} from {1}", PrefabName, prefabLoader.From);
			yield break;
		}

		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();
		GameObject goArt = Instantiate (Prefab) as GameObject;
		sw.Stop();

		Art = goArt.transform;
		Art.parent = transform;
		Art.localPosition = Vector3.zero;
		Art.localRotation = Quaternion.identity;
		Art.localScale = Vector3.one;

		// Copying the event to a local first keeps a handler removed in between from causing a
		// null call.
		Action handler = OnLoaded;
		if(handler!=null) handler();
	}
}
