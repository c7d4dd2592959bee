using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds the one level from the real scripts, as a Unity scene would, and plays it
/// from typed commands.
/// </summary>
public class Level
{
    /// <summary>
    /// Layer numbers put into the GameObject.layer fields and combined by Mask; the player and both
    /// trigger boxes stay on layer 0, which no mask built here includes.
    /// </summary>
    const int Ground = 6, Wall = 7, Obstacle = 8, Movable = 9;

    const string Commands = "commands: hold KEYS (A D W E Q) | press KEY | mouse X Y | release | wait N";

    public readonly GameObject player, circle, box, door, button, mainCamera, cameraTarget;

    /// <summary>The layout is in the README.</summary>
    public Level()
    {
        // Must come first: each GameObject constructor adds to Engine.objects, so without this a
        // second Level, one per test, would inherit the old objects, input and time scale.
        Engine.NewScene();
        Block("Floor", Ground, new Vector3(.5f, -1, 0), new Vector2(25, 2));
        Block("Wall", Wall, new Vector3(-15.5f, -5, 0), new Vector2(1, 70));
        Block("Ledge", Obstacle, new Vector3(2.5f, 3.25f, 0), new Vector2(3, .5f));
        door = Block("Door", Wall, new Vector3(1.25f, 4.25f, 0), new Vector2(.5f, 1.5f));
        box = Block("Box", Movable, new Vector3(2.5f, 4, 0), new Vector2(1, 1));
        // Block already gave the box its Collider2D, so Step can make it fall and push it out of
        // solid boxes.
        box.AddComponent<Rigidbody2D>();
        button = new GameObject("Button");
        button.AddComponent<Animator>();
        Add<Button>(button, ("interact_layer", Mask(Movable)), ("connected_obj", door));

        var spawn = new GameObject("Spawn Point");
        spawn.transform.position = new Vector3(0, .5f, 0);
        player = Block("Player", 0, spawn.transform.position, new Vector2(1, 1));
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        // Transform.position multiplies local offsets by the parent's scale, so at player (0, .5)
        // facing right the shoulder is at (-.3, .8) and at (.3, .8) when localScale.x is -1.
        var shoulder = Child("Shoulder", player, new Vector3(-.3f, .3f, 0));
        var controller = Add<PlayerController>(player, ("speed", 5f), ("wallJumpEnable", true), ("wallSlidingSpeed", 1f),
            ("groundChecker", Child("Ground Checker", player, new Vector3(0, -.5f, 0))), ("groundLayer", Mask(Ground, Obstacle)),
            ("frontChecker", Child("Front Checker", player, new Vector3(.5f, 0, 0))), ("wallLayer", Mask(Wall)));

        circle = new GameObject("Magic Circle");
        // Copies the shoulder's position only: the circle has no parent and does not move with the
        // player.
        circle.transform.position = shoulder.position;
        circle.AddComponent<TrailRenderer>();
        Add<MagicCircleMovement>(circle, ("pc", controller), ("shoulderOfPlayer", shoulder), ("player", player.transform),
            ("speedForDeafultFollow", 5f), ("speedOfApproachingToCenter", 5f), ("speedOfMoveToTargetPos", 10f),
            ("object_layer", Mask(Movable)), ("obstacle_layer", Mask(Obstacle)), ("targetPrecious", 4f));

        // The tag lets Camera.main find it; at (0, 2), screen pixel (300, 550) maps to world point
        // (-5, 3).
        mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.transform.position = new Vector3(0, 2, -10);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<Animator>();
        cameraTarget = new GameObject("Second View");
        cameraTarget.transform.position = new Vector3(14, 2, -10);
        // Having no Rigidbody2D, the trigger never moves itself; Step calls OnTriggerEnter2D when
        // a body's box first overlaps it.
        Add<CameraTriggerBox>(Block("Camera Trigger", 0, new Vector3(7, 2, 0), new Vector2(1, 4), true),
            ("cc", mainCamera.AddComponent<CameraController>()), ("target_pos", cameraTarget.transform), ("transitionDuration", 1f));

        // Kept inactive as a template; Instantiate names its copies "Death Effect(Clone)", which
        // effects counts.
        var effect = new GameObject("Death Effect");
        effect.SetActive(false);
        Add<DeathTriggerBox>(Block("Death Box", 0, new Vector3(10, .25f, 0), new Vector2(1, .5f), true), ("deathParticleEffect", effect));
        Add<GameManager>(new GameObject("Game Manager"), ("box", box), ("spawnLocation", spawn.transform), ("deathParticleEffect", effect));
    }

    public IEnumerable<GameObject> effects => Engine.objects.Where(obj => obj.name == "Death Effect(Clone)");

    /// <summary>
    /// Runs one typed command and returns the state line; a line it can't read changes nothing and
    /// returns the commands.
    /// </summary>
    public string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Case-insensitive; a word that parses to no defined KeyCode, numeric or not, becomes
        // null, so "hold a x" fails its guard.
        var keys = words.Skip(1).Select(word => Enum.TryParse(word, true, out KeyCode key) && Enum.IsDefined(key) ? key : (KeyCode?)null).ToList();
        int frames = 1;
        KeyCode? pressed = null;
        switch (words.FirstOrDefault())
        {
            case "hold" when keys.Count > 0 && !keys.Contains(null):
                Input.heldKeys.Clear();
                Input.heldKeys.UnionWith(keys.Cast<KeyCode>());
                break;
            case "press" when keys.Count == 1 && keys[0] != null:
                // Add returns false for a key already held, so pressed stays null and the key
                // remains held after the frame instead of being released.
                pressed = Input.heldKeys.Add(keys[0].Value) ? keys[0] : null;
                break;
            case "mouse" when words.Length == 3 && float.TryParse(words[1], out var x) && float.TryParse(words[2], out var y):
                Input.mouseHeld = true;
                Input.mousePosition = new Vector3(x, y, 0);
                break;
            case "release" when words.Length == 1:
                Input.heldKeys.Clear();
                Input.mouseHeld = false;
                break;
            // "wait 0" runs no frame and only reports the state; every other accepted command runs
            // exactly one frame.
            case "wait" when words.Length == 2 && int.TryParse(words[1], out frames) && frames >= 0:
                break;
            // Every failed guard ends here before any Input field is written, so the state stays
            // as it was.
            default:
                return Commands;
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        if (pressed != null)
        {
            // Releasing after the frame makes press a one-frame tap: GetKeyDown sees it during
            // that frame only.
            Input.heldKeys.Remove(pressed.Value);
        }
        return Status();
    }

    public string Status()
    {
        var body = player.GetComponent<Rigidbody2D>();
        // scale reports facing as 1 or -1; timeScale prints with "0.##", so 0.16 shows as 0.16 and
        // 1 as 1.
        return $"player {Point(player.transform.position)} v {Point(body.velocity)} scale {player.transform.localScale.x}"
            + $" | circle {Point(circle.transform.position)} | box {Point(box.transform.position)}"
            + $" | door {(door.activeSelf ? "shown" : "hidden")} | camera {Point(mainCamera.transform.position)}"
            + $" | time {Time.timeScale:0.##} | player {Values(player)} | button {Values(button)}"
            + $" | camera {Values(mainCamera)} | effects {effects.Count()}";
    }

    static string Point(Vector3 v) => $"({v.x:0.00}, {v.y:0.00})";

    /// <summary>
    /// Floats print with two decimals; bools and other values use their own ToString.
    /// </summary>
    static string Values(GameObject owner) => string.Join(" ",
        owner.GetComponent<Animator>().values.Select(pair => $"{pair.Key}={(pair.Value is float f ? f.ToString("0.00") : pair.Value)}"));

    static GameObject Block(string name, int layer, Vector3 position, Vector2 size, bool isTrigger = false)
    {
        var block = new GameObject(name) { layer = layer };
        block.transform.position = position;
        var collider = block.AddComponent<Collider2D>();
        // Full width and height; Step and Physics2D halve it to get the box's extent around the
        // position.
        collider.size = size;
        collider.isTrigger = isTrigger;
        return block;
    }

    static Transform Child(string name, GameObject parent, Vector3 localPosition)
    {
        var child = new GameObject(name).transform;
        child.parent = parent.transform;
        child.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// Each layer adds its bit: Mask(Ground, Obstacle) is 64 + 128 = 192. Layers must be distinct,
    /// since Mask(6, 6) sums to 128, the bit of layer 7.
    /// </summary>
    static LayerMask Mask(params int[] layers) => layers.Sum(layer => 1 << layer);

    /// <summary>
    /// Adds the script and sets its serialized fields by name, as Unity's scene loader does.
    /// </summary>
    static T Add<T>(GameObject owner, params (string field, object value)[] fields) where T : MonoBehaviour, new()
    {
        var script = owner.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            // An unknown field name makes GetField return null, so SetValue throws; a value of the
            // wrong type throws too.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        }
        return script;
    }
}
