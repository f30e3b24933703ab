/*
 * Each frame, moves this object to the world camera's position plus Offset; when XZOnly is set it
 * keeps its own height.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    private GameObject _target;

    public bool XZOnly;

    public Vector3 Offset;

    private void Start()
    {
        _target = Singleton<CameraManager>.Instance.WorldCamera.gameObject;
    }

    private void Update()
    {
        if (XZOnly)
        {
            transform.position = new Vector3(_target.transform.position.x, transform.position.y, _target.transform.position.z) + Offset;
            return;
        }
        transform.position = _target.transform.position + Offset;
    }
}
