// Stand-in for Unity's Instantiate: clones a hierarchy and points serialized references that lead
// into the original hierarchy at their clones. Own plain code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original is GameObject go) return (T)(Object)CloneTree(go, parent, worldPositionStays);
            if (original is Component c)
            {
                var copy = CloneTree(c.gameObject, parent, worldPositionStays);
                int index = c.gameObject.components.IndexOf(c);
                return (T)(Object)copy.components[index];
            }
            var so = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>();
            CopyFields(original, so, map);
            so.name = original.name + "(Clone)";
            return (T)so;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool building = PlayerLoop.Building;
            PlayerLoop.Building = true; // no messages until the whole copy is wired
            var root = MakeObjects(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && pair.Value is Component to) CopyFields(from, to, map);
            root.transform.localPosition = original.transform.localPosition;
            root.transform.localRotation = original.transform.localRotation;
            root.transform.localScale = original.transform.localScale;
            PlayerLoop.Building = building;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (!building && root.inScene && root.activeInHierarchy) PlayerLoop.ActiveChanged(root, false);
            return root;
        }

        private static GameObject MakeObjects(GameObject original, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name);
            go.tag = original.tag;
            go.layer = original.layer;
            if (!original.activeSelf) go.SetActive(false);
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            var t = (RectTransform)original.transform; var nt = (RectTransform)go.transform;
            nt.sizeDelta = t.sizeDelta; nt.pivot = t.pivot; nt.anchorMin = t.anchorMin; nt.anchorMax = t.anchorMax;
            foreach (var child in original.transform.children)
            {
                var cc = MakeObjects(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            return go;
        }

        private static readonly HashSet<string> skip = new HashSet<string> { "awoken", "started", "onEnableSent", "coroutines", "destroyed", "_gameObject" };

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (skip.Contains(f.Name) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !engine) continue;
                    bool serialized = engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        internal static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value; // outside the cloned hierarchy: kept as is
            // Delegates are copied here, with targets inside the clone pointed at their copies.
            // Unity does not serialize delegate fields, so its clones keep whatever the field
            // initializer gives.
            if (value is Delegate d)
            {
                var parts = d.GetInvocationList().Select(p =>
                    p.Target != null && map.TryGetValue(p.Target, out var t) ? Delegate.CreateDelegate(p.GetType(), t, p.Method) : p).ToArray();
                return Delegate.Combine(parts);
            }
            var type = value.GetType();
            if (type.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(Remap(src.GetValue(i), map), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            bool serializable = type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly;
            // Types from System namespaces, such as Dictionary or HashSet, are shared with the
            // original here. Unity does not serialize them, so a real clone gets its own
            // field-initializer value instead.
            if (!serializable || type.Namespace != null && type.Namespace.StartsWith("System")) return value;
            var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            if (!type.IsValueType) map[value] = copy;
            foreach (var f in AllFields(type)) f.SetValue(copy, Remap(f.GetValue(value), map));
            return copy;
        }

        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
