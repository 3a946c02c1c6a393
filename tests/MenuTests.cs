/*
 * Tests of the pause board, leaving the stage, the sound switch, the score popup and pooling check
 * button sprites, PlayerPrefs, Time.timeScale and which objects survive reloading GameScene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	/// <summary>
	/// The name of the sprite shown on a button tells which icon it currently displays.
	/// </summary>
	static string Sprite(GameObject button) => button.GetComponent<Image>().sprite.name;

	[Fact]
	public void PauseBoardFreezesTimeAndItsButtonsWork() {
		Start();
		Run("wait 2.6", "click pause");
		Assert.True(Game.PauseText.activeSelf && Game.BoardPause.activeSelf);
		Assert.Equal((0, "Play"), (Time.timeScale, Sprite(Game.ButtonPause)));
		Run("click sound");
		// Turning sound off stores 1 under OnSound and switches the icon to SoundOff.
		Assert.Equal((1, "SoundOff"), (PlayerPrefs.GetInt("OnSound"), Sprite(Game.ButtonSound)));
		Run("click joystick");
		Assert.Equal(1, PlayerPrefs.GetInt("IsJoytick"));
		Assert.False(Game.ImgJoystick.activeSelf);
		Run("click pause");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Game.PauseText.activeSelf);
		Run("app pause");
		Assert.True(Game.isPause);
		Run("app resume");
		Assert.False(Game.isPause);
	}

	[Fact]
	public void EscapeMenuAndQuitLeaveTheStage() {
		Start();
		// Escape asks for a scene the host does not have; the host logs that, and the stage's
		// controller is gone.
		Assert.Contains("Scene State is not part of this program", Run("hold escape 0.1"));
		Assert.True(Game == null);
		Run("load GameScene", "wait 2.6", "click pause", "click menu");
		Assert.True(Game == null);
		Assert.Equal(1, Time.timeScale);
		Run("load GameScene");
		Assert.Equal(508, Count("Brick"));
		var old = Game;
		// Reset replaces the controller with a new one whose GameState is -10, and restores the
		// time scale to 1.
		Run("wait 2.6", "click pause", "click reset");
		Assert.True(old == null && Game.GameState == -10);
		Assert.Equal(1, Time.timeScale);
		Run("wait 2.6", "click pause", "click quit");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ShotsSoundUnlessSoundIsOff() {
		Start();
		Run("wait 2.6", "click fire");
		Assert.Contains("Shoot", Playing());
		// The 1 s wait lets the first shell finish, so the last click fires again, this time
		// without the Shoot sound.
		Run("wait 1", "click pause", "click sound", "click pause", "click fire");
		Assert.DoesNotContain("Shoot", Playing());
	}

	[Fact]
	public void PopupShowsPointsForASecondAndPoolsAreReused() {
		Start();
		Enemies.Total = 0;
		Run("wait 2.6");
		// Gift type 4 shows a 500-point popup that is hidden again after 1 s.
		Collect(4);
		var popup = Object.FindObjectsOfType<ScoreView>().Single();
		Assert.Equal("500", popup.GetComponent<TextMesh>().text);
		Run("wait 1");
		Assert.False(popup.gameObject.activeSelf);
		Run("click fire");
		var shell = Object.FindObjectsOfType<Bullet>().Single();
		Run("wait 1", "click fire");
		// The second shot reuses the first shell's object rather than creating another.
		Assert.Same(shell, Object.FindObjectsOfType<Bullet>().Single());
		Run("wait 1", "click pause", "click menu", "load GameScene", "wait 2.6", "click fire");
		// The same shell object serves again after going to the menu and reloading, and only one
		// Pool and one SoundController exist.
		Assert.Same(shell, Object.FindObjectsOfType<Bullet>().Single());
		Assert.True(Object.FindObjectsOfType<Pool>().Length <= 1);
		Assert.Single(Object.FindObjectsOfType<SoundController>());
	}
}
