/// <summary>
/// A value holding two path strings and a blend weight; the one-path constructor leaves the second
/// path empty with weight zero.
/// </summary>
public struct LutLerper
{
	public string SecondPath;

	public string FirstPath;

	public float Weight;

	public LutLerper(string LUTPath)
	{
		FirstPath = LUTPath;
		SecondPath = string.Empty;
		Weight = 0f;
	}

	public LutLerper(string p1, string p2, float amount)
	{
		FirstPath = p1;
		SecondPath = p2;
		Weight = amount;
	}
}
