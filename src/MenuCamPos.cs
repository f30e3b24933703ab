using UnityEngine;

// This script is simply attached to an empty gameobject that you want the camera to move to when loaded in the main menu
public class MenuCamPos : MonoBehaviour
{

    /// <summary>
    /// Copies the pose once on Awake, so later moves of this object are not followed.
    /// </summary>
    public void Awake()
    {
        Camera.main.transform.position = transform.position;
        Camera.main.transform.rotation = transform.rotation;
    }
};
