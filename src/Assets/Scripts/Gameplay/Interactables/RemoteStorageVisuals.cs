/*
 * Animates a storage machine's shelves opening and closing on clients. The StartUseClientVisual
 * and EndUseClientVisual RPCs set a target angle and play the puff and the opening or closing
 * sound. Update then turns the shelf toward that angle at RotationSpeed degrees per second and
 * mirrors the angle on the optional left shelf.
 */
using UnityEngine;

public class RemoteStorageVisuals : HurtMonoBehavior
{
    public Transform RotationShelf;

    public Transform RotationShelfLeft;

    public ParticleSystem OpenPuff;

    public float _openRotation = 60f;

    private float _targetRotation;

    public float _closedRotation;

    private float _currentRotation;

    public float RotationSpeed;

    public Vector3 RotationVector;

    private AudioSource _source;

    public AudioClip OpeningSound;

    public AudioClip ClosingSound;


    void Awake()
    {
        _source = GetComponentInChildren<AudioSource>();
    }

    public void OnNetInstantiate()
    {
        _currentRotation = 0f;
        _targetRotation = 0f;
    }

    public void Update()
    {
        if (Mathf.Approximately(_currentRotation,_targetRotation))
            return;

        // MoveTowards never overshoots; at RotationSpeed 120, a 60-degree opening takes half a
        // second and stops at exactly 60.
        _currentRotation = Mathf.MoveTowards(_currentRotation, _targetRotation, RotationSpeed * Time.deltaTime);

        RotationShelf.localRotation = Quaternion.AngleAxis(_currentRotation, RotationVector);

        // some machines have left shelf
        if (RotationShelfLeft)
            RotationShelfLeft.localRotation = Quaternion.AngleAxis(-_currentRotation, RotationVector);
    }

    [uLink.RPC]
    public void StartUseClientVisual()
    {
        _targetRotation = _openRotation;

        OpenPuff.Play();

        _source.enabled = true;
        _source.clip = OpeningSound;
        _source.Play();
    }



    [uLink.RPC]
    public void EndUseClientVisual()
    {
        _targetRotation = _closedRotation;

        _source.clip = ClosingSound;
        _source.PlayDelayed(0.35f);
    }
}
