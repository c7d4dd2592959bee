// Stand-in for the Unity engine: the scene, the player loop, time, input and small box physics. Not
// Unity's code.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

/// <summary>The scene and the player loop that the host drives: each Frame call runs one frame.</summary>
public static class Engine
{
    /// <summary>Unscaled length of a frame, in seconds.</summary>
    public const float frameTime = .02f;

    const float gravity = -9.81f;

    /// <summary>Every object in the scene, active or not.</summary>
    public static readonly List<GameObject> objects = new();

    static readonly List<(IEnumerator routine, int frame, double time)> routines = new();
    static readonly HashSet<(Collider2D, Collider2D)> touching = new();
    static readonly HashSet<MonoBehaviour> started = new();
    static int frame;
    static double clock, fixedClock;

    /// <summary>
    /// Starts an empty scene: the objects, coroutines, time scale and input before are gone.
    /// </summary>
    public static void NewScene()
    {
        objects.Clear();
        routines.Clear();
        touching.Clear();
        started.Clear();
        frame = 0;
        clock = fixedClock = 0;
        Time.timeScale = 1;
        Time.fixedDeltaTime = .02f;
        Input.heldKeys.Clear();
        Input.mouseHeld = false;
        Input.mousePosition = default;
        Input.NextFrame();
    }

    /// <summary>
    /// Start for scripts not started yet, FixedUpdate and a physics step for each fixedDeltaTime of
    /// scaled time gathered, Update, then the coroutines that are due.
    /// </summary>
    public static void Frame()
    {
        Input.NextFrame();
        foreach (var trail in Active<TrailRenderer>())
        {
            trail.points.Add(trail.transform.position);
        }
        Time.frameDelta = frameTime * Time.timeScale;
        clock += Time.frameDelta;
        foreach (var script in Active<MonoBehaviour>())
        {
            if (started.Add(script))
            {
                Call(script, "Start");
            }
        }
        Time.inFixedStep = true;
        for (fixedClock += Time.frameDelta; fixedClock > Time.fixedDeltaTime - 1e-6; fixedClock -= Time.fixedDeltaTime)
        {
            Send("FixedUpdate");
            Step(Time.fixedDeltaTime);
        }
        Time.inFixedStep = false;
        Send("Update");
        foreach (var due in routines.ToArray())
        {
            if (due.frame <= frame && due.time <= clock + 1e-6)
            {
                routines.Remove(due);
                Resume(due.routine);
            }
        }
        frame++;
    }

    /// <summary>
    /// Runs the routine to its next yield: null waits a frame, WaitForSeconds that much scaled time.
    /// </summary>
    internal static void Resume(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add((routine, frame + 1, clock + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    internal static List<T> Active<T>() =>
        objects.Where(obj => obj.activeSelf).SelectMany(obj => obj.components.OfType<T>()).ToList();

    /// <summary>
    /// Calls a script's message method by name, as Unity does; the scripts keep them private.
    /// </summary>
    internal static void Call(Component target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

    static void Send(string method, GameObject owner = null, params object[] args)
    {
        foreach (var script in owner == null ? Active<MonoBehaviour>() : owner.components.OfType<MonoBehaviour>().ToList())
        {
            Call(script, method, args);
        }
    }

    /// <summary>
    /// Bodies fall, move by their velocity and are pushed out of other solid boxes along the shallower
    /// axis, losing that part of their velocity; a body's box first overlapping a trigger box calls
    /// OnTriggerEnter2D on the scripts of both objects.
    /// </summary>
    static void Step(float deltaTime)
    {
        foreach (var body in Active<Rigidbody2D>())
        {
            var transform = body.transform;
            var box = body.GetComponent<Collider2D>();
            body.velocity += Vector2.up * (gravity * deltaTime);
            transform.position += (Vector3)(body.velocity * deltaTime);
            foreach (var other in box == null ? new() : Active<Collider2D>())
            {
                Vector2 offset = other.transform.position - transform.position;
                var overlap = (box.size + other.size) / 2 - new Vector2(Math.Abs(offset.x), Math.Abs(offset.y));
                if (other == box || overlap.x <= 0 || overlap.y <= 0)
                {
                    touching.Remove((box, other));
                }
                else if (other.isTrigger)
                {
                    if (touching.Add((box, other)))
                    {
                        Send("OnTriggerEnter2D", other.gameObject, box);
                        Send("OnTriggerEnter2D", body.gameObject, other);
                    }
                }
                else if (overlap.x < overlap.y)
                {
                    transform.position -= new Vector3(Math.Sign(offset.x) * overlap.x, 0, 0);
                    body.velocity.x = 0;
                }
                else
                {
                    transform.position -= new Vector3(0, Math.Sign(offset.y) * overlap.y, 0);
                    body.velocity.y = 0;
                }
            }
        }
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time
{
    public static float timeScale = 1, fixedDeltaTime = .02f;
    internal static float frameDelta;
    internal static bool inFixedStep;

    /// <summary>The frame's scaled time; fixedDeltaTime inside FixedUpdate and the physics step.</summary>
    public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;

    public static float unscaledDeltaTime => Engine.frameTime;
}

public static class Input
{
    /// <summary>
    /// Set by the host: the keys held, the left mouse button and the mouse point in screen pixels.
    /// </summary>
    public static readonly HashSet<KeyCode> heldKeys = new();
    public static bool mouseHeld;
    public static Vector3 mousePosition;

    static readonly HashSet<KeyCode> down = new(), before = new();

    internal static void NextFrame()
    {
        down.Clear();
        down.UnionWith(heldKeys.Except(before));
        before.Clear();
        before.UnionWith(heldKeys);
    }

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

    /// <summary>The one axis, Horizontal: D gives 1, A gives -1.</summary>
    public static float GetAxisRaw(string axisName) =>
        (heldKeys.Contains(KeyCode.D) ? 1 : 0) - (heldKeys.Contains(KeyCode.A) ? 1 : 0);

    /// <summary>Not smoothed here.</summary>
    public static float GetAxis(string axisName) => GetAxisRaw(axisName);
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point;
}

public static class Physics2D
{
    /// <summary>A collider on a mask layer whose box the circle touches, or null.</summary>
    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
    {
        foreach (var collider in Active(layerMask))
        {
            Vector2 offset = (Vector2)collider.transform.position - point;
            float dx = Math.Max(Math.Abs(offset.x) - collider.size.x / 2, 0);
            float dy = Math.Max(Math.Abs(offset.y) - collider.size.y / 2, 0);
            if (dx * dx + dy * dy <= radius * radius)
            {
                return collider;
            }
        }
        return null;
    }

    /// <summary>The nearest box on a mask layer along the ray, within distance.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        var hit = new RaycastHit2D();
        var dir = direction.normalized;
        foreach (var collider in Active(layerMask))
        {
            var low = (Vector2)collider.transform.position - collider.size / 2 - origin;
            var high = low + collider.size;
            // Where the ray enters and leaves the box's span on each axis.
            float x1 = low.x / dir.x, x2 = high.x / dir.x, y1 = low.y / dir.y, y2 = high.y / dir.y;
            float enter = Math.Max(0, Math.Max(Math.Min(x1, x2), Math.Min(y1, y2)));
            if (enter <= Math.Min(Math.Max(x1, x2), Math.Max(y1, y2)) && enter <= distance)
            {
                distance = enter;
                hit.collider = collider;
                hit.point = origin + dir * enter;
            }
        }
        return hit;
    }

    static IEnumerable<Collider2D> Active(int layerMask) =>
        Engine.Active<Collider2D>().Where(collider => (layerMask & 1 << collider.gameObject.layer) != 0);
}
