/// <summary>
/// Vehicle window whose only content of its own is its window name.
/// </summary>
public class RoachWindow : VehicleWindow<RoachWindow>
{

    public override string WindowName
    {
        get { return "RoachWindow"; }
    }
}
