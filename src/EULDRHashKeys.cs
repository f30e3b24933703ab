/// <summary>
/// Internal key set Up, Down, Left, Right and Pose, numbered implicitly from zero to four.
/// </summary>
internal enum EULDRHashKeys
{
	Up,
	Down,
	Left,
	Right,
	Pose
}
