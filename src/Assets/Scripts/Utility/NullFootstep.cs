using UnityEngine;

/// <summary>
/// Attach where Footstep messages arrive but nothing should happen. Start and Update are empty.
/// </summary>
public class NullFootstep : MonoBehaviour
{
    public void Footstep() // Does nothing, just stops the "footstep message not handled" warnings.
    {
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
