/*
 * Checks the single rules behind the player tasks: which title key resets the level, how the
 * loader maps user voxels to tiles, when folds and undos are refused, folds along other axes, the
 * player riding a fold, a blocked turret, and death by falling. Each test starts from the title
 * through GameTest and reaches its level through Play, ReadyToFold or PlayUserLevel.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and refusals that the jobs rest on.</summary>
public class RuleTests : GameTest {
    [Theory]
    [InlineData(true, "Space", false)]
    [InlineData(false, "U", true)]
    public void SwitchingModeOnTheTitleRestartsAtLevelOne(bool userMode, string key, bool userModeAfter) {
        // Level 3 is set before the key, so a result of 1 shows a restart and not a kept level.
        LevelLoader.LEVEL_NUM = 3;
        LevelLoader.USER_MODE = userMode;
        Run("key " + key);
        Assert.Equal("GameScene", Application.loadedLevelName);
        Assert.Equal(1, LevelLoader.LEVEL_NUM);
        Assert.Equal(userModeAfter, LevelLoader.USER_MODE);
    }

    [Fact]
    public void LoaderMapsEachColourToItsTileAtAnOffsetOf100AndReadsTheLastVoxel() {
        PlayUserLevel("102 100 102 ff00ff00", "103 100 102 ffff0000", "104 100 102 ff0000ff", "105 100 102 ffffff00",
                      "106 101 102 ff00ffff", "107 101 102 ffff00ff", "108 100 102 ff6e6e6e", "109 100 102 ff000000",
                      "110 100 102 ff800000", "111 100 102 ff123456");
        // The loader subtracts 100 from each coordinate, so 102 100 102 becomes 2 0 2.
        Assert.Equal("StartTileMaterial", At(2, 0, 2).renderer.material.name);
        Assert.Equal("LightTileMaterial", At(3, 0, 2).renderer.material.name);
        Assert.Equal("bender", At(4, 0, 2).tag);
        Assert.Equal("BendTileMaterial", At(4, 0, 2).renderer.material.name);
        Assert.Equal("ender", At(5, 0, 2).tag);
        // Voxels at y 101 become objects at y 1, so the turret and the gun stand on the floor row.
        Assert.Equal("Turret(Clone)", At(6, 1, 2).name);
        Assert.Equal("Gun(Clone)", At(7, 1, 2).name);
        Assert.Equal("CrackedTileMaterial", At(8, 0, 2).renderer.material.name);
        Assert.Equal("HelpTileMaterial", At(9, 0, 2).renderer.material.name);
        Assert.Equal("BloodyTileMaterial", At(10, 0, 2).renderer.material.name);
        // The last voxel, at 111 → 11, is checked so that a loader that stops one line early would
        // fail here.
        Assert.Equal("GreyTileMaterial", At(11, 0, 2).renderer.material.name);
    }

    [Theory]
    [InlineData(2, "4 0.5 6", "5 0.5 6", false)] // side by side: no layer between
    [InlineData(2, "3 0.5 8", "5 0.5 6", false)] // diagonal: the selection is cleared
    [InlineData(2, "5 0.5 6", "5 0.5 6", true)]  // the same block twice: it stays selected
    [InlineData(5, "4 0.5 6", "4 4 5.5", false)] // the player stands inside the cut
    public void FoldIsRefused(int level, string first, string second, bool stillSelected) {
        // Level 5 does not need the walk to 2 1.5 6, so only the level 2 cases use ReadyToFold.
        if (level == 2) ReadyToFold();
        else Play(level);
        Shoot(first, second);
        Assert.False(FoldSoundPlayed);
        Assert.Equal(stillSelected, Named("BendGuides").active);
        Run("frames 20");
        // After 20 frames no BendZone exists, which shows that the refused fold started nothing
        // later either.
        Assert.Null(Named("BendZone(Clone)"));
    }

    [Fact]
    public void UndoIsRefusedWithNothingToUndoAndWhileARedrawRuns() {
        ReadyToFold();
        // A single selected block followed by a right click plays no sound and clears the
        // selection.
        Run("aim 5 0.5 6", "click 0", "click 1");
        Assert.False(FoldSoundPlayed);
        Assert.False(Named("BendGuides").active);

        Shoot("5 0.5 6", "9 0.5 6");
        FoldSoundPlayed = false;
        // The undo comes with no frames after the fold, while its redraw runs.
        Run("click 1", "frames 10");
        Shoot("4 0.5 6", "6 0.5 6");
        Assert.False(FoldSoundPlayed);
        Run("frames 300");
        // The ender still at 9 0 6 shows that the first fold stood and that neither the undo nor
        // the second shot changed it.
        Assert.Equal("ender", At(9, 0, 6).tag);
    }

    [Theory]
    [InlineData(4, "2 0.5 4", "2 0.5 8", 2, 0, 8, "ender")]  // along Z
    [InlineData(5, "4 4 5.5", "4 8 5.5", 4, 5, 6, "bender")] // along Y, from below
    public void FoldClosesTheGapAlongEachAxis(int level, string first, string second, int x, int y, int z, string tag) {
        Play(level);
        // The level 5 case shoots from 4 4 5.5 up to 4 8 5.5, so the gap closes along y from
        // below.
        Shoot(first, second);
        Assert.True(FoldSoundPlayed);
        Run("frames 300");
        Assert.Equal(tag, At(x, y, z).tag);
    }

    [Fact]
    public void PlayerOnTheFarSideMovesWithTheFoldAndBackWithTheUndo() {
        Play(6);
        // The shots come far block first, and the player is moved to x 9 at once, with no frames
        // run.
        Shoot("9 0.5 6", "5 0.5 6");
        Assert.Equal(9, Named("Player").transform.position.x);
        Run("frames 300", "click 1");
        // The undo puts the player back at x 12, 3 units along x.
        Assert.Equal(12, Named("Player").transform.position.x);
    }

    [Fact]
    public void TurretStopsWithABlockBetween() {
        // The start tile is at 2 0 2, a floor runs along z to 2 0 6, the turret stands at 6 1 2
        // and one block stands at 4 1 4.
        PlayUserLevel("102 100 102 ff00ff00", "102 100 103 ffffffff", "102 100 104 ffffffff", "102 100 105 ffffffff",
                      "102 100 106 ffffffff", "104 101 104 ffffffff", "106 101 102 ff00ffff");
        Run("frames 70");
        TurretScript turret = Script<TurretScript>();
        Assert.True(turret.Effects.gameObject.active);
        // Walking 4 units to z 6 puts the block at 4 1 4 on the line from the turret at 6 2 to the
        // player at 2 6, viewed in x and z.
        Run("move 0 0 0.25 16");
        Assert.False(turret.Effects.gameObject.active);
        Assert.Equal(0, turret.audio.volume);
        float damage = Script<BloodScript>().Damage;
        Run("frames 60");
        // While the block is in the way the turret does no harm, so the damage fades below its
        // earlier value.
        Assert.True(Script<BloodScript>().Damage < damage);
    }

    [Fact]
    public void FallingBelowMinus30HurtsEveryStepSilentlyUntilDeath() {
        Play(1);
        BloodScript blood = Script<BloodScript>();
        // Two units toward -x walk the player off the floor, and after 150 frames of falling there
        // is still no damage.
        Run("move -0.25 0 0 8", "frames 150");
        Assert.True(blood.Damage <= 0);
        Run("frames 20");
        Assert.True(blood.Damage > 0.8f);
        // Damage from the fall comes without the hit sound that a turret hit plays.
        Assert.False(blood.audio.isPlaying);
        Assert.Equal("DeathScene", Application.loadedLevelName);
    }
}
