// Stand-in for Unity's native engine core: object registry, lifecycle messages, destruction and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // Type.IsSerializable and FieldInfo.IsNotSerialized read the [Serializable] and [NonSerialized] marks.

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Component> deferred = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static int deferDepth;

        internal static void Register(GameObject go)
        {
            EngineHost.EnsureContext();
            objects.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            // A Transform added later (a UI object's RectTransform) takes the place of the current one in the hierarchy.
            if (c is Transform t)
            {
                Transform old = go.transformComponent;
                go.transformComponent = t;
                if (!(old is null))
                {
                    t.CopyLocal(old);
                    t.parentTransform = old.parentTransform;
                    if (!(t.parentTransform is null))
                        t.parentTransform.children[t.parentTransform.children.IndexOf(old)] = t;
                    foreach (Transform child in old.children)
                    {
                        child.parentTransform = t;
                        t.children.Add(child);
                    }
                    go.components.Remove(old);
                    old.destroyed = true;
                }
                go.components.Insert(0, t);
                return;
            }
            go.components.Add(c);
            components.Add(c);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static object Send(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void BeginDefer() => deferDepth++;

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            Component[] list = deferred.ToArray();
            deferred.Clear();
            foreach (Component c in list)
                Refresh(c);
        }

        // Brings a component's lifecycle up to date with its object's state: Awake once when first active,
        // OnEnable/OnDisable as it becomes live or stops being live.
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c is Transform)
                return;
            if (deferDepth > 0)
            {
                if (!deferred.Contains(c))
                    deferred.Add(c);
                return;
            }
            bool active = c.owner.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed)
                    return;
                active = c.owner.activeInHierarchy;
            }
            bool shouldLive = active && c.awoken && (!(c is Behaviour b) || b.enabledSelf);
            if (shouldLive && !c.live)
            {
                c.live = true;
                Send(c, "OnEnable");
            }
            else if (!shouldLive && c.live)
            {
                c.live = false;
                Send(c, "OnDisable");
            }
            if (!active && c is MonoBehaviour mb)
                Coroutines.Stop(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Refresh(c);
            foreach (Transform child in go.transformComponent.children.ToArray())
                RefreshTree(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            pendingDestroy.Add(obj);
        }

        internal static void FlushDestroys()
        {
            Object[] due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object obj in due)
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                DisableTree(go);
                DestroyTree(go);
                go.transformComponent.Link(null);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead: " + t.name);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                }
            foreach (Transform child in go.transformComponent.children.ToArray())
                DisableTree(child.gameObject);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c, false);
            foreach (Transform child in go.transformComponent.children.ToArray())
                DestroyTree(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool disable)
        {
            if (c.destroyed)
                return;
            if (disable && c.live)
            {
                c.live = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour mb)
                Coroutines.Stop(mb);
            if (c.awoken)
                Send(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.owner;
            if (!(go is null))
                go.transformComponent.root.gameObject.keepOnLoad = true;
        }

        internal static void DestroySceneObjects(bool all)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transformComponent.parentTransform is null && (all || !go.keepOnLoad))
                    DestroyNow(go);
        }

        internal static T[] FindAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T g)
                    found.Add(g);
                foreach (Component c in go.components)
                    if (c is T t)
                        found.Add(t);
            }
            return found.ToArray();
        }

        internal static void ResetAll()
        {
            DestroySceneObjects(true);
            objects.Clear();
            components.Clear();
            deferred.Clear();
            deferDepth = 0;
        }

        // Instantiate: a deep copy of a GameObject hierarchy (or of an asset), with references that point
        // inside the copied hierarchy remapped to the copies, as Unity's serialization clone does.
        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.owner;
            if (source is null)
            {
                Object asset = (Object)Create(original.GetType());
                asset.objectName = original.objectName + "(Clone)";
                map[original] = asset;
                CopyFields(original, asset, map);
                return asset;
            }
            GameObject copy = CopyTree(source, map);
            copy.objectName = source.objectName + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            Transform root = copy.transformComponent;
            if (!(parent is null))
                root.Link(parent);
            if (setPose)
            {
                root.position = position;
                root.rotation = rotation;
            }
            else if (parent is null)
            {
                root.position = source.transformComponent.position;
                root.rotation = source.transformComponent.rotation;
            }
            BeginDefer();
            foreach (object o in map.Values)
                if (o is Component c)
                    deferred.Add(c);
            EndDefer();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.objectName, source.active) { layer = source.layer };
            map[source] = copy;
            foreach (Component c in source.components)
            {
                var clone = (Component)Create(c.GetType());
                map[c] = clone;
                Attach(copy, clone);
                if (c is Transform t)
                    ((Transform)clone).CopyLocal(t);
                else if (c is Behaviour b)
                    ((Behaviour)clone).enabledSelf = b.enabledSelf;
            }
            foreach (Transform child in source.transformComponent.children)
                CopyTree(child.gameObject, map).transformComponent.Link(copy.transformComponent);
            return copy;
        }

        internal static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>
        /// Any struct passes here; Unity copies a custom struct only if it is [Serializable].
        /// </summary>
        static bool IsSerializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
            || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (t.IsSerializable && t.Assembly != typeof(object).Assembly);

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] found))
                return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                // The engine's own types keep all their state in fields; scripts serialize public and [SerializeField] fields.
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (engineType || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType)))
                        list.Add(f);
                }
            }
            return fields[type] = list.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = f.GetValue(from);
                if (value is null || IsSerializable(value.GetType()))
                    f.SetValue(to, CopyValue(value, map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value is null)
                return null;
            Type t = value.GetType();
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (t.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            object instance = Create(t);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
