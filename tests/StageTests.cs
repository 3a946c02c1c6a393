/*
 * Tests of stage start, saved-stage restore and tank movement read the host's "screen" output or
 * tank state after timed inputs. Moves are checked as 0.24-unit steps to four decimals.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests : GameTest {
	[Fact]
	public void StageStartsWhenTheDoorsHaveOpened() {
		Start();
		string screen = Run("screen");
		// Before the doors open, the screen shows the stage text, three lives and the block
		// counts, and the controls are hidden.
		Assert.Contains("StartText: STATE 1", screen);
		Assert.Contains("life 3", screen);
		Assert.Contains("Brick 508, Stone 6, Water 14, Tree 8", screen);
		Assert.False(Game.Control.activeSelf);
		Run("wait 2.6");
		Assert.Equal(0, Game.GameState);
		Assert.True(Game.Control.activeSelf && Game.Fire.activeSelf);
		Assert.Null(GameObject.Find("StartText"));
		Assert.True(Enemies.enabled);
	}

	[Fact]
	public void SavedStageIsRestoredOnce() {
		Start();
		// The prefs go into this test's Folder, which later Start calls reuse.
		PlayerPrefs.SetInt("Save", 1);
		PlayerPrefs.SetInt("CurrentLift", 5);
		PlayerPrefs.SetInt("CurrentLevel", 3);
		// The second boot restores life 5 and level 3 with two bullets. The third boot is back to
		// 3 and 1, so a save is restored only once.
		Start();
		Assert.Equal((5, 3, 2), (Tank.Life, Tank.Level, Tank.MaxNumBullet));
		Start();
		Assert.Equal((3, 1), (Tank.Life, Tank.Level));
	}

	[Fact]
	public void KeysTurnTheTankThenStepUntilSomethingBlocks() {
		Start();
		Run("wait 2.6");
		var start = Tank.transform.position;
		// A 0.5 s press only turns the tank; the left and right presses together leave it where it
		// started.
		Run("hold left 0.5");
		Assert.Equal(Direct.Left, Tank.Direct);
		Run("hold right 0.5");
		Assert.Equal(start, Tank.transform.position);
		Run("hold up 1");
		Assert.Equal(start.y + .24f, Tank.transform.position.y, 4);
		Run("hold down 1");
		Assert.Equal(start.y - .24f, Tank.transform.position.y, 4);
	}

	[Fact]
	public void DpadAndStickMoveTheTank() {
		Start();
		Run("wait 2.6");
		var start = Tank.transform.position;
		// The stick's last direction sets facing, and 0.3 s more of stick down moves one step.
		Run("stick 1 0", "stick 0 -1", "wait 0.3");
		Assert.Equal(Direct.Down, Tank.Direct);
		Run("stick 0 -1", "wait 0.3");
		Assert.Equal(start.y - .24f, Tank.transform.position.y, 4);
		// The d-pad sprite shows the pressed direction until DpadUp. The 1 s hold moves one step
		// up from start.
		Tank.DpadDown((int)Direct.Up);
		Assert.Equal("DPad-up", Pad.sprite.name);
		Run("wait 1");
		Tank.DpadUp();
		Assert.Equal("DPad", Pad.sprite.name);
		Assert.Equal(start.y + .24f, Tank.transform.position.y, 4);
	}

	static UnityEngine.UI.Image Pad => DPadControl.Instance.GetComponent<UnityEngine.UI.Image>();

	[Fact]
	public void AnotherTankBlocksTheWay() {
		Start();
		Run("wait 2.6");
		var enemy = EnemyAhead();
		var start = Tank.transform.position;
		// The enemy parked one step ahead keeps the tank still, and its collider is in the tank's
		// collision list.
		Run("hold up 1");
		Assert.Equal(start, Tank.transform.position);
		Assert.Contains(enemy.GetComponent<Collider2D>(), Tank._collitions);
	}
}
