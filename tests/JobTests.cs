/*
 * Each test runs a whole player task through the command interface: the title screen, building a
 * level, folding and undoing, taking the gun, finishing a level, the turret, damage and death, and
 * mouse look with footsteps. Tests start from the title screen through GameTest, pick a level with
 * Play or ReadyToFold, then step frames and check positions, tags, materials and flags.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job in JOBS.md, run from the host as a player would.</summary>
public class JobTests : GameTest {
    [Fact]
    public void TitleShowsTheTextNearItsTargetThenSpaceKeepsTheLevelAndEscapeQuits() {
        // The text is still hidden after 200 frames and shows once 240 have passed.
        Run("frames 200");
        Assert.False(Named("SpaceText").active);
        Run("frames 40");
        Assert.True(Named("SpaceText").active);
        LevelLoader.LEVEL_NUM = 3;
        // The level is set to 3 just before Space, and the turret at 4 1 6 proves that level 3
        // loaded instead of a reset to 1.
        Run("key Space", "frames 5");
        Assert.Equal("GameScene", Application.loadedLevelName);
        Assert.Equal("Turret(Clone)", At(4, 1, 6).name);

        Engine.LoadLevel("Splash");
        Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LevelIsBuiltWithItsTilesLightsEndMarkersAndPlayerOnTheStart() {
        Play(1);
        // The 22 voxels and 15 end markers are counts for level 1 only.
        Assert.Equal(22, Engine.Objects.Count(gameObject => gameObject.name == "Voxel(Clone)"));
        Assert.Equal("LightTileMaterial", At(2, 0, 5).renderer.material.name);
        Assert.Equal("HelpTileMaterial", At(2, 0, 7).renderer.material.name);
        Assert.Equal("ender", At(2, 0, 8).tag);
        Assert.Equal(15, Engine.Objects.Count(gameObject => gameObject.name == "End(Clone)"));
        // Only lights that are enabled are collected, because lights that stay off are still
        // present in Engine.Objects.
        Vector3[] lights = Engine.Objects.Where(gameObject => gameObject.GetComponent<Light>() is Light light && light.enabled)
                                         .Select(gameObject => gameObject.transform.position).ToArray();
        // The light tile at 1 0 5 has a block above it, so its light stays off.
        Assert.Equal(new[] { new Vector3(2, 1, 2), new Vector3(2, 1, 5), new Vector3(2, 1, 8) }, lights);
        // The player stands at 2 1.5 2, which is 1.5 above the start tile height, and is grounded
        // from the start.
        Assert.Equal(new Vector3(2, 1.5f, 2), Named("Player").transform.position);
        Assert.True(Named("Player").GetComponent<CharacterController>().isGrounded);
        Assert.True(Screen.lockCursor);
    }

    [Fact]
    public void TwoBendBlocksInLineFoldTheLevel() {
        ReadyToFold();
        GameObject gunCamera = Named("GunCamera");
        // The gun camera sits at local z 0 until a shot pushes it forward, and the flash scale
        // grows above 0 on that same shot.
        Assert.Equal(0, gunCamera.transform.localPosition.z);
        Run("aim 5 0.5 6", "click 0");
        Assert.True(Named("BendGuides").active);
        Assert.True(gunCamera.transform.localPosition.z > 0);
        Assert.True(Named("WeaponFlash").transform.localScale.x > 0);

        // The second bend block at x 9 lies in line with the first at x 5 along x, leaving the
        // layer from x 6 to 8 between them.
        Run("aim 9 0.5 6", "click 0", "frames 20");
        Assert.True(FoldSoundPlayed);
        Assert.False(Named("BendGuides").active);
        Assert.True(Script<CustomMouseLook>().IsShaking);
        Assert.NotNull(Named("BendZone(Clone)"));
        Run("frames 300");
        // The ender that an undo shows at 12 0 6 ends here at 9 0 6, 3 units nearer, and 12 0 6 is
        // left empty.
        Assert.Equal("ender", At(9, 0, 6).tag);
        Assert.Null(At(12, 0, 6));
        Assert.Null(Named("Gun(Clone)"));
        // The player stood on the near side of the cut, so the fold leaves the player at 2 1.5 6.
        Assert.Equal(new Vector3(2, 1.5f, 6), Named("Player").transform.position);
    }

    [Fact]
    public void UndoBringsBackTheCutAndRedrawsBothSides() {
        ReadyToFold();
        Shoot("5 0.5 6", "9 0.5 6");
        Run("frames 300");
        // The flag is still set from the fold, so it is cleared before the right click so that
        // only the undo can set it again.
        FoldSoundPlayed = false;
        Run("click 1");
        Assert.True(FoldSoundPlayed);
        // The restored gap is empty: the redraw goes past it to the far side.
        Run("frames 300");
        // After the undo, the bend block is back at 9 0 6 and the ender is back at 12 0 6, the
        // places the fold had moved them from.
        Assert.Equal("bender", At(9, 0, 6).tag);
        Assert.Equal("ender", At(12, 0, 6).tag);
        Assert.Null(At(6, 0, 6));
    }

    [Fact]
    public void GunIsTakenByWalkingIntoIt() {
        Play(2);
        // Before the gun is taken, the gun camera is hidden and a left click on a bend block
        // selects nothing.
        Assert.False(Named("GunCamera").active);
        Run("aim 5 0.5 6", "click 0");
        Assert.False(Named("BendGuides").active);
        Assert.NotNull(Named("Gun(Clone)"));
        // Eight steps of 0.25, 2 units in all, walk the player into the gun.
        Run("move 0 0 0.25 8");
        Assert.True(LevelLoader.GUN_AQUIRED);
        Assert.Null(Named("Gun(Clone)"));
        Assert.True(Named("GunCamera").active);
    }

    [Fact]
    public void ReachingTheEndLoadsTheNextLevelOnceWithAFlash() {
        Play(1);
        // Twenty-four steps of 0.25 carry the player 6 units from z 2 to z 8, onto the ender at 2
        // 0 8.
        Run("move 0 0 0.25 24", "frames 3");
        Assert.Equal(2, LevelLoader.LEVEL_NUM);
        // The gun at 2 1 4 shows that level 2 is now built.
        Assert.Equal("Gun(Clone)", At(2, 1, 4).name);
        Assert.True(Named("FlashLayer").GetComponent<GUITexture>().color.a > 0.9f);
        Run("frames 100");
        Assert.Equal(0, Named("FlashLayer").GetComponent<GUITexture>().color.a);
        // The level is still 2 after 100 more frames, so standing on the end does not advance the
        // level a second time.
        Assert.Equal(2, LevelLoader.LEVEL_NUM);
    }

    [Fact]
    public void TurretLocksOnAfterASecondAndHurts() {
        Play(3);
        Run("frames 40");
        TurretScript turret = Script<TurretScript>();
        // The turret aims 0.2 above the player's position, and the facing check compares unit
        // vectors within 0.01.
        Vector3 toPlayer = Named("Player").transform.position + new Vector3(0, 0.2f, 0) - turret.transform.position;
        Assert.True((turret.transform.forward - toPlayer / toPlayer.magnitude).magnitude < 0.01f);
        Assert.False(turret.Effects.gameObject.active);
        Assert.Equal(0, turret.audio.volume);
        Assert.True(Script<BloodScript>().Damage <= 0);
        // At 40 frames the turret already faces the player but is silent and does no harm, and by
        // 100 frames it fires, plays at full volume and has dealt damage.
        Run("frames 60");
        Assert.True(turret.Effects.gameObject.active);
        Assert.Equal(1, turret.audio.volume);
        Assert.True(Script<BloodScript>().Damage > 0);
    }

    [Fact]
    public void HitsAddDamageThatFadesAndTintsUntilDeath() {
        Play(1);
        BloodScript blood = Script<BloodScript>();
        Script<CustomMouseLook>().Hit();
        // Each hit adds 0.2 damage.
        Assert.Equal(0.2f, blood.Damage, 2);
        Assert.True(blood.audio.isPlaying);
        Run("frames 50");
        // After 50 frames the damage has faded from 0.2 to 0.1.
        Assert.Equal(0.1f, blood.Damage, 2);
        // The tint is a fixed dark red, and its alpha equals the current damage.
        Assert.Equal(new Color(0.5f, 0, 0, blood.Damage), blood.guiTexture.color);
        // Four more hits take the damage from about 0.1 to about 0.9, and a single frame then
        // loads DeathScene.
        for (int i = 0; i < 4; i++) Script<CustomMouseLook>().Hit();
        Run("frames 1");
        Assert.Equal("DeathScene", Application.loadedLevelName);
    }

    [Theory]
    [InlineData(3, "Space", "GameScene", 3)]
    [InlineData(3, "Escape", "Splash", 3)]
    [InlineData(9, "Space", "Splash", 1)]
    public void DeathScreenPlaysAgainOrGoesToTheTitle(int level, string key, string scene, int levelAfter) {
        LevelLoader.LEVEL_NUM = level;
        Engine.LoadLevel("DeathScene");
        Run("key " + key);
        Assert.Equal(scene, Application.loadedLevelName);
        Assert.Equal(levelAfter, LevelLoader.LEVEL_NUM);
    }

    [Fact]
    public void MouseTiltsTheCameraUpTo60DegreesAndWalkingBobsWithFootsteps() {
        Play(1);
        Transform camera = Named("FPSCamera").transform;
        // Aiming far above gives a pitch of 300, which is -60, and aiming far below gives 60, so
        // the tilt is clamped at 60 degrees each way.
        Run("aim 2 100 2");
        Assert.Equal(300, camera.localEulerAngles.x, 2);
        Run("aim 2 -100 2");
        Assert.Equal(60, camera.localEulerAngles.x, 2);

        Run("move 0 0 0.12");
        // Walking 0.12 plays footsteps at volume 1, and a further 0.04 brings the volume down to
        // 0.5.
        Assert.Equal(1, Named("Player").GetComponent<AudioSource>().volume, 3);
        Run("move 0 0 0.04");
        Assert.Equal(0.5f, Named("Player").GetComponent<AudioSource>().volume, 3);
        // The side bob is sin(t times 8) times 0.1, taken at the previous frame's time, which is
        // Time.time minus Time.deltaTime.
        Assert.Equal(Mathf.Sin((Time.time - Time.deltaTime) * 8) * 0.1f, camera.localPosition.x, 3);
    }
}
