/*
 * Holds no members or behaviour of its own.
 */
using UnityEngine;

public class GroundMarker : MonoBehaviour {


}
