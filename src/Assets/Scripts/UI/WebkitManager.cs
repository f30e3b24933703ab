/// <summary>
/// Singleton window type whose WindowName is NewsWindow; UIFocusManager closes it together with the
/// other menu windows.
/// </summary>
public class WebkitManager : SimpleWindow<WebkitManager>
{
    public override string WindowName
    {
        get { return "NewsWindow"; }
    }
}
