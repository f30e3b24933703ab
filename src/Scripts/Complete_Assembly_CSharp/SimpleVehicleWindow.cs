/// <summary>
/// A vehicle window whose registered name is set per instance through ExplicitWindowName.
/// </summary>
public class SimpleVehicleWindow : VehicleWindow<SimpleVehicleWindow>
{
	public override string WindowName
	{
		get
		{
			return this.ExplicitWindowName;
		}
	}

	public string ExplicitWindowName = "SimpleVehicleWindow";
}
