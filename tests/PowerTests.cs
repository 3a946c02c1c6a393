/*
 * Tests of gifts, lives, the game-over board and the protecting walls build situations directly
 * through the GameTest helpers: Collect drops a gift of a given type on the tank, and
 * HitByEnemyShell fires an enemy shell at it from 0.36 above. Lives, levels, GameState, popups and
 * wall activity are then checked after timed waits.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class GiftTests : GameTest {
	[Fact]
	public void BonusTankDropsAGiftThatTheTankPicksUp() {
		Start();
		// With Spawned preset to 3, killing the parked enemy must activate the gift and play its
		// sound.
		Enemies.Spawned = 3;
		Run("wait 2.6");
		EnemyAhead();
		Run("click fire", "wait 0.3");
		Assert.True(Game.GiftPrefab.activeSelf);
		Assert.Contains("Gift", Playing());
		// Type 0 raises Life from 3 to 4. Last() skips the kill's own 100-point popup to read the
		// gift's 500.
		Game.GiftPrefab.GetComponent<Gift>().SetType(0);
		Game.GiftPrefab.transform.position = Tank.transform.position;
		Run("wait 0.04");
		Assert.False(Game.GiftPrefab.activeSelf);
		Assert.Equal(4, Tank.Life);
		Assert.Equal("500", Object.FindObjectsOfType<ScoreView>().Last().GetComponent<TextMesh>().text);
	}

	[Fact]
	public void UpgradeGivesTwoBulletsFromLevelThree() {
		Start();
		Run("wait 2.6");
		Tank.Level = 2;
		// From level 2, gift type 1 gives level 3 and both MaxNumBullet and NumBullet of 2.
		Collect(1);
		Assert.Equal((3, 2, 2), (Tank.Level, Tank.MaxNumBullet, Tank.NumBullet));
	}

	[Fact]
	public void FreezeHoldsTheEnemiesAndTheBombClearsThem() {
		Start();
		// Six seconds lets enemies spawn. Gift type 5 keeps every enemy in place for the next 2 s,
		// and 10.5 s later Look is false again.
		Run("wait 6");
		Collect(5);
		var at = Enemies.Enemys.Select(e => e.transform.position).ToList();
		Run("wait 2");
		Assert.Equal(at, Enemies.Enemys.Select(e => e.transform.position));
		Run("wait 10.5");
		Assert.False(Enemies.Look);
		var before = Enemies.Enemys.ToList();
		// Gift type 6 destroys every enemy present before it. Afterwards the Enemys list holds
		// exactly as many entries as there are objects tagged Enemy.
		Collect(6);
		Assert.All(before, e => Assert.True(e == null));
		Assert.Equal(Enemies.Enemys.Count, Count("Enemy"));
	}
}

public class LifeTests : GameTest {
	[Fact]
	public void EnemyShellCostsALifeAndTheTankComesBack() {
		Start();
		Enemies.Total = 0;
		// A hit at 2.6 s is absorbed (see the next test), so this waits 5.1 s. The hit takes Life
		// from 3 to 2 and hides the tank for 1 s. The tank then returns at PlayerPos, protected.
		Run("wait 5.1");
		HitByEnemyShell();
		Assert.Equal(2, Tank.Life);
		Assert.Equal("2", Game.LifeView.text);
		Assert.False(Tank.gameObject.activeSelf);
		Run("wait 1");
		Assert.True(Tank.gameObject.activeSelf && Tank.IsProtecting);
		Assert.Equal((Vector3)Game.PlayerPos, Tank.transform.position);
	}

	[Fact]
	public void ShieldAndGunSpareTheTank() {
		Start();
		Enemies.Total = 0;
		Run("wait 2.6");
		// Right after the doors open, the hit leaves Life at 3. The later hit still costs a life
		// but only strips the gun and one level (4 to 3), and the tank stays active.
		HitByEnemyShell();
		Assert.Equal(3, Tank.Life);
		Run("wait 2.5");
		Tank.HasGun = true;
		Tank.Level = 4;
		HitByEnemyShell();
		Assert.Equal((2, false, 3), (Tank.Life, Tank.HasGun, Tank.Level));
		Assert.True(Tank.gameObject.activeSelf);
	}

	[Fact]
	public void LastLifeOffersAVideoThatContinuesOnlyWhenFinished() {
		Start();
		Enemies.Total = 0;
		Run("wait 5.1");
		Tank.Life = 1;
		// The hit on the last life pauses time and shows the video popup. A skipped video drops
		// Life to 0; the second click brings back one life within 1.5 s and GameState returns to
		// 0.
		HitByEnemyShell();
		Assert.True(Tank.PopupUnityVideoAds.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Advertisement.NextResult = ShowResult.Skipped;
		Run("click video");
		Assert.Equal(0, Tank.Life);
		Run("click video", "wait 1.5");
		Assert.Equal((1, "1"), (Tank.Life, Game.LifeView.text));
		Assert.False(Tank.PopupUnityVideoAds.activeSelf);
		Assert.True(Tank.gameObject.activeSelf);
		Assert.Equal(0, Game.GameState);
	}
}

public class BoardTests : GameTest {
	[Fact]
	public void GameOverShowsTheTanksKilledAndTheirPoints() {
		Start();
		Run("wait 2.6");
		EnemyAhead();
		Run("click fire", "wait 0.3");
		// Protection is cleared so that the hit counts; the earlier kill supplies the 1 tank and
		// 100 points the board must show.
		Tank.IsProtecting = false;
		Tank.Life = 1;
		HitByEnemyShell();
		Run("click cancel");
		Assert.Equal(2, Game.GameState);
		Assert.True(Game.GameOverAni.activeSelf);
		string screen = Run("wait 1.6", "screen");
		Assert.Contains("Tanks: 1", screen);
		Assert.Contains("Points: 100", screen);
		var old = Game;
		Run("click reset");
		Assert.True(old == null && Game != null);
		Assert.Equal(-10, Game.GameState);
	}
}

public class WallTests : GameTest {
	/// <summary>
	/// True only when every protecting wall piece has the given active state.
	/// </summary>
	bool Walls(bool up) => Game.RocksProtect.All(r => r.gameObject.activeSelf == up);

	[Fact]
	public void WallsStandFifteenSecondsThenBlinkAway() {
		Start();
		Enemies.Total = 0;
		Assert.True(Walls(false));
		// RepairStone raises all eight pieces even before the doors open.
		Game.RepairStone();
		Assert.True(Walls(true) && Game.RocksProtect.Count == 8);
		Run("wait 2.6");
		Collect(2);
		// Walls from gift type 2 stand for at least 14.9 s and are all down within 25.9 s.
		Run("wait 14.9");
		Assert.True(Walls(true));
		Run("wait 11");
		Assert.True(Walls(false));
	}

	[Fact]
	public void PickupWhileBlinkingStandsFifteenSolidSeconds() {
		Start();
		Enemies.Total = 0;
		Run("wait 2.6");
		Collect(2);
		// At 16.1 s the first walls are past their solid time. A second pickup then keeps them
		// active at each of 28 half-second checks (14 s).
		Run("wait 16.1");
		Collect(2);
		for (int i = 0; i < 28; i++) {
			Run("wait 0.5");
			Assert.True(Walls(true));
		}
	}
}
