/*
 * Tests of firing and enemies boot the game through the GameTest base, drive it with text commands
 * passed to Run, and then inspect blocks, bullet counts, enemy lists and PlayerPrefs. Each test
 * starts with Start() and mostly waits 2.6 s before input; until then, shots are refused.
 * EnemyAhead parks the first enemy 0.24 above the tank so that one shot kills it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FiringTests : GameTest {
	[Fact]
	public void SpaceFiresAndTheShellBreaksTheBricksAhead() {
		Start();
		// The tank's only bullet is in use while the shell flies. It returns within 0.5 s, once
		// the shell has broken bricks [47,21] and [47,22]; [47,20] behind them stays.
		Run("wait 2.6", "hold space 0.1");
		Assert.Equal(0, Tank.NumBullet);
		Run("wait 0.5");
		Assert.Equal(1, Tank.NumBullet);
		Assert.False(Game.Blocks[47, 21].gameObject.activeSelf || Game.Blocks[47, 22].gameObject.activeSelf);
		Assert.True(Game.Blocks[47, 20].gameObject.activeSelf);
	}

	[Fact]
	public void OnlyALevelFourShellBreaksStone() {
		Start();
		// Two shots at the starting level leave the stone block [42,20] standing. After Level is
		// set to 4, one shot removes [42,20] and [42,22].
		Run("wait 2.6", "click fire", "wait 1", "click fire", "wait 1");
		Assert.True(Game.Blocks[42, 20].gameObject.activeSelf);
		Tank.Level = 4;
		Run("click fire", "wait 1");
		Assert.False(Game.Blocks[42, 20].gameObject.activeSelf || Game.Blocks[42, 22].gameObject.activeSelf);
	}

	[Fact]
	public void NoShotBeforeTheDoorsOpenNorFromADestroyedTank() {
		Start();
		Run("hold space 0.1");
		Assert.Equal(0, Count("PlayerBullet"));
		Run("wait 2.6");
		// With CanAttack false, clicking fire after the doors open still spawns no shell.
		Tank.CanAttack = false;
		Run("click fire");
		Assert.Equal(0, Count("PlayerBullet"));
	}

	[Fact]
	public void ShellsCrossWaterAndOnlyThePlayersBreakBricks() {
		Start();
		Enemies.Total = 0;
		Run("wait 2.6");
		var shell = Shell("PlayerBullet", Tank.transform.position, Vector2.left * 4);
		Run("wait 0.5");
		// A player shell moving left at 4 units/s is past block [50,18] in x within 0.5 s, so that
		// block did not stop it.
		Assert.True(shell.transform.position.x < Game.Blocks[50, 18].transform.position.x);
		// An enemy shell fired upward from the tank's front leaves brick [47,21] standing and is
		// itself gone within 0.5 s.
		Shell("EnemyBullet", Tank.transform.position + new Vector3(0, .24f, 0), Vector2.up * 4);
		Run("wait 0.5");
		Assert.True(Game.Blocks[47, 21].gameObject.activeSelf);
		Assert.Equal(0, Count("EnemyBullet"));
	}
}

public class EnemyTests : GameTest {
	[Fact]
	public void EnemiesComeMoveFireAndDieWhenHit() {
		Start();
		Run("wait 2.4");
		Assert.Empty(Enemies.Enemys);
		Run("wait 0.2");
		var first = Enemies.Enemys.Single();
		var spawn = first.transform.position;
		Run("wait 3.1");
		Assert.NotEqual(spawn, first.transform.position);
		Assert.Equal(2, Enemies.Enemys.Count);
		// Polls in 0.2 s steps for at most 10 s until any enemy shell exists.
		for (int i = 0; i < 50 && Count("EnemyBullet") == 0; i++) Run("wait 0.2");
		Assert.NotEqual(0, Count("EnemyBullet"));
		var enemy = EnemyAhead();
		Run("click fire", "wait 0.3");
		// Unity's overloaded == makes a destroyed object compare equal to null, so this checks
		// that the enemy was destroyed.
		Assert.True(enemy == null);
		Assert.DoesNotContain(enemy, Enemies.Enemys);
		Assert.Equal(1, Enemies.Killed);
		Assert.Contains("Boom", Playing());
		Assert.Equal("100", Object.FindObjectsOfType<ScoreView>().Single().GetComponent<TextMesh>().text);
		Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Explosion");
	}

	[Fact]
	public void BlockedEnemyTurnsAway() {
		Start();
		Run("wait 2.6");
		var enemy = EnemyAhead();
		// Clearing Look unfreezes the parked enemy, which faces the tank. Within 0.3 s it must
		// have turned off Down.
		Enemies.Look = false;
		Run("wait 0.3");
		Assert.NotEqual(Direct.Down, enemy.Direct);
	}

	[Fact]
	public void LastEnemyGoneCompletesTheStage() {
		Start();
		Run("wait 2.6");
		// Marks every enemy as already spawned, so killing the parked one is what the
		// stage-complete check (GameState 1) waits for.
		Enemies.Spawned = Enemies.Total;
		EnemyAhead();
		Run("click fire", "wait 0.3");
		Assert.Equal(1, Game.GameState);
		// Select is lazy; the prefs are read when Assert.Equal enumerates them.
		var saved = new[] { "Save", "CurrentLift", "CurrentLevel", "HasGun" }.Select(PlayerPrefs.GetInt);
		Assert.Equal(new[] { 1, 3, 1, 0 }, saved);
	}
}
