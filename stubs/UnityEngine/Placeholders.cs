// Stand-in for the Unity engine's assets: the blank placeholders given for assets that do not ship.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // A prefab is a GameObject named after the path's last segment carrying the MonoBehaviour of that
    // class name (from any loaded assembly), with a blank child (and its component, of its concrete
    // kind where an engine or plug-in class is abstract) for each public Component or GameObject field
    // (a blank prefab asset, not a child, for a field named "...Prefab"), a blank asset for each
    // public field of another engine object type (a ScriptableObject, texture, material, sound), a
    // filled instance for each [Serializable] plain-class field, and empty arrays, lists and strings
    // as Unity would deserialize them (an array the class sizes itself gets each entry filled); the engine's and plug-ins' components get a blank asset for
    // each asset they serialize (a sprite's atlas, the atlas's material, a texture) and a blank child
    // for each part of their own tree they link (a progress bar's thumb). A texture, sound or other
    // asset is an empty object of the type asked for. The placeholder and its copies answer the
    // lookups its prefab would: a child found by name is a blank child of that name, a concrete
    // component asked of it a blank one.
    internal static class Placeholders
    {
        const int MaxDepth = 3;

        static readonly ConcurrentDictionary<string, Type> behaviourTypes = new ConcurrentDictionary<string, Type>();

        // Children the game's code picks out by name from all of a behaviour's descendants rather
        // than through FindChild, so no lookup can answer for them: TileGroupView's land "Sign"
        // (src/TileGroupView.cs:129).
        static readonly Dictionary<string, string[]> namedChildren = new Dictionary<string, string[]>
        {
            { "TileGroupView", new[] { "Sign" } }
        };

        // Touch colliders the game's code picks out by name ("Touch") from all of a prefab's
        // descendants (GetTouchColliders, src/StructureViewExtensions.cs:81), so no lookup can answer
        // for them, by prefab, with their box on the layer the rig's raycaster hits: the tile
        // group's land art, its ten by ten tiles from the corner where TileGroupView puts the art
        // (src/TileGroupView.cs:168).
        static readonly Dictionary<string, KeyValuePair<string, Bounds>> touchColliders = new Dictionary<string, KeyValuePair<string, Bounds>>
        {
            { "TileGroupPrefab", new KeyValuePair<string, Bounds>("Art/Touch", new Bounds(new Vector3(5f, 0f, 5f), new Vector3(10f, 0f, 10f))) }
        };

        // Arrays and lists the prefab's inspector sizes and the game's code indexes without a
        // length check, by class: the University panels' three requirement rows and three bonus
        // buttons (src/UniversityElementView.cs:122, src/UniversityStructureBoostPanelView.cs:104).
        static readonly Dictionary<string, int> inspectorSizes = new Dictionary<string, int>
        {
            { "UniversityElementView", 3 }, { "UniversityStructureBoostPanelView", 3 }
        };

        public static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == null)
                type = typeof(Object);
            bool component = typeof(Component).IsAssignableFrom(type);
            if (type == typeof(Object) || type == typeof(GameObject) || component)
            {
                GameObject prefab = MakePrefab(name);
                if (!component)
                    return prefab;
                Component found = prefab.FindComponent(type);
                if (found == null && !type.IsAbstract)
                    found = AddBlank(prefab, type);
                return found;
            }
            return MakeAsset(name, type);
        }

        static GameObject MakePrefab(string name)
        {
            GameObject prefab = NewPrefab(name);
            Type type = FindBehaviourType(name);
            if (type != null)
                AddBlank(prefab, type);
            return prefab;
        }

        // A blank prefab asset, holding the touch colliders its prefab would.
        static GameObject NewPrefab(string name)
        {
            GameObject prefab = NewObject(name, true);
            KeyValuePair<string, Bounds> touch;
            if (touchColliders.TryGetValue(name, out touch))
            {
                BoxCollider box = prefab.transform.FindChild(touch.Key).gameObject.AddComponent<BoxCollider>();
                box.center = touch.Value.center;
                box.size = touch.Value.size;
            }
            return prefab;
        }

        static GameObject NewObject(string name, bool asset)
        {
            GameObject go = new GameObject(name, asset);
            go.placeholder = true;
            return go;
        }

        // A blank child of that name under a placeholder.
        internal static Transform AddChild(Transform parent, string name)
        {
            GameObject child = NewObject(name, parent.gameObject.isAsset);
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        // Whether a placeholder answers a lookup of the type with a blank component.
        internal static bool CanBlank(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(Transform);
        }

        // A blank component of the type, filled before it wakes.
        internal static Component AddBlank(GameObject owner, Type type)
        {
            World world = Engine.World;
            world.BeginDefer();
            try
            {
                Component c = owner.AddComponent(type);
                Fill(c, owner, new HashSet<Type> { type }, 0);
                string[] names;
                if (namedChildren.TryGetValue(type.Name, out names))
                {
                    foreach (string name in names)
                        AddChild(owner.transform, name);
                }
                return c;
            }
            finally
            {
                world.EndDefer();
            }
        }

        static void Fill(object target, GameObject owner, HashSet<Type> path, int depth)
        {
            if (IsStandIn(target.GetType()))
            {
                FillAssets(target, owner);
                return;
            }
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true) || IsStandIn(f.DeclaringType))
                    continue;
                object current = f.GetValue(target);
                bool list = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                int size;
                if (current == null && (f.FieldType.IsArray || list) && inspectorSizes.TryGetValue(target.GetType().Name, out size))
                {
                    // Each entry is a blank in a holder child named after the field, as the
                    // prefab's entries sit in slots of their own.
                    Type element = list ? f.FieldType.GetGenericArguments()[0] : f.FieldType.GetElementType();
                    GameObject holder = AddChild(owner.transform, f.Name).gameObject;
                    Array entries = Array.CreateInstance(element, size);
                    for (int i = 0; i < size; i++)
                        entries.SetValue(Blank(element, f.Name + i, holder, path, depth), i);
                    f.SetValue(target, list ? Activator.CreateInstance(f.FieldType, entries) : entries);
                }
                else if (current == null)
                {
                    object value = Blank(f.FieldType, f.Name, owner, path, depth);
                    if (value != null)
                        f.SetValue(target, value);
                }
                else if (current is Array && f.FieldType.GetArrayRank() == 1)
                {
                    // An array the class sizes itself holds what the prefab gives each entry: a
                    // blank child named after the field and index, a filled instance.
                    Array entries = (Array)current;
                    for (int i = 0; i < entries.Length; i++)
                    {
                        if (entries.GetValue(i) == null)
                            entries.SetValue(Blank(f.FieldType.GetElementType(), f.Name + i, owner, path, depth), i);
                    }
                }
            }
        }

        // The blank value of a field or array entry of the type.
        static object Blank(Type type, string name, GameObject owner, HashSet<Type> path, int depth)
        {
            object value = null;
            // An engine or plug-in component class left abstract is held as its concrete kind.
            if (typeof(Component).IsAssignableFrom(type) && type.IsAbstract && IsStandIn(type))
                type = Concrete(type) ?? type;
            if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
            {
                // A field named as a prefab holds a prefab asset, which the code copies.
                Transform child = name.EndsWith("Prefab", StringComparison.Ordinal) ? NewPrefab(name).transform : AddChild(owner.transform, name);
                if (type == typeof(GameObject))
                    value = child.gameObject;
                else if (type == typeof(Transform))
                    value = child;
                else
                {
                    Component c = child.gameObject.AddComponent(type);
                    if (IsStandIn(type))
                        FillAssets(c, child.gameObject);
                    else if (depth < MaxDepth && path.Add(type))
                    {
                        Fill(c, child.gameObject, path, depth + 1);
                        path.Remove(type);
                    }
                    value = c;
                }
            }
            else if (type.IsArray && type.GetArrayRank() == 1)
                value = Array.CreateInstance(type.GetElementType(), 0);
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                value = Activator.CreateInstance(type);
            else if (type == typeof(string))
                value = "";
            else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
                value = MakeAsset(name, type);
            else if (IsPlainSerializable(type) && depth < MaxDepth && path.Add(type))
            {
                value = New(type);
                Fill(value, owner, path, depth + 1);
                path.Remove(type);
            }
            return value;
        }

        // A class Unity deserializes into a field: [Serializable], not an engine object, from the
        // game, its plug-ins or the engine.
        static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && !typeof(Object).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && Rank(type.Assembly) < 3;
        }

        // The assets a stand-in component serializes ([SerializeField] references to engine
        // objects) as blank ones: an atlas prefab (with its blank material), a material, a texture;
        // and a blank child for each public Transform field, the part of its own tree the widget
        // links (a progress bar's thumb).
        static void FillAssets(object target, GameObject owner)
        {
            for (Type level = target.GetType(); level != null && IsStandIn(level); level = level.BaseType)
            {
                foreach (FieldInfo f in level.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType == typeof(Transform) && f.GetValue(target) == null && !f.IsDefined(typeof(NonSerializedAttribute), true))
                        f.SetValue(target, AddChild(owner.transform, f.Name));
                }
                foreach (FieldInfo f in level.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(target) != null || !Cloner.HasAttribute(f, "SerializeField"))
                        continue;
                    if (CanBlank(f.FieldType))
                        f.SetValue(target, AddBlank(NewObject(f.Name, true), f.FieldType));
                    else if (!typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(GameObject))
                        f.SetValue(target, MakeAsset(f.Name, f.FieldType));
                }
            }
        }

        internal static bool IsStandIn(Type type)
        {
            string assembly = type.Assembly.GetName().Name;
            return assembly == "UnityEngine" || assembly == "Assembly-CSharp-firstpass";
        }

        // The MonoBehaviour class of that name, the game's own assembly first.
        static Type FindBehaviourType(string name)
        {
            Type found;
            if (behaviourTypes.TryGetValue(name, out found))
                return found;
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            assemblies.Sort((a, b) => Rank(a).CompareTo(Rank(b)));
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in TypesOf(assembly))
                {
                    if (type != null && type.Name == name && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
                    {
                        behaviourTypes[name] = type;
                        return type;
                    }
                }
            }
            return null;
        }

        static int Rank(Assembly assembly)
        {
            string name = assembly.GetName().Name;
            return name == "Assembly-CSharp" ? 0 : name == "Assembly-CSharp-firstpass" ? 1 : name == "UnityEngine" ? 2 : 3;
        }

        static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            if (assembly.IsDynamic)
                return new Type[0];
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        // The first concrete subclass of an abstract type, from its own assembly.
        static Type Concrete(Type type)
        {
            Type concrete = null;
            foreach (Type t in TypesOf(type.Assembly))
            {
                if (t != null && !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t) && (concrete == null || t.Name.Length < concrete.Name.Length))
                    concrete = t;
            }
            return concrete;
        }

        // An empty object of the type (or, for an abstract type, of its first concrete subclass).
        static Object MakeAsset(string name, Type type)
        {
            Type concrete = type.IsAbstract ? Concrete(type) : type;
            if (concrete == null)
                return null;
            Object asset = New(concrete) as Object;
            if (asset != null)
                asset.name = name;
            return asset;
        }

        static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
            }
            ConstructorInfo best = null;
            foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (best == null || ctor.GetParameters().Length < best.GetParameters().Length)
                    best = ctor;
            }
            if (best != null)
            {
                ParameterInfo[] parameters = best.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < args.Length; i++)
                    args[i] = parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
                try
                {
                    return best.Invoke(args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
