using System;
using System.Collections;
using System.Collections.Generic;
using EvdaFen.Fob;
using EvdaFen.IO;
using UnityEngine;

namespace EvdaFen.Efa
{
    /// <summary>
    /// A character built from character packages: a body package per gender, the items worn on it
    /// (a template package coloured by a material package) and the animations it plays. Animations
    /// play on two layers, the head and the rest of the body; each applied animation ends with an
    /// event that hands its AnimationFSM to the callback given for it.
    /// </summary>
    public class Character : MonoBehaviour
    {
        public enum AnimLayers
        {
            Head = 1,
            ExceptHead = 0
        }

        /// <summary>
        /// Name of the message the end-of-animation event sends to this component.
        /// </summary>
        private const string AnimationEndFunctionName = "OnAnimationEnd";

        /// <summary>
        /// Body packages already read, by gender; Load takes them from here before reading storage.
        /// </summary>
        private static readonly Dictionary<string, EfaLoader> preloadedBodies = new Dictionary<string, EfaLoader>();

        /// <summary>
        /// The body animation that LoopBodyAnimationCallback plays again.
        /// </summary>
        public EfaLoader idle;

        public string Gender;

        /// <summary>
        /// Local height of the camera when it frames the whole body.
        /// </summary>
        public float CameraFullBodyHeight = 1f;

        /// <summary>
        /// Name of the body's head node; FaceBounds frames it and what hangs under it.
        /// </summary>
        public string HeadBoneName = "Head";

        private EfaLoader body;
        private readonly List<EfaLoader> items = new List<EfaLoader>();

        public static string GetBodyPackageFileName(string gender)
        {
            return String.Format("3DPackages/Body/body.{0}.efa", gender);
        }

        /// <summary>
        /// Reads the male and female body packages again, so that characters built later take them
        /// without reading storage. A body package that is not in storage is left out.
        /// </summary>
        public static void PreloadAll(Action onLoaded)
        {
            preloadedBodies.Clear();
            foreach (var gender in new[] { "M", "F" })
            {
                if (!FileRequestManager.FileExists(GetBodyPackageFileName(gender)))
                    continue;
                var efa = new EfaLoader(GetBodyPackageFileName(gender));
                if (efa.Load(null, false, null))
                    preloadedBodies[gender] = efa;
            }
            if (onLoaded != null)
                onLoaded();
        }

        /// <summary>
        /// A new, empty character of the gender ("M" or "F") on a GameObject of its own.
        /// </summary>
        public static Character Instantiate(string gender)
        {
            var gameObject = new GameObject("Character" + gender);
            gameObject.AddComponent<Animation>();
            var character = gameObject.AddComponent<Character>();
            character.Gender = gender;
            return character;
        }

        public void LoadMale(bool async, Action<Character> onLoaded)
        {
            LoadBody("M", async, onLoaded);
        }

        public void LoadFemale(bool async, Action<Character> onLoaded)
        {
            LoadBody("F", async, onLoaded);
        }

        /// <summary>
        /// Builds the body under this character; without async this happens before the call
        /// returns, with async on the next frame. onLoaded runs once the body is built.
        /// </summary>
        private void LoadBody(string gender, bool async, Action<Character> onLoaded)
        {
            if (async)
                StartCoroutine(LoadBodyLater(gender, onLoaded));
            else
                LoadBody(gender, onLoaded);
        }

        private IEnumerator LoadBodyLater(string gender, Action<Character> onLoaded)
        {
            yield return null;
            LoadBody(gender, onLoaded);
        }

        private void LoadBody(string gender, Action<Character> onLoaded)
        {
            EfaLoader preloaded;
            if (!preloadedBodies.TryGetValue(gender, out preloaded))
            {
                preloaded = new EfaLoader(GetBodyPackageFileName(gender));
                if (!preloaded.Load(null, false, null))
                    preloaded = null;
            }
            if (preloaded != null)
            {
                body = new EfaLoader(preloaded.FilePath);
                body.FobLoaders = preloaded.FobLoaders;
                body.DecompressedTextures = preloaded.DecompressedTextures;
                body.AnimationClips = preloaded.AnimationClips;
                body.CreateGameObject(transform);
                Bind(body);
            }

            if (onLoaded != null)
                onLoaded(this);
        }

        /// <summary>
        /// Reads an item: the template package built under parent (this character when null) and
        /// coloured by the textures of the material package. The loader is returned whether or not
        /// the load succeeded; onLoaded runs only when it did.
        /// </summary>
        public EfaLoader LoadItem(string templateFileName, string materialFileName, Transform parent, bool async, Action<EfaLoader> onLoaded)
        {
            var template = new EfaLoader(templateFileName);
            if (parent == null)
                parent = transform;
            if (async)
                StartCoroutine(LoadItemLater(template, materialFileName, parent, onLoaded));
            else
                LoadItem(template, materialFileName, parent, onLoaded);
            return template;
        }

        private IEnumerator LoadItemLater(EfaLoader template, string materialFileName, Transform parent, Action<EfaLoader> onLoaded)
        {
            yield return null;
            LoadItem(template, materialFileName, parent, onLoaded);
        }

        private void LoadItem(EfaLoader template, string materialFileName, Transform parent, Action<EfaLoader> onLoaded)
        {
            if (!template.Load(parent, true, null))
                return;
            if (materialFileName != null)
            {
                var material = new EfaLoader(materialFileName);
                if (material.Load(null, false, null))
                {
                    foreach (var texture in material.DecompressedTextures)
                        template.DecompressedTextures[texture.Key] = texture.Value;
                }
            }
            if (onLoaded != null)
                onLoaded(template);
        }

        /// <summary>
        /// Reads an item described by properties decoded from JSON: "template" and "material"
        /// name its packages, as the asset table's package file names do.
        /// </summary>
        public EfaLoader LoadFromProperties(string type, Hashtable properties, Action<EfaLoader> onLoaded)
        {
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, "LoadFromProperties {0}", type);
            return LoadItem(properties["template"] as string, properties["material"] as string, null, false, onLoaded);
        }

        /// <summary>
        /// Wears a loaded item: its skins are bound to this character's bones, its renderers take
        /// the textures named after them, and it is removed again by RemoveAllItems.
        /// </summary>
        public void Apply(EfaLoader efa)
        {
            Bind(efa);
            if (efa.DecompressedTextures != null)
            {
                foreach (var renderer in efa.EfaGameObject.GetComponentsInChildren<Renderer>(true))
                {
                    Texture2D texture;
                    if (efa.DecompressedTextures.TryGetValue(renderer.name, out texture))
                        renderer.material.mainTexture = texture;
                }
            }
            items.Add(efa);
        }

        public void RemoveAllItems()
        {
            foreach (var item in items)
            {
                if (item.EfaGameObject != null)
                    Destroy(item.EfaGameObject);
            }
            items.Clear();
        }

        private void Bind(EfaLoader efa)
        {
            foreach (var fobLoader in efa.FobLoaders)
            {
                foreach (var block in fobLoader.BlockList)
                {
                    var skin = block as SkinBindingBlock;
                    if (skin == null)
                        continue;
                    Transform node = FindNode(efa.EfaGameObject.transform, skin.m_resourceName);
                    if (node == null)
                        continue;
                    var bind = node.gameObject.AddComponent<SkinBindComponent>();
                    bind.Bind(skin, this);
                }
            }
        }

        /// <summary>
        /// The node of that name in this character's body, or null.
        /// </summary>
        public Transform FindBone(string boneName)
        {
            return body == null || body.EfaGameObject == null ? null : FindNode(body.EfaGameObject.transform, boneName);
        }

        private static Transform FindNode(Transform parent, string name)
        {
            if (parent.name == name)
                return parent;
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = FindNode(parent.GetChild(i), name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void SetCharacterLayer(int layer)
        {
            SetLayer(transform, layer);
        }

        private static void SetLayer(Transform node, int layer)
        {
            node.gameObject.layer = layer;
            for (int i = 0; i < node.childCount; i++)
                SetLayer(node.GetChild(i), layer);
        }

        /// <summary>
        /// Adds the package's clips to this character's Animation under their own names.
        /// </summary>
        public void AddAnimation(EfaLoader efa)
        {
            foreach (var clip in efa.AnimationClips)
                animation.AddClip(clip, clip.name);
        }

        /// <summary>
        /// Plays the package's clips (added by AddAnimation) on the layer. When a clip ends, its
        /// event hands an AnimationFSM holding efa to onFinished.
        /// </summary>
        public void ApplyAnimation(EfaLoader efa, AnimLayers layer, Action<AnimationEvent> onFinished = null)
        {
            foreach (var clip in efa.AnimationClips)
            {
                var fsm = ScriptableObject.CreateInstance<AnimationFSM>();
                fsm.theObject = efa;
                fsm.EndAction = onFinished;

                var events = new List<AnimationEvent>(clip.events);
                events.RemoveAll(e => e.functionName == AnimationEndFunctionName);
                events.Add(new AnimationEvent { functionName = AnimationEndFunctionName, time = clip.length, objectReferenceParameter = fsm });
                clip.events = events.ToArray();

                AnimationState state = animation[clip.name];
                state.layer = (int)layer;
                animation.Play(clip.name);
            }
        }

        private void OnAnimationEnd(AnimationEvent evt)
        {
            var fsm = evt.objectReferenceParameter as AnimationFSM;
            if (fsm != null && fsm.EndAction != null)
                fsm.EndAction(evt);
        }

        /// <summary>
        /// Plays the head animation that just ended again.
        /// </summary>
        public void LoopHeadAnimationCallback(AnimationEvent evt)
        {
            ApplyAnimation(((AnimationFSM)evt.objectReferenceParameter).theObject, AnimLayers.Head, LoopHeadAnimationCallback);
        }

        /// <summary>
        /// Plays idle on the body again, which need not be the animation that just ended.
        /// </summary>
        public void LoopBodyAnimationCallback(AnimationEvent evt)
        {
            ApplyAnimation(idle, AnimLayers.ExceptHead, LoopBodyAnimationCallback);
        }

        /// <summary>
        /// World bounds of the head node and everything under it.
        /// </summary>
        public Bounds FaceBounds()
        {
            Transform head = FindBone(HeadBoneName);
            return NodeBounds(head != null ? head : transform);
        }

        /// <summary>
        /// World bounds of the whole character.
        /// </summary>
        public Bounds FullBodyBounds()
        {
            return NodeBounds(transform);
        }

        private static Bounds NodeBounds(Transform root)
        {
            var bounds = new Bounds(root.position, Vector3.zero);
            foreach (var node in root.GetComponentsInChildren<Transform>(true))
                bounds.Encapsulate(node.position);
            foreach (var renderer in root.GetComponentsInChildren<Renderer>(true))
                bounds.Encapsulate(renderer.bounds);
            return bounds;
        }
    }
}
