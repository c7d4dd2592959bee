// Stand-in for the Unity engine: the objects and components that the scripts use. Not Unity's code.
using System.Collections;

namespace UnityEngine;

public class SerializeField : Attribute;

public class HeaderAttribute(string header) : Attribute;

public class TooltipAttribute(string tooltip) : Attribute;

public class Object
{
    public virtual string name { get; set; }

    /// <summary>True when the object exists, so a query result reads as a bool.</summary>
    public static implicit operator bool(Object obj) => obj != null;

    /// <summary>
    /// An active copy of the object's name, tag and layer at that position; the scripts copy only an
    /// effect with no components. Rotation is not modelled.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        copy.transform.position = position;
        return copy;
    }

    /// <summary>The object leaves the scene.</summary>
    public static void Destroy(Object obj) => Engine.objects.Remove((GameObject)obj);
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public string tag = "Untagged";
    public int layer;

    public bool activeSelf { get; private set; } = true;

    public Transform transform => (Transform)components[0];

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;

    /// <summary>Adds the component and calls its Awake.</summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        Engine.Call(component, "Awake");
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject FindGameObjectWithTag(string tag) =>
        Engine.objects.Find(obj => obj.activeSelf && obj.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public bool CompareTag(string tag) => gameObject.tag == tag;
}

public class MonoBehaviour : Component
{
    /// <summary>Runs the routine to its first yield now; the player loop resumes it.</summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Transform parent;

    /// <summary>
    /// A child follows its parent and mirrors with its parent's scale; the scripts move only roots.
    /// </summary>
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + new Vector3(localPosition.x * parent.localScale.x,
            localPosition.y * parent.localScale.y, localPosition.z);
        set => localPosition = value;
    }
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

/// <summary>An axis-aligned box of this size around the transform's position.</summary>
public class Collider2D : Component
{
    public Vector2 size = new Vector2(1, 1);
    public bool isTrigger;
}

/// <summary>
/// Keeps the parameters as the scripts set them, for the host to read; no state machine runs.
/// </summary>
public class Animator : Component
{
    public readonly Dictionary<string, object> values = new();

    public void SetBool(string name, bool value) => values[name] = value;

    public void SetFloat(string name, float value) => values[name] = value;

    /// <summary>Nothing consumes a trigger here, so it stays set.</summary>
    public void SetTrigger(string name) => values[name] = true;
}

/// <summary>Keeps the points its object passed, one a frame.</summary>
public class TrailRenderer : Component
{
    internal readonly List<Vector3> points = new();

    public int positionCount => points.Count;

    public void Clear() => points.Clear();
}

/// <summary>
/// An orthographic view of a 1600 x 900 pixel screen at 100 pixels a unit, centred on the camera.
/// </summary>
public class Camera : Component
{
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    public Vector3 ScreenToWorldPoint(Vector3 position) =>
        transform.position + new Vector3((position.x - 800) / 100, (position.y - 450) / 100, position.z);
}
