using UnityEngine;

// Turns towards the normal of the surface hit by a raycast along Direction,
// then removes itself
public class AlignToSurface : MonoBehaviour 
{
    public Vector3 Direction;
    public LayerMask Mask;

    void Start()
    {
        // A zero Direction gives no usable ray, so it falls back to straight down.
        if (Direction == Vector3.zero)
            Direction = Vector3.down;
        
        RaycastHit hit;
        // With no hit within 10 units, the rotation stays as it was.
        if (Physics.Raycast(new Ray(transform.position, Direction), out hit, 10.0f, Mask.value))
            transform.LookAt(transform.position + hit.normal);
        
        // Only this component is destroyed, so the alignment runs once and the GameObject stays.
        Destroy(this);
    }
}
