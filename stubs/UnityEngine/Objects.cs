// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): not the engine, a plain replacement that lets the game's scripts run on the console host.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Object {
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

    /// <summary>
    /// Clones the whole object tree with its components, pointing references inside the tree at the
    /// clone's own parts, and returns the clone of what was given.
    /// </summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        GameObject source = original as GameObject ?? ((Component)original).gameObject;
        Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
        GameObject copy = CloneTree(source, clones);
        copy.name = source.name + "(Clone)";
        copy.transform.localPosition = position;
        copy.transform.localRotation = rotation;
        foreach (Object clone in clones.Values) {
            for (Type type = clone.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(clone) is Object target && clones.TryGetValue(target, out Object inTree))
                        field.SetValue(clone, inTree);
        }
        return clones[original];
    }

    static GameObject CloneTree(GameObject source, Dictionary<Object, Object> clones) {
        GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active, layer = source.layer };
        copy.components.Clear();
        clones[source] = copy;
        foreach (Component component in source.components) {
            Component clone = (Component)component.MemberwiseClone();
            if (clone is Transform transform) {
                transform.children = new List<Transform>();
                transform.parentTransform = null;
                copy.transform = transform;
            }
            if (clone is MonoBehaviour behaviour) behaviour.started = false;
            copy.components.Add(clone);
            clones[component] = clone;
        }
        foreach (Transform child in source.transform.children)
            CloneTree(child.gameObject, clones).transform.parent = copy.transform;
        return copy;
    }

    /// <summary>Removes a GameObject and its children at the end of the frame.</summary>
    public static void Destroy(Object obj) {
        // A Component passed here is ignored in this stub, unlike Unity, which removes that
        // component.
        if (obj is GameObject gameObject) Engine.destroyQueue.Add(gameObject);
    }
}

public class GameObject : Object {
    public string tag = "Untagged";
    public bool active = true;
    public int layer;
    public Transform transform;
    internal List<Component> components = new List<Component>();

    /// <summary>A new object joins the running scene.</summary>
    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Collider collider { get { return GetComponent<Collider>(); } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }

    public T AddComponent<T>() where T : Component, new() {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() {
        foreach (Component component in components)
            if (component is T found) return found;
        return default(T);
    }

    public T GetComponentInChildren<T>() {
        T[] found = GetComponentsInChildren<T>();
        return found.Length > 0 ? found[0] : default(T);
    }

    /// <summary>
    /// This stub also searches inactive objects in the tree, unlike Unity, whose default skips
    /// components on inactive objects.
    /// </summary>
    public T[] GetComponentsInChildren<T>() {
        List<T> found = new List<T>();
        foreach (GameObject gameObject in Tree())
            foreach (Component component in gameObject.components)
                if (component is T match) found.Add(match);
        return found.ToArray();
    }

    /// <summary>This object and all below it.</summary>
    internal IEnumerable<GameObject> Tree() {
        yield return this;
        foreach (Transform child in transform.children)
            foreach (GameObject gameObject in child.gameObject.Tree())
                yield return gameObject;
    }

    public void SetActiveRecursively(bool state) {
        foreach (GameObject gameObject in Tree()) gameObject.active = state;
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

    public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public Light light { get { return GetComponent<Light>(); } }
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    internal bool started;
}

/// <summary>Position and rotation follow the parent chain; scale does not pass down.</summary>
public class Transform : Component {
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1, 1, 1);
    internal Transform parentTransform;
    internal List<Transform> children = new List<Transform>();

    public Transform parent {
        get { return parentTransform; }
        set {
            if (parentTransform != null) parentTransform.children.Remove(this);
            // Assigning parent keeps localPosition and localRotation here, so the world position
            // follows the new parent. Unity instead keeps the world position when parent is set.
            parentTransform = value;
            if (value != null) value.children.Add(this);
        }
    }

    public Vector3 position {
        get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
        set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
    }

    public Quaternion rotation {
        get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
        set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
    }

    public Vector3 localEulerAngles {
        get { return localRotation.eulerAngles; }
        set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
    }

    public Vector3 forward { get { return rotation * Vector3.forward; } }
    public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

    /// <summary>Spins the object about the axis through its own position; the angle is in radians.</summary>
    public void RotateAround(Vector3 axis, float angle) {
        rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
    }
}

}
