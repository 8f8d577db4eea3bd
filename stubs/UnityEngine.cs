// Stand-in for the Unity engine: GameObjects that hold components, with only the members that the
// plug-in, DogHausTweaks and the example call. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public class Object {
    public string name { get; set; }

    // Copies a GameObject with a copy of each of its components.
    public static GameObject Instantiate(GameObject original) {
        GameObject copy = new GameObject(original.name + "(Clone)");
        copy.components.Clear();
        foreach (Component component in original.components) {
            Component clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        return copy;
    }
}

public class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    private readonly HashSet<Component> awake = new HashSet<Component>();

    public GameObject(string name = "GameObject") {
        this.name = name;
        AddComponent<Transform>();
    }

    public bool activeSelf { get; private set; } = true;
    public Transform transform => GetComponent<Transform>();

    // As in the engine, Awake runs when the component is added to an active object, or else when
    // the object is activated.
    public T AddComponent<T>() where T : Component, new() {
        T component = new T { gameObject = this };
        components.Add(component);
        if (activeSelf) { Wake(component); }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value) {
        activeSelf = value;
        if (value) { components.ToList().ForEach(Wake); }
    }

    private void Wake(Component component) {
        if (!awake.Add(component)) { return; }
        MethodInfo method = component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(component, null);
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class Transform : Component {
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Vector3 localEulerAngles;
}

public class Behaviour : Component {
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour { }

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public override string ToString() => FormattableString.Invariant($"({x:0.0#}, {y:0.0#}, {z:0.0#})");
}
}
