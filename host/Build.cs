// The few helpers every scene builder uses: make an object, add a component, set a serialized
// field (private ones too), wire a UI event, make placeholder art and prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Static helpers shared by every scene builder; each returns what it made or changed, so calls
    /// can be nested, as with Set inside Set for the shop items.
    /// </summary>
    public static class Build
    {
        /// <summary>A new object under parent (null: a scene root) at anchored x,y with the given size.</summary>
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            var go = new GameObject(name);
            // SetParent with false keeps local values, so the anchored position and size set below
            // are relative to the parent; with no parent the object stays a scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            // The cast needs the new object's transform to be a RectTransform; position and size
            // are written through it for every built object, UI or not.
            var rt = (RectTransform)go.transform;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();
        /// <summary>
        /// Both overloads return the added component rather than the object; this one makes the
        /// object through Obj first.
        /// </summary>
        public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float w = 100, float h = 100) where T : Component
            => Obj(name, parent, x, y, w, h).AddComponent<T>();

        /// <summary>Sets a field or property by name, private ones and those of base classes too, as a saved scene does.</summary>
        public static T Set<T>(T target, string member, object value)
        {
            // Walks from the runtime type up through its bases; DeclaredOnly makes each step look
            // only at its own members, so a private field of a base class is still found, and a
            // member on the derived type wins over a base one with the same name.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(member, all);
                // At each level a field is tried before a property; a property without a setter is
                // passed over and the search goes on to the base type.
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return target; }
                var p = t.GetProperty(member, all);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return target; }
            }
            // No level matched: the exception names the runtime type, not the declared T.
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>
        /// Looks members up in the same order as Set and returns the first one found as an object,
        /// so callers must cast the result.
        /// </summary>
        public static object Get(object target, string member)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(member, all);
                if (f != null) return f.GetValue(target);
                var p = t.GetProperty(member, all);
                if (p != null) return p.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        private static object Convert(object value, Type type)
        {
            // Null and values already of the member's type pass through unchanged, so an array
            // given for a field of that same array type is stored itself, not a copy.
            if (value == null || type.IsInstanceOfType(value)) return value;
            // Any other sequence for an array field is copied into a new array of the element
            // type, e.g. a list of three parts set into an array field becomes a three-element
            // array.
            if (type.IsArray && value is System.Collections.IEnumerable items)
            {
                var list = items.Cast<object>().ToList();
                var arr = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
                return arr;
            }
            // For a List<T> field a new list is made and filled in order, so an array such as
            // slots.ToArray() given for a List field is copied element by element.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is System.Collections.IEnumerable seq)
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in seq) list.Add(item);
                return list;
            }
            // Enum fields also accept a plain int; enum values themselves already pass the first
            // check.
            if (type.IsEnum && value is int e) return Enum.ToObject(type, e);
            // Everything else goes through ChangeType, which needs IConvertible; e.g. an int given
            // for a float field becomes the same number as a float.
            return System.Convert.ChangeType(value, type);
        }

        public static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text, float w = 200, float h = 40)
        {
            var t = Add<TextMeshProUGUI>(name, parent, x, y, w, h);
            t.text = text;
            return t;
        }

        public static Button Button(string name, Transform parent, float x, float y, UnityAction action = null, float w = 160, float h = 60)
        {
            var go = Obj(name, parent, x, y, w, h);
            // The button's image is blank art named after the button, so the text dump shows each
            // button by that name.
            go.AddComponent<Image>().sprite = Art(name);
            var b = go.AddComponent<Button>();
            // With a null action the button gets no listener here.
            if (action != null) b.onClick.AddPersistentListener(action);
            return b;
        }

        /// <summary>Blank placeholder art named after what it shows.</summary>
        public static Sprite Art(string name, int width = 100, int height = 100)
        {
            // The sprite covers the whole texture with its pivot at the centre, so Dump prints no
            // slice rect for it; texture and sprite both carry the name.
            var sprite = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            // Each call makes a fresh instance; two calls with the same name give two separate
            // objects.
            var so = ScriptableObject.CreateInstance<T>();
            so.name = name;
            return so;
        }

        /// <summary>
        /// Only the name is set on these bare objects.
        /// </summary>
        public static AudioClip Clip(string name) => new AudioClip { name = name };
        public static Material Material(string name) => new Material { name = name };

        /// <summary>A prefab: made outside the scene, so it gets no messages.</summary>
        public static GameObject Prefab(string name, float w = 100, float h = 100)
        {
            // Made at the origin with no parent, then passed to PlayerLoop.MakeAsset; callers add
            // components and children after this returns.
            var go = Obj(name, null, 0, 0, w, h);
            PlayerLoop.MakeAsset(go);
            return go;
        }
    }
}
