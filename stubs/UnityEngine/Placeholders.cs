// Stand-in for the Unity engine's assets: the blank placeholders given for assets that do not ship.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // A prefab is a GameObject named after the path's last segment carrying the MonoBehaviour of
    // that class name (from any loaded assembly), with a blank child (and its component) for each
    // public Component or GameObject field, and empty arrays, lists and strings as Unity would
    // deserialize them. A texture, sound or other asset is an empty object of the type asked for.
    internal static class Placeholders
    {
        const int MaxDepth = 3;

        static readonly ConcurrentDictionary<string, Type> behaviourTypes = new ConcurrentDictionary<string, Type>();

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
                Component found = prefab.GetComponent(type);
                if (found == null && !type.IsAbstract)
                {
                    found = prefab.AddComponent(type);
                    Fill(found, prefab, new HashSet<Type> { type }, 0);
                }
                return found;
            }
            return MakeAsset(name, type);
        }

        static GameObject MakePrefab(string name)
        {
            GameObject prefab = new GameObject(name, true);
            Type type = FindBehaviourType(name);
            if (type != null)
            {
                Component c = prefab.AddComponent(type);
                Fill(c, prefab, new HashSet<Type> { type }, 0);
            }
            return prefab;
        }

        static void Fill(Component component, GameObject owner, HashSet<Type> path, int depth)
        {
            foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true) || IsStandIn(f.DeclaringType))
                    continue;
                if (f.GetValue(component) != null)
                    continue;
                Type type = f.FieldType;
                object value = null;
                if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                {
                    GameObject child = new GameObject(f.Name, true);
                    child.transform.SetParent(owner.transform, false);
                    if (type == typeof(GameObject))
                        value = child;
                    else if (type == typeof(Transform))
                        value = child.transform;
                    else
                    {
                        Component c = child.AddComponent(type);
                        if (!IsStandIn(type) && depth < MaxDepth && path.Add(type))
                        {
                            Fill(c, child, path, depth + 1);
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
                if (value != null)
                    f.SetValue(component, value);
            }
        }

        static bool IsStandIn(Type type)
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

        // An empty object of the type (or, for an abstract type, of its first concrete subclass).
        static Object MakeAsset(string name, Type type)
        {
            Type concrete = type;
            if (type.IsAbstract)
            {
                concrete = null;
                foreach (Type t in TypesOf(type.Assembly))
                {
                    if (t != null && !t.IsAbstract && type.IsAssignableFrom(t) && (concrete == null || t.Name.Length < concrete.Name.Length))
                        concrete = t;
                }
                if (concrete == null)
                    return null;
            }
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
