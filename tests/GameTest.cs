/*
 * Shared base for the xUnit game tests: each test builds a fresh game from static state, then
 * feeds it text commands such as key, frames, move, aim and click through Game.Execute. Tests then
 * locate objects by name, by drawn position or by component in Engine.Objects and assert on them.
 * All of this state is static and shared, so the assembly attribute below turns off parallel test
 * runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from the title screen, as the program starts, and drives it with typed commands.</summary>
public abstract class GameTest {
    /// <summary>
    /// LevelLoader and Engine keep static fields that survive from one test to the next, so they
    /// are reset before Game.Start brings up the title screen.
    /// </summary>
    protected GameTest() {
        LevelLoader.LEVEL_NUM = 1;
        LevelLoader.USER_MODE = false;
        LevelLoader.GUN_AQUIRED = false;
        Engine.QuitRequested = false;
        Game.Start();
    }

    protected static void Run(params string[] lines) {
        // Command output is sent to TextWriter.Null and dropped; tests check results through
        // objects, never through printed text.
        foreach (string line in lines) Game.Execute(line, TextWriter.Null);
    }

    /// <summary>
    /// USER_MODE is false from the constructor, so Space on the title keeps the chosen level rather
    /// than restarting at 1.
    /// </summary>
    protected static void Play(int level) {
        LevelLoader.LEVEL_NUM = level;
        Run("key Space", "frames 5");
    }

    /// <summary>Level 2: takes the gun and stands at 2 1.5 6, in sight of the bend blocks.</summary>
    protected static void ReadyToFold() {
        Play(2);
        Run("move 0 0 0.25 16");
    }

    protected static void Shoot(string first, string second) {
        // The first left click selects a block and the second tries to fold toward it.
        Run("aim " + first, "click 0", "aim " + second, "click 0");
    }

    protected static void PlayUserLevel(params string[] voxels) {
        string folder = Path.Combine(Application.dataPath, "user_levels");
        Directory.CreateDirectory(folder);
        // The count of voxels goes on the third line, and the voxel lines follow six header lines.
        File.WriteAllLines(Path.Combine(folder, "level1.cko"), new[] { "", "", voxels.Length.ToString(), "", "", "" }.Concat(voxels));
        LevelLoader.USER_MODE = true;
        Run("key U", "frames 5");
    }

    protected static GameObject Named(string name) {
        // This returns the first match, active or not, and null when none exists.
        return Engine.Objects.FirstOrDefault(gameObject => gameObject.name == name);
    }

    /// <summary>The drawn thing at a point.</summary>
    protected static GameObject At(float x, float y, float z) {
        // Only active objects with a renderer count, and their positions must lie within 0.01 of
        // the point, so the result is null when nothing is drawn there.
        return Engine.Objects.FirstOrDefault(gameObject => gameObject.active && gameObject.renderer != null
            && (gameObject.transform.position - new Vector3(x, y, z)).magnitude < 0.01f);
    }

    protected static T Script<T>() {
        // First throws when no object has a T component, so a test fails at once rather than
        // getting null.
        return Engine.Objects.Select(gameObject => gameObject.GetComponent<T>()).First(found => found != null);
    }

    protected static bool FoldSoundPlayed {
        get { return Script<WeaponManager>().audio.isPlaying; }
        // The setter exists so that a test can clear the flag before an action, which lets a later
        // true show that a new sound was played.
        set { Script<WeaponManager>().audio.isPlaying = value; }
    }
}
