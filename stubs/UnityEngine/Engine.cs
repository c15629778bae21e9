// Stand-in for the Unity engine's player loop, scenes, input, time, resources and application: not the
// engine, a plain replacement that lets the game's scripts run on the console host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

/// <summary>The host's side of the stand-in: the running scene, its frames and its loads.</summary>
public static class Engine {
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<GameObject> destroyQueue = new List<GameObject>();
    internal static string levelToLoad;

    /// <summary>Builders of the scenes that Application.LoadLevel can load, by name.</summary>
    public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static bool QuitRequested;

    public static IEnumerable<GameObject> Objects { get { return objects; } }

    /// <summary>Takes an object and its children out of every scene, as an asset such as a prefab.</summary>
    public static void MakeAsset(GameObject asset) {
        foreach (GameObject gameObject in asset.Tree()) objects.Remove(gameObject);
    }

    /// <summary>Destroys every object of the running scene and builds the named one.</summary>
    public static void LoadLevel(string name) {
        foreach (GameObject gameObject in objects) gameObject.destroyed = true;
        objects.Clear();
        destroyQueue.Clear();
        Application.loadedLevelName = name;
        Scenes[name]();
    }

    /// <summary>Runs one frame: Start, FixedUpdate, trigger contacts, Update, then Destroys and a level load.</summary>
    public static void Frame() {
        GameObject[] scene = objects.ToArray();
        Send(scene, "Start", true);
        Send(scene, "FixedUpdate");
        foreach (CharacterController controller in Running(scene).OfType<CharacterController>())
            controller.Touch();
        Send(scene, "Update");
        Time.time += Time.deltaTime;
        foreach (GameObject gone in destroyQueue.ToArray())
            foreach (GameObject gameObject in gone.Tree()) {
                gameObject.destroyed = true;
                objects.Remove(gameObject);
            }
        destroyQueue.Clear();
        Input.Clear();
        if (levelToLoad != null) {
            string name = levelToLoad;
            levelToLoad = null;
            LoadLevel(name);
        }
    }

    static IEnumerable<Component> Running(IEnumerable<GameObject> scene) {
        return scene.Where(gameObject => gameObject.active && !gameObject.destroyed)
                    .SelectMany(gameObject => gameObject.components.ToArray())
                    .Where(component => !(component is Behaviour behaviour) || behaviour.enabled);
    }

    /// <summary>Calls a script's own method by name, as the engine does; what it throws is reported.</summary>
    internal static void Send(IEnumerable<GameObject> scene, string method, bool starting = false, params object[] args) {
        foreach (MonoBehaviour behaviour in Running(scene).OfType<MonoBehaviour>()) {
            if (behaviour.started == starting) continue;
            if (starting) behaviour.started = true;
            MethodInfo found = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try {
                found?.Invoke(behaviour, args);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

public static class Time {
    public static float deltaTime = 0.02f;
    public static float time;
}

public enum KeyCode { None, Space, Escape, U }

/// <summary>What the host presses for one frame; cleared after the frame.</summary>
public static class Input {
    static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
    static HashSet<int> buttons = new HashSet<int>();
    static Dictionary<string, float> axes = new Dictionary<string, float>();

    public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0; }
    public static bool GetKey(KeyCode key) { return held.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
    public static bool GetMouseButtonDown(int button) { return buttons.Contains(button); }

    public static void PressKey(KeyCode key, bool first) {
        held.Add(key);
        if (first) pressed.Add(key);
    }
    public static void PressMouseButton(int button) { buttons.Add(button); }
    public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

    internal static void Clear() {
        held.Clear();
        pressed.Clear();
        buttons.Clear();
        axes.Clear();
    }
}

public static class Application {
    public static string loadedLevelName;
    public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

    /// <summary>Carried out at the end of the frame; the last one asked wins.</summary>
    public static void LoadLevel(string name) { Engine.levelToLoad = name; }
    public static void Quit() { Engine.QuitRequested = true; }
}

public class TextAsset : Object {
    public byte[] bytes;
}

public static class Resources {
    /// <summary>The file named path, with any extension, under the Resources folder beside the program.</summary>
    public static Object Load(string path) {
        string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
        string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
        return file == null ? null : new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
    }
}

public static class Screen {
    public static bool lockCursor;
    public static bool showCursor = true;
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
}

public class AddComponentMenuAttribute : Attribute {
    public AddComponentMenuAttribute(string menuName) { }
}

}
