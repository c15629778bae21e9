// The console host: it plays the engine's part for the game's scripts. It builds the scenes and prefabs that
// the engine's editor held (shapes and art are blank placeholders), runs frames, moves the player, takes
// typed commands for keyboard and mouse, and prints what is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Game {
    /// <summary>How fast the player falls while it is not grounded, in units a second.</summary>
    public const float FallSpeed = 10;
    /// <summary>The camera's place above the player's centre when it is at rest.</summary>
    const float CameraHeight = 0.9f;

    static GameObject voxelPrefab, bendZonePrefab, turretPrefab, gunPrefab, endPrefab;
    static Dictionary<FieldInfo, Material> materials = new Dictionary<FieldInfo, Material>();

    public static void Main() {
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Execute(line, Console.Out);
    }

    /// <summary>Makes the assets once, registers the scenes and loads the title, as the engine starts.</summary>
    public static void Start() {
        if (voxelPrefab == null) MakeAssets();
        Engine.Scenes["Splash"] = BuildSplash;
        Engine.Scenes["GameScene"] = BuildGameScene;
        Engine.Scenes["DeathScene"] = () => new GameObject("DeathScreen").AddComponent<DeathSceneScript>();
        Engine.LoadLevel("Splash");
    }

    /// <summary>Runs one typed command.</summary>
    public static void Execute(string line, TextWriter output) {
        // Words are split on single spaces with empty entries dropped, so extra spaces between
        // words change nothing, and a blank line does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try {
            switch (words[0]) {
                case "frames":
                    // "frames 5" runs five frames with no walking step; a zero or negative count
                    // runs none.
                    for (int i = int.Parse(words[1]); i > 0; i--) Frame(default(Vector3));
                    break;
                case "key":
                    // An unknown key name makes Enum.Parse throw ArgumentException, which the
                    // catch below reports as unreadable.
                    KeyCode key = Enum.Parse<KeyCode>(words[1]);
                    for (int i = 0; i < Count(words, 2); i++) {
                        // "key Space 3" runs three frames. Space counts as newly pressed only in
                        // the first frame (i == 0) and as held in all three, because Input is
                        // cleared after every frame and pressed again here.
                        Input.PressKey(key, i == 0);
                        Frame(default(Vector3));
                    }
                    break;
                case "click":
                    // The button is down for this one frame only, since Input is cleared when the
                    // frame ends.
                    Input.PressMouseButton(int.Parse(words[1]));
                    Frame(default(Vector3));
                    break;
                case "aim":
                    Aim(Point(words));
                    break;
                case "move":
                    // "move 0.1 0 0 5" walks 0.1 along x in each of five frames, and the count is
                    // 1 when the fifth word is missing. Fewer than three numbers make Point index
                    // past its array, which is caught as unreadable.
                    for (int i = Count(words, 4); i > 0; i--) Frame(Point(words));
                    break;
                case "show":
                    Show(output);
                    break;
                default:
                    throw new FormatException();
            }
        } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException) {
            output.WriteLine("can't read: " + line);
        }
    }

    /// <summary>
    /// The optional count at words[index], or 1 when the command stops before that word.
    /// </summary>
    static int Count(string[] words, int index) {
        return words.Length > index ? int.Parse(words[index]) : 1;
    }

    /// <summary>
    /// The invariant culture makes a decimal point read as one whatever the machine's locale. Any
    /// words after the third number are ignored here.
    /// </summary>
    static Vector3 Point(string[] words) {
        float[] v = words.Skip(1).Take(3).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    /// <summary>
    /// The first running object tagged "player", or null in a scene with no such object.
    /// </summary>
    static GameObject Player() {
        return Engine.Objects.FirstOrDefault(gameObject => gameObject.tag == "player");
    }

    /// <summary>One frame: the player walks by step and falls while it is not grounded, then the scripts run.</summary>
    static void Frame(Vector3 step) {
        GameObject player = Player();
        if (player != null) {
            CharacterController controller = player.GetComponent<CharacterController>();
            // With deltaTime at 0.02, this adds a 0.2 drop to the step each frame. A downward Move
            // then stops on the top of a solid box, so the player lands instead of sinking.
            if (!controller.isGrounded) step.y -= FallSpeed * Time.deltaTime;
            controller.Move(step);
        }
        // This runs even with no player, so the other scenes still advance.
        Engine.Frame();
    }

    /// <summary>
    /// Turns the player and tilts its camera through the "Mouse Y" axis so that it looks at target from
    /// where the camera rests while the player stands still.
    /// </summary>
    static void Aim(Vector3 target) {
        // Takes the first CustomMouseLook among the running objects, and uses its transform's
        // parent as the player, as BuildGameScene places the camera under the player.
        CustomMouseLook look = Engine.Objects.Select(gameObject => gameObject.GetComponent<CustomMouseLook>()).FirstOrDefault(found => found != null);
        if (look != null) {
            // The offset from the camera's resting point to the target: the player's position
            // raised by CameraHeight.
            Vector3 to = target - look.transform.parent.position - new Vector3(0, CameraHeight, 0);
            // Yaw is set directly: atan2(x, z) gives the heading from +z toward +x, so an offset
            // of (1, 0, 1) faces 45 degrees. Pitch is left to the script.
            look.transform.parent.rotation = Quaternion.Euler(0, Mathf.Rad2Deg * (float)Math.Atan2(to.x, to.z), 0);
            float tilt = look.transform.localEulerAngles.x;
            // Euler x comes back in 0..360, and this maps it to -180..180, so a tilt of 350
            // becomes -10.
            if (tilt > 180) tilt -= 360;
            // The target's elevation above the horizontal, in degrees.
            float wanted = Mathf.Rad2Deg * (float)Math.Atan2(to.y, Math.Sqrt(to.x * to.x + to.z * to.z));
            // A positive Euler x tilts the view down, so the view's elevation is -tilt and the gap
            // to close is wanted + tilt. Dividing by sensitivityY turns that angle into an axis
            // reading. Example: a view tilted 10 down and a target 20 up give 30 / sensitivityY.
            Input.SetAxis("Mouse Y", (wanted + tilt) / look.sensitivityY);
        }
        // The axis holds only through this frame, since Input is cleared at its end. With no
        // CustomMouseLook found, the frame still runs.
        Frame(default(Vector3));
    }

    /// <summary>
    /// Two decimals, invariant culture, space-separated: 1.5f and -2f print as "1.50 -2.00".
    /// </summary>
    static string Text(params float[] values) {
        return string.Join(" ", values.Select(value => value.ToString("0.00", CultureInfo.InvariantCulture)));
    }

    /// <summary>Prints the scene, the level, the player and every drawn thing, light and overlay.</summary>
    public static void Show(TextWriter output) {
        output.WriteLine("scene " + Application.loadedLevelName);
        output.WriteLine("level " + LevelLoader.LEVEL_NUM + (LevelLoader.USER_MODE ? " user" : " built-in")
                         + (LevelLoader.GUN_AQUIRED ? ", gun held" : ", gun not held"));
        GameObject player = Player();
        if (player != null)
            output.WriteLine("player " + Text(player.transform.position.x, player.transform.position.y, player.transform.position.z));
        // Only each object's own active flag is checked, so a child left active under an inactive
        // parent is still printed. One object can give up to three lines: drawn, light and
        // overlay.
        foreach (GameObject gameObject in Engine.Objects.Where(gameObject => gameObject.active)) {
            Vector3 at = gameObject.transform.position;
            Renderer renderer = gameObject.renderer;
            Light light = gameObject.GetComponent<Light>();
            GUITexture overlay = gameObject.GetComponent<GUITexture>();
            if (renderer != null)
                output.WriteLine("drawn " + gameObject.name + (renderer.material != null ? " " + renderer.material.name : "") + " " + Text(at.x, at.y, at.z));
            // Disabled lights, such as the voxel's light as MakeAssets builds it, are left out.
            if (light != null && light.enabled)
                output.WriteLine("light " + Text(at.x, at.y, at.z) + " colour " + Text(light.color.r, light.color.g, light.color.b));
            if (overlay != null)
                output.WriteLine("overlay " + gameObject.name + " colour " + Text(overlay.color.r, overlay.color.g, overlay.color.b, overlay.color.a));
        }
    }

    /// <summary>
    /// Makes a named object under parent at a local offset. It also joins the running scene, as
    /// every new GameObject does.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// Every object made here joins the running scene when it is constructed, so MakeAsset must
    /// take each tree out afterwards. Objects nested by Child leave with their root.
    /// </summary>
    static void MakeAssets() {
        voxelPrefab = new GameObject("Voxel");
        voxelPrefab.AddComponent<Collider>();
        voxelPrefab.AddComponent<Renderer>();
        // The voxel's light sits one unit above the voxel's centre and starts disabled.
        Child(voxelPrefab, "VoxelLight", new Vector3(0, 1, 0)).AddComponent<Light>().enabled = false;

        bendZonePrefab = new GameObject("BendZone");
        bendZonePrefab.AddComponent<BendZoneScript>();
        bendZonePrefab.AddComponent<Renderer>();

        turretPrefab = new GameObject("Turret");
        turretPrefab.AddComponent<Collider>();
        turretPrefab.AddComponent<Renderer>();
        GameObject head = Child(turretPrefab, "TurretHead", default(Vector3));
        TurretScript turret = head.AddComponent<TurretScript>();
        head.AddComponent<AudioSource>();
        GameObject effects = Child(head, "TurretEffects", new Vector3(0, 0, 0.6f));
        // The turret effects start inactive, so neither they nor their scripts run until something
        // activates them.
        effects.active = false;
        effects.AddComponent<TurretFlashScript>();
        effects.AddComponent<Renderer>();
        effects.AddComponent<Light>();
        effects.AddComponent<TurretLightScript>();
        // A link inside the prefab's tree. Instantiate repoints a clone's copy of it at that
        // clone's own effects.
        turret.Effects = effects.transform;

        gunPrefab = new GameObject("Gun") { tag = "gunner" };
        // As a trigger, the gun raises OnTriggerEnter on the player through
        // CharacterController.Touch when they overlap. Floors skip triggers, so the player can't
        // stand on it.
        gunPrefab.AddComponent<Collider>().isTrigger = true;
        gunPrefab.AddComponent<Renderer>();

        endPrefab = new GameObject("End");
        endPrefab.AddComponent<Renderer>();

        // Run after every prefab is built, so no part of a prefab stays in the scene that Start
        // loads next.
        foreach (GameObject asset in new[] { voxelPrefab, bendZonePrefab, turretPrefab, gunPrefab, endPrefab })
            Engine.MakeAsset(asset);
        // Each public Material field of LevelLoader gets a Material named after that field. Show
        // prints that name for any renderer that holds it.
        foreach (FieldInfo field in typeof(LevelLoader).GetFields().Where(field => field.FieldType == typeof(Material)))
            materials[field] = new Material(field.Name);
    }

    static void BuildSplash() {
        SplashCameraScript splash = new GameObject("SplashCamera").AddComponent<SplashCameraScript>();
        splash.targetY = 10;
        splash.UserLevelsEnabled = true;
        // Created inactive, so Show doesn't list it until a script activates it.
        GameObject spaceText = new GameObject("SpaceText") { active = false };
        spaceText.AddComponent<Renderer>();
        splash.spaceText = spaceText.transform;
    }

    static GameObject Overlay(string name) {
        GameObject overlay = new GameObject(name);
        overlay.AddComponent<GUITexture>();
        overlay.AddComponent<AudioSource>();
        return overlay;
    }

    /// <summary>
    /// Builds a fresh LevelLoader and player each time GameScene loads. The prefabs and materials
    /// are shared across every load.
    /// </summary>
    static void BuildGameScene() {
        GameObject level = new GameObject("Level");
        LevelLoader loader = level.AddComponent<LevelLoader>();
        loader.VoxelPrefab = voxelPrefab;
        loader.BendZonePrefab = bendZonePrefab.transform;
        loader.TurretPrefab = turretPrefab.transform;
        loader.GunPrefab = gunPrefab.transform;
        loader.EndPrefab = endPrefab.transform;
        // Writes each stored Material back into the new loader's matching field.
        foreach (KeyValuePair<FieldInfo, Material> material in materials)
            material.Key.SetValue(loader, material.Value);

        GameObject player = new GameObject("Player") { tag = "player" };
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        PlayerScript playerScript = player.AddComponent<PlayerScript>();
        // The camera sits CameraHeight above the player's centre, the resting point that Aim
        // assumes.
        GameObject camera = Child(player, "FPSCamera", new Vector3(0, CameraHeight, 0));
        CustomMouseLook look = camera.AddComponent<CustomMouseLook>();
        WeaponManager weapon = camera.AddComponent<WeaponManager>();
        camera.AddComponent<AudioSource>();
        GameObject gunCamera = Child(camera, "GunCamera", default(Vector3));
        gunCamera.AddComponent<Renderer>();
        GameObject weaponFlash = Child(gunCamera, "WeaponFlash", default(Vector3));
        weaponFlash.AddComponent<WeaponFlashScript>().GunCamera = gunCamera;
        weaponFlash.AddComponent<AudioSource>();
        GameObject bendGuides = new GameObject("BendGuides") { active = false };
        bendGuides.AddComponent<Renderer>();
        // Each overlay carries a GUITexture, so Show prints it with its colour.
        GameObject flashLayer = Overlay("FlashLayer");
        flashLayer.AddComponent<FlashScript>();
        GameObject bloodLayer = Overlay("BloodLayer");
        bloodLayer.AddComponent<BloodScript>();

        // These links are all set while the scene is built, before any frame runs, so each script
        // already has them when its Start is called.
        playerScript.FlashLayer = flashLayer;
        playerScript.BloodLayer = bloodLayer;
        look.IsRockig = true;
        look.GunCamera = gunCamera;
        look.BloodFlash = bloodLayer;
        weapon.globalScript = level;
        weapon.weaponFlash = weaponFlash;
        weapon.bendGuides = bendGuides;
        weapon.weaponCamera = gunCamera;
        loader.Player = player.transform;
        loader.FPSCamera = camera.transform;
    }
}
