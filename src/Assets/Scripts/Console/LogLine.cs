/// <summary>
/// Holds one console line's text, which starts empty, not null.
/// </summary>
public class LogLine
{
	public string Text = string.Empty;
}
