/// <summary>
/// Four movement directions plus None, numbered zero to four.
/// </summary>
public enum Direct
{
	Up =0,
	Down = 1,
	Left = 2,
	Right = 3,
	None = 4
}
