// Stand-in for Amplify Color and Amplify Motion (image effects, absent here): components holding their settings, drawing nothing.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public float BlendAmount;
}

public class AmplifyMotionEffect : MonoBehaviour
{
}

public class AmplifyMotionCamera : MonoBehaviour
{
}

public class AmplifyMotionPostProcess : MonoBehaviour
{
}
