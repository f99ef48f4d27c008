/*
 * Structure view that, after its structure art loads, loads an icon texture from the rating's
 * IconPath in a coroutine. The texture goes onto each child mesh named Quad, and those quads are
 * made to face the camera. The loader is kept so disposal can unload it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using RAIN.Core;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using EvdaFen.Loader;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Unity;
using Cirrious.CrossCore;

public class ImoStructureView : StructureView
{
    private TextureLoader _textureLoader;
    public ImoStructureView()
	{
	}

	public new ImoStructureViewModel ViewModel
	{
		get { return (ImoStructureViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();
	}

    IEnumerator InitTexture()
    {
        _textureLoader = TextureLoader.GetOrCreate(ViewModel.StructureRating.IconPath);
        var iter = _textureLoader.Load();
        // The loader's enumerator is stepped by hand and each step is yielded, so Unity spreads
        // the load across frames and OnTextureLoaded runs only after it ends.
        while (iter.MoveNext())
        {
            yield return iter.Current;
        }

        OnTextureLoaded();
    }

    protected override void OnStructureLoaded()
    {
        base.OnStructureLoaded();
        StartCoroutine(InitTexture());
    }

    private void OnTextureLoaded()
    {
        foreach (var meshFilter in structureArt.GetComponentsInChildren<MeshFilter>())
        {
            if (meshFilter.name == "Quad")
            {
                meshFilter.renderer.material.mainTexture = _textureLoader.Texture;
                meshFilter.gameObject.AddComponent<CameraFacing>();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Nulling the loader after Unload keeps a second dispose from unloading it again.
            if (_textureLoader != null)
            {
                _textureLoader.Unload();
                _textureLoader = null;
            }
        }

        base.Dispose(disposing);
    }
}
