/// <summary>
/// Vehicle window for the Kanga, reporting "KangaWindow" as its name.
/// </summary>
public class KangaWindow : VehicleWindow<KangaWindow>
{
    public override string WindowName
    {
        get { return "KangaWindow"; }
    }
}
