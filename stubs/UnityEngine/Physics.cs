// Stand-in for the Unity engine's physics, sound, light and rendering components: not the engine, a plain
// replacement that lets the game's scripts run on the console host. Colliders are axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public struct RaycastHit {
    public Transform transform;
}

public static class Physics {
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
        return Raycast(origin, direction, out hitInfo, Mathf.Infinity, ~0);
    }

    /// <summary>The nearest box that the ray enters within distance; a box that holds the origin is not hit.</summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
        hitInfo = new RaycastHit();
        direction = direction / direction.magnitude;
        foreach (Collider collider in Collider.All()) {
            if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
            Vector3 low = collider.Low, high = collider.High;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            if (Slab(origin.x, direction.x, low.x, high.x, ref enter, ref exit)
                && Slab(origin.y, direction.y, low.y, high.y, ref enter, ref exit)
                && Slab(origin.z, direction.z, low.z, high.z, ref enter, ref exit)
                && enter <= exit && enter > 0 && enter <= distance) {
                distance = enter;
                hitInfo.transform = collider.transform;
            }
        }
        return hitInfo.transform != null;
    }

    static bool Slab(float origin, float direction, float low, float high, ref float enter, ref float exit) {
        if (direction == 0) return origin >= low && origin <= high;
        float a = (low - origin) / direction, b = (high - origin) / direction;
        enter = Math.Max(enter, Math.Min(a, b));
        exit = Math.Min(exit, Math.Max(a, b));
        return true;
    }
}

/// <summary>A box around the object's position: the unit cube times its localScale.</summary>
public class Collider : Component {
    public bool isTrigger;

    internal virtual Vector3 size { get { return transform.localScale; } }
    internal Vector3 Low { get { return transform.position - size / 2; } }
    internal Vector3 High { get { return transform.position + size / 2; } }

    /// <summary>The colliders of the running scene's active objects.</summary>
    internal static IEnumerable<Collider> All() {
        return Engine.objects.Where(gameObject => gameObject.active).Select(gameObject => gameObject.collider).Where(collider => collider != null);
    }

    internal bool Overlaps(Collider other, bool inPlanOnly = false) {
        return Low.x < other.High.x && other.Low.x < High.x && Low.z < other.High.z && other.Low.z < High.z
            && (inPlanOnly || Low.y < other.High.y && other.Low.y < High.y);
    }
}

/// <summary>A 1 x 2 x 1 box, moved by the host; it stands on the tops of solid boxes.</summary>
public class CharacterController : Collider {
    HashSet<Collider> contacts = new HashSet<Collider>();

    internal override Vector3 size { get { return new Vector3(1, 2, 1); } }
    public Vector3 velocity { get; private set; }
    public bool isGrounded { get { return Floors().Any(floor => Math.Abs(floor.High.y - Low.y) < 1e-3f); } }

    IEnumerable<Collider> Floors() {
        return All().Where(collider => collider != this && !collider.isTrigger && Overlaps(collider, true));
    }

    /// <summary>Moves by motion; a downward move stops on the top of a solid box beneath. Walls don't stop it.</summary>
    public void Move(Vector3 motion) {
        Vector3 from = transform.position;
        float bottom = Low.y;
        transform.position = from + motion;
        if (motion.y < 0) {
            foreach (Collider floor in Floors())
                if (floor.High.y <= bottom + 1e-3f && floor.High.y > Low.y)
                    transform.position = new Vector3(transform.position.x, floor.High.y + size.y / 2, transform.position.z);
        }
        velocity = (transform.position - from) / Time.deltaTime;
    }

    /// <summary>Calls OnTriggerEnter once for each trigger box that it comes to overlap.</summary>
    internal void Touch() {
        foreach (Collider trigger in All().Where(collider => collider.isTrigger).ToArray()) {
            if (!Overlaps(trigger)) contacts.Remove(trigger);
            else if (contacts.Add(trigger)) Engine.Send(new[] { gameObject }, "OnTriggerEnter", false, trigger);
        }
    }
}

public class Rigidbody : Component {
    public bool freezeRotation;
}

/// <summary>Keeps its volume and whether Play was called; no sound is made.</summary>
public class AudioSource : Behaviour {
    public float volume = 1;
    public bool isPlaying;

    public void Play() { isPlaying = true; }
}

public class GUITexture : Behaviour {
    public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
}

public class Light : Behaviour {
    public Color color = new Color(1, 1, 1);
    public float intensity = 1;
}

public class Material : Object {
    public Material(string name) { this.name = name; }
}

public class Renderer : Component {
    public Material material;
}

}
