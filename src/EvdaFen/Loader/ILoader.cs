/*
 * Defines the choices of bundle version and of prefab and texture source, plus a loader contract.
 * The loader has an identifier and exposes started, progress, error and unloaded state. Load
 * returns an IEnumerator, so the caller steps it, for example as a Unity coroutine, and separate
 * calls unload one or all.
 */
using System;
using System.Collections;

namespace EvdaFen.Loader
{
	public enum BundleVersion
	{
		Stable,
		Latest
	}

	public enum LoadPrefabFrom
	{
		AssetBundles,
		Resources,
		EditorOnlyFolder
	}

	public enum LoadTextureFrom
	{
		StreamingAssets,
		Resources,
		EditorOnlyFolder,
		Directly
	}

	public interface ILoader
	{
		string Identifier {get;set;}
		bool Started {get;}
		float Progress {get;}
		Exception Error {get;}
		bool Unloaded {get;}
		IEnumerator Load();
		void Unload();
		void UnloadAll();
	}
}
