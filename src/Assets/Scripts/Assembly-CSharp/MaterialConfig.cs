/*
 * A Unity component that tags an object with a material type and a minable fluid effect type.
 */
using UnityEngine;

public class MaterialConfig : MonoBehaviour
{
	public EMaterialType Material;

	public EEntityFluidEffectType MinableEffect;
}
