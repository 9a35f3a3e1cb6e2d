// Stand-in for the Unity engine's Instantiate: copies a GameObject tree's serialized fields, remapping references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so) return CloneAsset(so);
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position ?? source.transform.position;
            clone.transform.localRotation = rotation ?? source.transform.rotation;
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) ((Component)pair.Value).OnCloned(from);
            if (clone.activeInHierarchy)
                foreach (var t in clone.transform.SelfAndDescendants().ToList())
                    if (t.gameObject.activeInHierarchy) t.gameObject.Activated();
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, !source.activeSelf) { tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = go.transform;
            Transform t = go.transform;
            if (parent != null) { t.parent = parent; }
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children.ToList()) CloneTree(child.gameObject, t, map);
            return go;
        }

        static ScriptableObject CloneAsset(ScriptableObject source)
        {
            var copy = ScriptableObject.CreateInstance(source.GetType());
            CopyFields(source, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = source.name + "(Clone)";
            return copy;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || !Copies(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        // What the engine serializes: plain values, engine objects, arrays and lists, and the game's [Serializable] classes.
        static bool Copies(Type type)
        {
            if (type.IsArray) return Copies(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Copies(type.GetGenericArguments()[0]);
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System"));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (type.IsValueType) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            if (Copies(type))
            {
                // Unity serializes a plain [Serializable] class field by value, so two fields
                // sharing one instance come out as two separate copies. This stub keeps the
                // sharing, because each original object is mapped to a single copy.
                if (map.TryGetValue(value, out var done)) return done;
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, f.IsNotSerialized || !Copies(f.FieldType) ? f.GetValue(value) : Remap(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }
}
