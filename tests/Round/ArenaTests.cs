/*
 * Checks the arena set up by the first frame: four walls, a 4x4 spawn grid, a hidden player
 * holding the default weapon, and a fader that fades out over about a second.
 */
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaTests : SceneTest
{
    [Fact]
    public void StartBuildsWallsAndSpawnGridHidesPlayersAndFadesIn()
    {
        Scene.Player.CurrentHP = Scene.Player.MaxHP;
        Host.Step();
        var game = Scene.Game;
        // halfHeight is 10·tan(30°) ≈ 5.774 and halfWidth is that times 16/9 ≈ 10.264. Each wall
        // sits 10 units beyond its edge.
        float halfHeight = 10f * (float)System.Math.Tan(System.Math.PI / 6), halfWidth = halfHeight * 16f / 9f;

        Assert.Equal(4, game.Walls.Count);
        Assert.Equal(-halfWidth - 10f, game.Walls[0].transform.position.x, 3);
        Assert.Equal(halfWidth + 10f, game.Walls[1].transform.position.x, 3);
        Assert.Equal(halfHeight + 10f, game.Walls[2].transform.position.y, 3);
        Assert.Equal(-halfHeight - 10f, game.Walls[3].transform.position.y, 3);
        Assert.Equal(2f * halfHeight, game.Walls[0].transform.localScale.y, 3);
        Assert.All(game.Walls, wall => Assert.True(wall.activeSelf));

        // The grid holds the 16 inner points on fifths: the first x is −10.264 + 4.106 ≈ −6.158,
        // and the last y is −5.774 + 9.238 ≈ 3.464.
        Assert.Equal(16, game.ValidSpawnPositions.Count);
        Assert.Equal(-halfWidth + 2f * halfWidth / 5f, game.ValidSpawnPositions[0].x, 3);
        Assert.Equal(-halfHeight + 2f * halfHeight * 4f / 5f, game.ValidSpawnPositions.Last().y, 3);

        Assert.False(Scene.Player.gameObject.activeSelf);
        Assert.IsType<BasicShooter>(Scene.Player.Weapon);
        Assert.Same(Scene.Player.WeaponParent, Scene.Player.Weapon.transform.parent);

        var fader = Scene.Game.Fader.GetComponent<Image>().color;
        // After one frame the fader is just below fully opaque.
        Assert.True(fader.a > 0.9f && fader.a < 1f);
        Host.Run(1.1f);
        Assert.Equal(0f, Scene.Game.Fader.GetComponent<Image>().color.a);
    }
}
