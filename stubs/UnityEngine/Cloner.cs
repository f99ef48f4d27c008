// Stand-in for the Unity engine's Instantiate: copies an object tree and its components' fields.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Fields of the game's own types are copied as Unity serializes them (public or
        // [SerializeField], not [NonSerialized]); the engine's and plug-ins' stand-ins keep their
        // state in plain fields, so all of theirs are copied.
        sealed class FieldPlan
        {
            public FieldInfo field;
            public bool copyAll;
        }

        static readonly ConcurrentDictionary<Type, FieldPlan[]> plans = new ConcurrentDictionary<Type, FieldPlan[]>();

        public static Object Clone(Object original, Transform parent)
        {
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component != null)
                go = component.gameObject;
            if (go == null)
                return CopyAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            World world = Engine.World;
            world.BeginDefer();
            try
            {
                GameObject root = CopyTree(go, parent, map);
                root.name = go.name + "(Clone)";
                root.transform.CopyPose(go.transform, parent == null);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    Component source = pair.Key as Component;
                    if (source != null && !(source is Transform))
                        CopyFields(source, pair.Value, map);
                }
                return component != null ? map[component] : root;
            }
            finally
            {
                world.EndDefer();
            }
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.placeholder = source.placeholder;
            clone.activeSelfValue = source.activeSelfValue;
            map[source] = clone;
            map[source.transform] = clone.transform;
            if (parent != null)
                clone.transform.SetParent(parent, false);
            clone.transform.CopyPose(source.transform, false);
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform)
                    continue;
                Component copy = clone.Attach(c.GetType());
                Behaviour behaviour = c as Behaviour;
                if (behaviour != null)
                    ((Behaviour)copy).SetEnabledSilently(behaviour.enabled);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
                CopyTree(child.gameObject, clone.transform, map);
            return clone;
        }

        static FieldPlan[] PlanFor(Type type)
        {
            return plans.GetOrAdd(type, t =>
            {
                List<FieldPlan> list = new List<FieldPlan>();
                for (Type level = t; level != null && level != typeof(MonoBehaviour) && level != typeof(Behaviour) && level != typeof(Component) && level != typeof(Object); level = level.BaseType)
                {
                    bool copyAll = IsStandIn(level);
                    foreach (FieldInfo f in level.GetFields(DeclaredFields))
                    {
                        if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true))
                            continue;
                        if (!copyAll && (f.IsInitOnly || !(f.IsPublic || HasAttribute(f, "SerializeField"))))
                            continue;
                        list.Add(new FieldPlan { field = f, copyAll = copyAll });
                    }
                }
                return list.ToArray();
            });
        }

        static bool IsStandIn(Type type)
        {
            string assembly = type.Assembly.GetName().Name;
            return assembly == "UnityEngine" || assembly == "Assembly-CSharp-firstpass";
        }

        internal static bool HasAttribute(MemberInfo member, string name)
        {
            foreach (object a in member.GetCustomAttributes(true))
            {
                string typeName = a.GetType().Name;
                if (typeName == name || typeName == name + "Attribute")
                    return true;
            }
            return false;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldPlan plan in PlanFor(source.GetType()))
            {
                object value = plan.field.GetValue(source);
                object copy;
                if (plan.copyAll)
                    copy = Remap(value, map);
                else if (!TryCopySerialized(value, plan.field.FieldType, map, 0, out copy))
                    continue;
                plan.field.SetValue(target, copy);
            }
        }

        // References into the copied tree point at the copies; arrays and lists are new ones.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value != null && IsList(value.GetType()))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return CopyCollection(value);
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool TryCopySerialized(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            // A value reached at depth 8 or more (the component's own field is depth 0) is refused
            // and not copied, a lower cut-off than the serialization depth limit of 10 in Unity.
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || depth > 7)
                return false;
            // A null reference is copied as null, while Unity's serializer gives a fresh instance
            // for a null field of a [Serializable] class and an empty array or list for a null
            // one.
            if (value == null)
                return !type.IsValueType;
            if (value is Object)
            {
                copy = Remap(value, map);
                return true;
            }
            if (type.IsValueType || value is string || type.IsEnum)
            {
                copy = value;
                return true;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                    return false;
                Type element = array.GetType().GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                // Each element recurses one level deeper, and one refused element refuses the
                // whole array. An array or list whose elements are arrays or lists is copied here,
                // though Unity's serializer skips such nesting.
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (!TryCopySerialized(array.GetValue(i), element, map, depth + 1, out item))
                        return false;
                    result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            Type actual = value.GetType();
            if (IsList(actual))
            {
                Type element = actual.GetGenericArguments()[0];
                IList result = (IList)Activator.CreateInstance(actual);
                foreach (object item in (IList)value)
                {
                    object itemCopy;
                    if (!TryCopySerialized(item, element, map, depth + 1, out itemCopy))
                        return false;
                    result.Add(itemCopy);
                }
                copy = result;
                return true;
            }
            if (!actual.IsDefined(typeof(SerializableAttribute), false) || actual.IsAbstract)
                return false;
            // The copy takes the value's runtime type, so a derived instance stays derived, while
            // Unity's serializer without SerializeReference keeps only the field's declared type.
            object instance = New(actual);
            foreach (FieldInfo f in AllFields(actual))
            {
                if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), true))
                    continue;
                if (!(f.IsPublic || HasAttribute(f, "SerializeField")))
                    continue;
                object fieldCopy;
                if (TryCopySerialized(f.GetValue(value), f.FieldType, map, depth + 1, out fieldCopy))
                    f.SetValue(instance, fieldCopy);
            }
            copy = instance;
            return true;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type level = type; level != null && level != typeof(object); level = level.BaseType)
            {
                foreach (FieldInfo f in level.GetFields(DeclaredFields))
                    yield return f;
            }
        }

        static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        // A material, texture or other asset: a new object of the same type with the same state.
        static Object CopyAsset(Object original)
        {
            // Every field, private and readonly ones included, is copied. Arrays, List, Dictionary
            // and HashSet get shallow copies, while any other nested object stays shared with the
            // original, unlike Unity's Instantiate of a ScriptableObject, which gives the copy its
            // own serialized data.
            Type type = original.GetType();
            Object copy = (Object)New(type);
            for (Type level = type; level != null && level != typeof(Object); level = level.BaseType)
            {
                foreach (FieldInfo f in level.GetFields(DeclaredFields))
                {
                    if (f.IsLiteral)
                        continue;
                    f.SetValue(copy, CopyCollection(f.GetValue(original)));
                }
            }
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            return copy;
        }

        static object CopyCollection(object value)
        {
            Array array = value as Array;
            if (array != null)
                return array.Clone();
            if (value != null && value.GetType().IsGenericType)
            {
                Type definition = value.GetType().GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(HashSet<>))
                    return Activator.CreateInstance(value.GetType(), value);
            }
            return value;
        }
    }
}
