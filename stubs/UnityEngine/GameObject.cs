// Stand-in for Unity's UnityEngine.GameObject (engine core): components, activation, hierarchy queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keepOnLoad;
        internal Transform transformComponent;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            Engine.Register(this);
            Engine.Attach(this, new Transform());
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool active)
        {
            objectName = name;
            this.active = active;
            Engine.Register(this);
        }

        /// <summary>
        /// Only a Transform here; Unity also adds a mesh filter, renderer and collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

        public GameObject gameObject => this;

        public Transform transform => transformComponent;

        /// <summary>
        /// Any int is kept here; Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => !destroyed && active && (transformComponent.parentTransform is null || transformComponent.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Engine.Attach(this, c);
            Engine.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            // A prefab, which the host keeps under an inactive root holder, is queried as the root it
            // is, as Unity queries a prefab asset.
            Transform holder = transformComponent.parentTransform;
            Collect(found, includeInactive, !(holder is null) && holder.parentTransform is null && !holder.gameObject.active);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; !(t is null); t = t.parentTransform)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        void Collect<T>(List<T> found, bool includeInactive, bool prefab)
        {
            if (!includeInactive && !(prefab ? active && !destroyed : activeInHierarchy))
                return;
            foreach (Component c in components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in transformComponent.children.ToArray())
                child.gameObject.Collect(found, includeInactive, prefab);
        }
    }
}
