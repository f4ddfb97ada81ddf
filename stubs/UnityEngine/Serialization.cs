// Stands in for Unity's serialization: what Instantiate copies (serialized fields, with references into the copied
// hierarchy pointing into the copy) and what a scene or prefab made of blank objects gives the fields the builder
// left unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate first clones the source hierarchy's objects and components, recording each
    /// original-to-copy pair in a map, then copies the serialized fields through that map so that
    /// references into the hierarchy land on the copies; Fill walks a component's serialized fields
    /// and replaces the nulls with blank values.
    /// </summary>
    internal static class Serialization
    {
        const int MaxDepth = 7;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool Engine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && !t.ContainsGenericParameters;
        }

        // The kinds of value Unity serializes (engine types keep every struct).
        static bool Serializable(Type t, bool engine)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return engine;
            if (t.IsValueType) return engine || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), engine);
            // Nesting is accepted here, so a List<List<int>> or int[][] field is copied and
            // filled, whereas Unity serializes no collection of collections.
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0], engine);
            return IsSerializableClass(t);
        }

        // Fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized]; an engine
        // type's own state is copied whole.
        static IEnumerable<FieldInfo> Fields(Type type, Type stop, bool all)
        {
            for (var k = type; k != null && k != stop && k != typeof(object); k = k.BaseType)
            {
                if (k == typeof(Transform) || k == typeof(RectTransform)) continue;
                bool engine = Engine(k);
                foreach (var f in k.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false) || (all && engine))) continue;
                    if (Serializable(f.FieldType, engine)) yield return f;
                }
            }
        }

        static object New(Type t)
        {
            return t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ------------------------------------------------------------ Instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (src.Root.isPrefabRoot) UnityEngine.Engine.FillUnfilled(src.Root);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneTree(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            clone.name = src.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.parentT = parent;
                parent.children.Add(clone.transform);
            }
            else
            {
                UnityEngine.Engine.AddRoot(clone, null);
                clone.transform.position = src.transform.position;
                clone.transform.rotation = src.transform.rotation;
            }
            foreach (var p in pairs) if (p.Value is MonoBehaviour b) UnityEngine.Engine.behaviours.Add(b);
            UnityEngine.Engine.Refresh(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, false, src.transform is RectTransform);
            g.selfActive = src.selfActive;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyLocal(src.transform);
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var d = (Component)New(c.GetType());
                d.go = g;
                g.components.Add(d);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.go, map, pairs);
                cc.transform.parentT = g.transform;
                g.transform.children.Add(cc.transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(from.GetType(), typeof(Component), true))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // A listener on an object of the copied hierarchy calls the copy's.
            if (v is Delegate d) return d.Target is Object target && map.TryGetValue(target, out var to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) l.Add(CopyValue(e, map, depth));
                return l;
            }
            if (depth >= 10) return null;
            var n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        // ------------------------------------------------------------ blank scene values

        internal static void Fill(Component c) { FillObject(c, c, 0); }

        static void FillObject(object target, Component owner, int depth)
        {
            foreach (var f in Fields(target.GetType(), typeof(MonoBehaviour), false))
            {
                // HideInInspector fields are left null here, but Unity still serializes such
                // fields, so after loading they would get the same blank values as visible ones.
                if (Engine(f.DeclaringType) || f.IsDefined(typeof(HideInInspector), false)) continue;
                var v = f.GetValue(target);
                if (v == null)
                {
                    var blank = Blank(f.FieldType, f.Name, owner, depth);
                    if (blank != null) f.SetValue(target, blank);
                }
                else if (depth < MaxDepth) FillInside(v, owner, depth);
            }
        }

        static void FillInside(object v, Component owner, int depth)
        {
            if (v is Object) return;
            var t = v.GetType();
            if (IsSerializableClass(t)) { FillObject(v, owner, depth + 1); return; }
            var element = t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
            if (element == null || !IsSerializableClass(element)) return;
            var list = (IList)v;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null) list[i] = New(element);
                FillObject(list[i], owner, depth + 1);
            }
        }

        static object Blank(Type t, string name, Component owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t)) return BlankObject(t, name, owner, depth);
            if (!IsSerializableClass(t) || depth >= MaxDepth) return null;
            var o = New(t);
            FillObject(o, owner, depth + 1);
            return o;
        }

        // A blank engine object: a new child object (with the component) under the owner's object, the scene's
        // (or prefab's) object of a game component type, or a new blank asset.
        static object BlankObject(Type t, string name, Component owner, int depth)
        {
            // Unity leaves an unassigned object reference null after loading a scene or prefab;
            // this stub supplies an object for it instead, and returns null only for abstract or
            // base engine types.
            var g = owner.go;
            if (t == typeof(GameObject)) return Child(g, name, false);
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (!Engine(t))
                {
                    var prefab = g.Root.isPrefabRoot ? g.Root : null;
                    return UnityEngine.Engine.FindFirst(c => t.IsInstanceOfType(c), prefab);
                }
                if (t == typeof(Renderer)) t = typeof(SpriteRenderer);
                if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                if (typeof(Transform).IsAssignableFrom(t)) return Child(g, name, t == typeof(RectTransform)).transform;
                return Child(g, name, false).AddComponent(t);
            }
            if (t.IsAbstract || t == typeof(Object)) return null;
            var asset = (Object)New(t);
            asset.name = name;
            if (asset is ScriptableObject && depth < MaxDepth) FillObject(asset, owner, depth + 1);
            return asset;
        }

        static GameObject Child(GameObject parent, string name, bool rect)
        {
            var c = new GameObject(name, true, rect);
            c.transform.SetParent(parent.transform, false);
            return c;
        }
    }
}
