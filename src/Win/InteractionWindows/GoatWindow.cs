/// <summary>
/// Vehicle window registered under the name GoatWindow.
/// </summary>
public class GoatWindow : VehicleWindow<GoatWindow>
{
    public override string WindowName
    {
        get { return "GoatWindow"; }
    }
}
