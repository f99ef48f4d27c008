/*
 * Shows one character in a collection cell and keeps it in step with its view model. Once the view
 * model is bound, Awake subscribes to its properties and builds the body by gender. It then runs
 * the name, equipment, activation and focus handlers once to apply the current values. Later
 * changes rename the object, swap the equipped items, play idle or triggered animations, show or
 * hide the character, or aim a tagged camera at it. Each item that loads from a template package
 * publishes a CharacterLoadCompleteMessage, and Dispose removes the items and destroys the
 * character object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen;
using EvdaFen.Efa;
using EvdaFen.Loader;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using LanteFen.Messages;
using Object = UnityEngine.Object;
using Character = EvdaFen.Efa.Character;
using Cirrious.CrossCore.WeakSubscription;
using EvdaFen.WebService;

public class DialogCharacterView : BaseCollectionViewCell
{
    public new DialogCharacterViewModel ViewModel 
    { 
        get { return (DialogCharacterViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    /// <summary>
    /// Uses hd2x when the UI atlas scale is Hd and hd for any other scale; LoadItems resets it the
    /// same way before each item.
    /// </summary>
    public BundleUpdateService.TextureQuality TextureQuality = (UIAtlasScale.Hd != QualityManager.uiAtlasScale) ? (BundleUpdateService.TextureQuality.hd) : (BundleUpdateService.TextureQuality.hd2x);

    private GameObject characterGameObject;
    private Character characterController;
    private PrefabLoader prefabLoader;

    // Temporary workaround for character template that does not willing to allow adding
    private Dictionary<int, int> TemplateHackSizes = new Dictionary<int, int>
    {
        {85, 3}, {886, 3}, {76, 3}, {89, 1}, {87, 2}
    };

    protected override void Awake()
    {
        base.Awake();
        // Deferred until the view model is bound, because every handler reads ViewModel; the
        // subscriptions are added as disposables so they end with this cell.
        this.DelayBind(() =>
            {
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CharacterId, OnNameChanged));
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.Name, OnNameChanged));
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EquippedList, OnEquipListChanged));
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IdleAnimation, OnIdleAnimationChanged));
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.TriggeredAnimation, OnTriggerAnimationChanged));
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.Activate, OnActivateChanged));
                AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.Focus, OnFocusChanged));

                LoadHighResCharacter();
            });
    }

    protected string GetAssetBundleName()
    {
        return "Character_01";
    }

    /// <summary>
    /// Items are removed while characterController still exists, before the loader is released and
    /// the character object destroyed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnloadAllItems();
            if (prefabLoader != null)
            {
                prefabLoader.Unload();
                prefabLoader = null;
            }
            if (characterGameObject != null) Destroy(characterGameObject);
        }
        base.Dispose(disposing);
    }

    private void LoadHighResCharacter()
    {
        // The body is built first because the handlers below work on the character it creates;
        // they run once here since the subscriptions only react to later changes.
        LoadCharacterBody();

        OnNameChanged();
        OnEquipListChanged();
        OnActivateChanged();
        OnFocusChanged();
    }

    private void LoadCharacterBody()
    {
        // Gender must be exactly "F" or "M"; for any other value no character is created.
        if (ViewModel.Gender == "F")
        {
            characterController = Character.Instantiate("F");
            characterController.LoadFemale(false, LoadCharacterCallback);
        }
        else if (ViewModel.Gender == "M")
        {
            characterController = Character.Instantiate("M");
            characterController.LoadMale(false, LoadCharacterCallback);
        }
    }

    private void LoadCharacterCallback(Character character)
    {
        characterGameObject = characterController.gameObject;
        // Parents the loaded character under this cell and resets its transform so it sits at the
        // cell's origin at unit scale.
        characterController.transform.parent = transform;
        characterController.transform.localPosition = new Vector3(0, 0, 0f);
        characterController.transform.localScale = new Vector3(1f, 1f, 1f);
        characterController.transform.localRotation = Quaternion.identity;

        // ViewModel.LayerName is turned into a layer index, so the character renders on that
        // layer.
        characterController.SetCharacterLayer(LayerMask.NameToLayer(ViewModel.LayerName));
    }

    private void OnNameChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // For example, gender "M", id 42 and name "Hero" give the object name "M:42:Hero".
        characterGameObject.name = string.Format("{0}:{1}:{2}", ViewModel.Gender, ViewModel.CharacterId, ViewModel.Name);
    }

    private void OnIdleAnimationChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // Slot 0 holds the head clip and slot 1 the body clip; a null slot, or a clip that fails
        // to load, is skipped and leaves that layer as it was.
        if (ViewModel.IdleAnimation != null)
        {
            if (ViewModel.IdleAnimation[0] != null)
            {
                var efa = new EfaLoader(ViewModel.IdleAnimation[0].FileName);
                if (efa.Load(null, false, null))
                {
                    characterController.AddAnimation(efa);
                    characterController.ApplyAnimation(efa, Character.AnimLayers.Head, characterController.LoopHeadAnimationCallback);
                }
            }

            if (ViewModel.IdleAnimation[1] != null)
            {
                var efa = new EfaLoader(ViewModel.IdleAnimation[1].FileName);
                if (efa.Load(null, false, null))
                {
                    // The body clip is kept as the idle clip and loops through the body callback,
                    // while the head clip loops through its own callback.
                    characterController.idle = efa;
                    characterController.AddAnimation(efa);
                    characterController.ApplyAnimation(efa, Character.AnimLayers.ExceptHead, characterController.LoopBodyAnimationCallback);
                }
            }
        }
    }

    private void OnTriggerAnimationChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (ViewModel.TriggeredAnimation != null)
        {
            // Unlike the idle head clip, the triggered head clip gets no loop callback, so it
            // plays once.
            if (ViewModel.TriggeredAnimation[0] != null)
            {
                var efa = new EfaLoader(ViewModel.TriggeredAnimation[0].FileName);
                if (efa.Load(null, false, null))
                {
                    characterController.AddAnimation(efa);
                    characterController.ApplyAnimation(efa, Character.AnimLayers.Head);
                }
            }

            if (ViewModel.TriggeredAnimation[1] != null)
            {
                var efa = new EfaLoader(ViewModel.TriggeredAnimation[1].FileName);
                if (efa.Load(null, false, null))
                {
                    characterController.idle = efa;
                    characterController.AddAnimation(efa);
                    // When the triggered body clip ends, both idle clips from the view model are
                    // loaded and applied again.
                    characterController.ApplyAnimation(efa, Character.AnimLayers.ExceptHead, evt => {
                        // Restart idle animation after the triggered animation finished.
                        OnIdleAnimationChanged();
                    });
                }
            }
        }
    }
    private void OnActivateChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (characterGameObject != null)
        {
            characterGameObject.SetActive(ViewModel.Activate);
        }
    }

    private void OnFocusChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // Only acts when the cell gains focus and names a camera other than "Default"; that name
        // is used as the tag to find the camera object.
        if (ViewModel.Focus == false) return;
        if (ViewModel.CameraName == "Default") return;
        var cameraGameObject = GameObject.FindGameObjectWithTag(ViewModel.CameraName);
        if (cameraGameObject == null) return;

        var cameraController = cameraGameObject.GetComponent<CharacterCameraController>();
        // The avatar is cleared first, so without a character controller the camera is left
        // following nothing.
        if (cameraController != null) cameraController.avatar = null;

        if (characterController != null)
        {
            if (cameraController != null)
            {
                cameraController.avatar = characterController;
                cameraController.ZoomToBody(CharacterCameraController.Transition.None);
            }
        }
        else
        {
            var components = characterGameObject.GetComponentInChildren<CalculateBounds>();
            if (components != null)
            {
                components.UpdateCorners();

                // Places the camera in front of the bounds' center at z = -2, looking at the
                // center.
                cameraGameObject.transform.position = new Vector3(components.Center.x, components.Center.y, -2f);
                cameraGameObject.transform.LookAt(components.Center);
                
                // Translate corners
                var viewCorners = components.Corners.Select(x => cameraGameObject.camera.WorldToViewportPoint(x)).ToArray();
                var ymin = viewCorners.Min(v => v.y);
                var ymax = viewCorners.Max(v => v.y);
                // The new size is the old size times the share of the viewport height the bounds
                // fill: with corners from y = 0.2 to 0.7 and a size of 4, it becomes 0.5 × 4 = 2,
                // so the bounds fill the view vertically.
                cameraGameObject.camera.orthographicSize = (ymax - ymin) * cameraGameObject.camera.orthographicSize;
            }
        }
    }

    private void OnEquipListChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "EquipListChanged");
        // Every change replaces the whole outfit: all items are removed, then each asset in a
        // snapshot of EquippedList is loaded.
        UnloadAllItems();
        LoadItems(ViewModel.EquippedList.ToList());
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "EquipListChanged End");
    }
    
    private void UnloadAllItems()
    {
        this.characterController.RemoveAllItems();
        EvdaFenDebugTrace.TaggedTrace( GetType().Name, "UnloadItems End");
    }

    private void LoadItems(IEnumerable<Asset> items)
    {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "LoadItems: " + String.Join(",", items.Select(x => x.AssetId.ToString()).ToArray()));

        foreach (var asset in items)
        {
            // Each asset has its own try block, so one failing item is logged and the rest still
            // load.
            try
            {
                EfaLoader loader;
                if (asset.AssetType == "json")
                {
                    // JSON assets are decoded into a Hashtable and applied in their load callback;
                    // this path publishes no load-complete message.
                    var jsonObj = (System.Collections.Hashtable)MiniJSON.jsonDecode(asset.JsonData);
                    loader = characterController.LoadFromProperties(asset.JsonType, jsonObj, (EfaLoader efa) => { characterController.Apply(efa); });

                    EvdaFenDebugTrace.TaggedTrace(GetType().Name, "LoadItem: {0} assetId={1} path={2}", asset.AssetId, loader.AssetId, loader.FilePath);
                }
                else
                {
                    string templatePackageName = asset.TemplatePackageFileName;
                    TextureQuality = (UIAtlasScale.Hd != QualityManager.uiAtlasScale) ? (BundleUpdateService.TextureQuality.hd) : (BundleUpdateService.TextureQuality.hd2x);

                    // Takes the SD material package only when TextureQuality is sd, and the HD
                    // package for every other quality.
                    var materialColorFileName = TextureQuality == BundleUpdateService.TextureQuality.sd ? asset.MaterialColorSdPackageFileName : asset.MaterialColorHdPackageFileName;

                    loader = characterController.LoadItem(templatePackageName, materialColorFileName, null, false, OnCharacterLoadComplete);

                    EvdaFenDebugTrace.TaggedTrace(GetType().Name, "LoadItem: {0} assetId={1} path={2} material={3}", asset.AssetId, loader.AssetId, loader.FilePath, materialColorFileName);
                }
            }
            catch (Exception e)
            {
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot load item " + asset.AssetId + " : " + e.ToString(), e);
            }
        }

        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "LoadItems End");
    }
    
    private void OnCharacterLoadComplete(EfaLoader efa)
    {
        // After the item is applied, the loader drops its references to fob loaders, clips and
        // decompressed textures; the message then tells listeners that this cell has finished
        // loading an item.
        characterController.Apply(efa);

        efa.FobLoaders = null;
        efa.AnimationClips = null;
        efa.DecompressedTextures = null;

        Publish(new CharacterLoadCompleteMessage(this));
    }

    private void HackTemplateSize(int templateId, EfaLoader efa)
    {
        int iterations = 0;
        if (TemplateHackSizes.TryGetValue(templateId, out iterations))
        {
            SkinBindComponent[] bindComponents = efa.EfaGameObject.GetComponentsInChildren<SkinBindComponent>(true);
            foreach (var comp in bindComponents)
            {
                for (int i = 0; i < iterations; i++)
                {
                    comp.MakeFatMesh();
                }
            }
        }
    }

}
