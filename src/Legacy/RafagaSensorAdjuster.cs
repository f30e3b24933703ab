using UnityEngine;

public class RafagaSensorAdjuster : MonoBehaviour
{

    Transform _transform = null;

    CharacterMotorAerialSimple _motor = null;

    // Use this for initialization
    void Start ()
    {
        _transform = transform;
        _motor = _transform.GetComponentInAncestors<CharacterMotorAerialSimple>();
    }
	
    // Update is called once per frame
    void Update ()
    {

        // Altitude clamped to 0–10 maps linearly to a 0–60 degree pitch, e.g. altitude 5 gives 30
        // degrees.
        float val = Mathf.Clamp(_motor.CurrentAltitude, 0f, 10f) / 10f;

        _transform.localEulerAngles = new Vector3(val * 60f, 0f, 0f);

    }
}
