// The host's part: makes the objects a scene file would hold, with their serialized fields set, as
// Unity's editor and serializer would. It decides nothing of the game's own.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SceneBuilder
{
    private const int MaxDepth = 3;

    // The game's components made so far in this scene (or prefab), whose fields Fill sets; a field
    // of the type of one placed by the builder (not made for another field) points at it.
    private readonly List<Component> m_Made = new List<Component>();
    private readonly Dictionary<Component, int> m_Depth = new Dictionary<Component, int>();
    private Transform m_Prefabs;

    // Off for a hand-built prefab: its object fields stay as the code leaves them, only plain data is made.
    public bool FillObjects { get; set; } = true;

    /// <summary>
    /// A new object under parent (a root when null; a UI object when ui or under a UI parent)
    /// holding the components, shaped as Unity's default controls come.
    /// </summary>
    public GameObject Add(Transform parent, string name, params Type[] components)
    {
        return Add(parent, name, parent is RectTransform, components);
    }

    public GameObject Add(Transform parent, string name, bool ui, params Type[] components)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (Type type in components)
        {
            Shape(go.AddComponent(type));
        }
        return go;
    }

    public T Add<T>(Transform parent, string name) where T : Component
    {
        return Add(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// A prefab: a blank object under an inactive holder (so it never wakes) carrying the
    /// components the code looks up on its copies, its own fields filled within it.
    /// </summary>
    public GameObject Prefab(string name, params Type[] components)
    {
        return Prefab(name, null, components);
    }

    public GameObject Prefab(string name, Action<SceneBuilder, Transform> children, params Type[] components)
    {
        if (m_Prefabs == null)
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            m_Prefabs = holder.transform;
        }
        SceneBuilder own = new SceneBuilder();
        GameObject prefab = own.Add(m_Prefabs, name, components);
        children?.Invoke(own, prefab.transform);
        own.Fill();
        return prefab;
    }

    // An active object by its path from a root.
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/', 2);
        foreach (Transform root in Roots())
        {
            Transform found = root.name != names[0] ? null : names.Length == 1 ? root : root.Find(names[1]);
            if (found != null && found.gameObject.activeInHierarchy)
            {
                return found.gameObject;
            }
        }
        throw new ArgumentException("no active object at " + path);
    }

    public static List<Transform> Roots()
    {
        return new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(t => t.parent == null);
    }

    // The components on the object itself.
    public static List<Component> Components(GameObject go)
    {
        return new List<Component>(go.GetComponentsInChildren<Component>(true)).FindAll(c => c.gameObject == go);
    }

    public static void Set(object target, string field, object value)
    {
        FindField(target.GetType(), field).SetValue(target, value);
    }

    public static object Get(object target, string field)
    {
        return FindField(target.GetType(), field).GetValue(target);
    }

    /// <summary>
    /// Fills every null serialized field of the components made so far (and of those it makes).
    /// </summary>
    public void Fill()
    {
        for (int i = 0; i < m_Made.Count; i++)
        {
            FillFields(m_Made[i], m_Made[i].transform, DepthOf(m_Made[i]));
        }
    }

    private int DepthOf(Component c)
    {
        return m_Depth.TryGetValue(c, out int d) ? d : 0;
    }

    private void Shape(Component c)
    {
        if (IsGameType(c.GetType()))
        {
            m_Made.Add(c);
        }
        Transform t = c.transform;
        switch (c)
        {
            case Button button:
                Add(t, "Text", true, typeof(TextMeshProUGUI));
                break;
            case Toggle toggle:
                Add(Add(t, "Background", true, typeof(Image)).transform, "Checkmark", true, typeof(Image));
                Add(t, "Label", true, typeof(TextMeshProUGUI));
                break;
            case TMP_Dropdown dropdown:
                dropdown.captionText = Add(t, "Label", true, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
                GameObject template = Add(t, "Template", true);
                template.SetActive(false);
                dropdown.template = (RectTransform)template.transform;
                ((RectTransform)Add(Add(template.transform, "Viewport", true).transform, "Content", true).transform).sizeDelta = new Vector2(0f, 28f);
                break;
        }
    }

    private void FillFields(object target, Transform owner, int depth)
    {
        for (Type t = target.GetType(); t != null && IsGameType(t); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), true) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !IsNull(f.GetValue(target)))
                {
                    continue;
                }
                object value = Make(f.FieldType, f.Name, owner, depth);
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }
    }

    private object Make(Type type, string name, Transform owner, int depth)
    {
        if (type == typeof(string))
        {
            return string.Empty;
        }
        if (type.IsArray)
        {
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(type);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
        {
            return ScriptableObject.CreateInstance(type);
        }
        if (!FillObjects && typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            return null;
        }
        if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
        {
            if (depth >= MaxDepth)
            {
                return null;
            }
            // A field named as a prefab holds an asset, not a scene object.
            GameObject go = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Prefab(name) : Add(owner, name, type == typeof(RectTransform) || owner is RectTransform);
            return type == typeof(GameObject) ? go : go.transform;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            Component shared = IsGameType(type) ? m_Made.Find(c => type.IsInstanceOfType(c) && !m_Depth.ContainsKey(c)) : null;
            if (shared != null)
            {
                return shared;
            }
            Type concrete = Concrete(type);
            if (concrete == null || depth >= MaxDepth)
            {
                return null;
            }
            Component made = Components(Add(owner, name, owner is RectTransform || typeof(UIBehaviour).IsAssignableFrom(concrete), concrete)).Find(c => concrete.IsInstanceOfType(c));
            m_Depth[made] = depth + 1;
            return made;
        }
        if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && (IsGameType(type) || type.Assembly == typeof(GameObject).Assembly) && depth < MaxDepth && type.GetConstructor(Type.EmptyTypes) != null)
        {
            object value = Activator.CreateInstance(type);
            FillFields(value, owner, depth + 1);
            return value;
        }
        return null;
    }

    // Abstract field types get the control Unity's menus would make for them.
    private static Type Concrete(Type type)
    {
        if (type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component))
        {
            return null;
        }
        if (!type.IsAbstract)
        {
            return type;
        }
        if (type == typeof(TMP_Text))
        {
            return typeof(TextMeshProUGUI);
        }
        if (type == typeof(Graphic) || type == typeof(MaskableGraphic))
        {
            return typeof(Image);
        }
        return null;
    }

    // The game's own types (src and the example), whose fields the scene sets.
    private static bool IsGameType(Type type)
    {
        return type.Assembly == typeof(SceneBuilder).Assembly || type.Assembly.GetName().Name == "Assembly-CSharp";
    }

    private static bool IsNull(object value)
    {
        return value is UnityEngine.Object o ? o == null : value == null;
    }

    private static FieldInfo FindField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }
}
