// Stand-in for the Unity engine (UnityEngine): GameObject, with the blank placeholders that stand for prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        bool _activeSelf = true;

        /// <summary>A blank object standing for a prefab: it answers GetComponent&lt;T&gt; by adding T.</summary>
        public bool IsPlaceholder { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here; Unity gives a plain Transform unless a
            // RectTransform is asked for.
            components.Add(new RectTransform { gameObject = this });
            EngineLoop.roots.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var root in EngineLoop.roots.ToList())
            {
                if (!root.activeInHierarchy || root.name != parts[0]) continue;
                var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            foreach (var go in EngineLoop.AllObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            // The name is copied once; in Unity a component's name always reads its GameObject's
            // current name.
            c.name = name;
            c.gameObject = this;
            components.Add(c);
            if (IsPlaceholder) Placeholders.FillFields(c);
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(type.IsInstanceOfType);
            // A placeholder adds a missing component on request; Unity's GetComponent returns null
            // instead.
            if (found == null && IsPlaceholder && Placeholders.Concrete(this, type) is Type concrete) found = AddComponent(concrete);
            return found;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
            if (found == null && IsPlaceholder && Placeholders.CanAdd(typeof(T))) return GetComponent<T>();
            return found;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.components.OfType<T>());
            foreach (var child in t.children.ToList()) Collect(child, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                // Inactive objects are searched too; Unity's GetComponentInParent skips them
                // unless includeInactive is set.
                var found = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Copies the hierarchy as Unity's Instantiate does: fields that point inside it point into the copy.</summary>
        internal static GameObject CloneHierarchy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CopyObjects(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            if (parent == null) EngineLoop.roots.Add(clone);
            else clone.transform.SetParent(parent, false);
            var t = original.transform;
            clone.transform.localPosition = t.localPosition;
            clone.transform.localRotation = t.localRotation;
            clone.transform.localScale = t.localScale;
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) EngineLoop.Added(c);
            return clone;
        }

        static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { IsPlaceholder = original.IsPlaceholder, tag = original.tag, _activeSelf = original._activeSelf };
            EngineLoop.roots.Remove(copy);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1))
            {
                // MemberwiseClone leaves other reference fields, such as lists of plain values or
                // nested classes, shared with the original; Unity's Instantiate gives the copy its
                // own serialized data.
                var cc = (Component)c.MemberwiseCloneInternal();
                cc.gameObject = copy;
                cc.destroyed = false;
                if (cc is MonoBehaviour mb) EngineLoop.ResetState(mb);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in original.transform.children.ToList())
            {
                var childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.parentInternal = copy.transform;
                copy.transform.children.Add(childCopy.transform);
                var ct = child.transform;
                // Child copies take local position and scale but no local rotation; Unity's
                // Instantiate keeps each child's local rotation.
                childCopy.transform.localPosition = ct.localPosition;
                childCopy.transform.localScale = ct.localScale;
            }
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var m)) f.SetValue(c, m);
                    else if (v is IList list && !(v is Array) && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var em) ? em : e);
                        f.SetValue(c, copy);
                    }
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var copy = Array.CreateInstance(f.FieldType.GetElementType(), arr.Length);
                        for (int i = 0; i < arr.Length; i++)
                        {
                            var e = arr.GetValue(i);
                            copy.SetValue(e is Object eo && map.TryGetValue(eo, out var em) ? em : e, i);
                        }
                        f.SetValue(c, copy);
                    }
                }
        }
    }

    /// <summary>Blank prefabs: a component added to a placeholder gets blank children for its empty serialized fields.</summary>
    public static partial class Placeholders
    {
        static Dictionary<string, string> _layouts;

        /// <summary>The file that names the elements of the serialized lists the code indexes ("Type.Field = count" or "= Type, Type"),
        /// and the children a prefab holds ("Type.Children = Type, Type").</summary>
        public static string LayoutsPath { get; set; }

        /// <summary>
        /// Unity has no such class; there a prefab's children and references come already
        /// serialized.
        /// </summary>
        public static GameObject Create(string name)
        {
            return new GameObject(name) { IsPlaceholder = true };
        }

        internal static bool CanAdd(Type type) => typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform) && type != typeof(RectTransform);

        static Dictionary<string, string> Layouts
        {
            get
            {
                if (_layouts != null) return _layouts;
                _layouts = new Dictionary<string, string>();
                if (LayoutsPath != null && File.Exists(LayoutsPath))
                    foreach (var line in File.ReadAllLines(LayoutsPath))
                    {
                        var i = line.IndexOf('=');
                        if (i > 0 && !line.TrimStart().StartsWith("#")) _layouts[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                    }
                return _layouts;
            }
        }

        internal static void FillFields(Component c)
        {
            for (var type = c.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.GetCustomAttribute<HideInInspector>() != null || f.GetValue(c) != null && !(f.GetValue(c) is IList)) continue;
                    var ft = f.FieldType;
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && ft.GetGenericArguments()[0].IsEnum)
                    {
                        var values = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(ft);
                        if (values.Count == 0 && Layouts.TryGetValue(type.Name + "." + f.Name, out var names))
                            foreach (var n in names.Split(',')) values.Add(Enum.Parse(ft.GetGenericArguments()[0], n.Trim()));
                        f.SetValue(c, values);
                    }
                    else if (IsSceneType(ft)) f.SetValue(c, Child(c, f.Name, ft));
                    else if (ft.IsArray && IsSceneType(ft.GetElementType()) || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSceneType(ft.GetGenericArguments()[0]))
                    {
                        var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                        var items = Items(type.Name + "." + f.Name, et).Select((t, i) => Child(c, f.Name + i, t)).ToList();
                        if (ft.IsArray)
                        {
                            var arr = Array.CreateInstance(et, items.Count);
                            for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                            f.SetValue(c, arr);
                        }
                        else
                        {
                            var list = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(ft);
                            if (list.Count > 0) continue;
                            foreach (var item in items) list.Add(item);
                            f.SetValue(c, list);
                        }
                    }
                }
            foreach (var child in Items(c.GetType().Name + ".Children", null)) Child(c, child.Name, child);
            GroupToggles(c);
        }

        static bool IsSceneType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static IEnumerable<Type> Items(string key, Type elementType)
        {
            if (!Layouts.TryGetValue(key, out var spec)) return Enumerable.Empty<Type>();
            if (int.TryParse(spec, out var n)) return Enumerable.Repeat(elementType, n);
            return spec.Split(',').Select(s => AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetTypes().FirstOrDefault(t => t.Name == s.Trim() || t.FullName == s.Trim())).FirstOrDefault(t => t != null) ?? elementType);
        }

        static object Child(Component owner, string name, Type type)
        {
            var go = new GameObject(name) { IsPlaceholder = true };
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            return type.IsAbstract || type.IsInterface ? null : go.AddComponent(type);
        }
    }
}
