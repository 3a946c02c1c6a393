/// <summary>
/// Sound-effect ids into SoundController.Clips. ManagerController plays 4 (gift), 10 (button) and
/// 11 (pause) by number.
/// </summary>
public enum Generate {
	Shoot = 0,
	Boom = 1,
	Destroy = 2,
	Add = 3,
	Upgrade = 5
}
