// Stand-in for Edy's Vehicle Physics (VPVehicleBase, VPWheelCollider, the data bus; absent here): holds the input and state channels the game reads and writes; no vehicle is simulated.
using UnityEngine;

public static class Channel
{
    public const int Input = 0;
    public const int Vehicle = 1;
    public const int Settings = 2;
}

public class DataBus
{
    private readonly int[][] _channels = { new int[16], new int[16], new int[16] };

    public int[] Get(int channel)
    {
        return _channels[channel];
    }
}

public class VPWheelState
{
    public float combinedTireSlip;
}

public class VPVehicleBase : MonoBehaviour
{
    public DataBus data = new DataBus();
    public VPWheelState[] wheelState = { new VPWheelState(), new VPWheelState(), new VPWheelState(), new VPWheelState() };
}

public class VPWheelCollider : MonoBehaviour
{
    public float angularVelocity;
}
