using System.Collections;
using UnityEngine;

/// <summary>
/// Result board at game over or stage complete: the tanks killed and their points. Its buttons call
/// ManagerController.Reset and ButtonMenuClick.
/// </summary>
public class GameBoard : MonoBehaviour {
	public TankScoreInfor Row;
	public int PointsPerTank = 100;

	public IEnumerator Show() {
		// Unscaled, so the board also comes while the game is paused.
		yield return new WaitForSecondsRealtime(1.5f);
		gameObject.SetActive(true);
		int killed = EnemyManager.Instance.Killed;
		Row.Tank.text = killed.ToString();
		Row.Score.text = (killed * PointsPerTank).ToString();
	}
}
