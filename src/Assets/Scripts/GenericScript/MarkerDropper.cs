/*
 * Leaves a trail of markers behind this object. At start it spawns a fixed ring of marker
 * instances. At the target rate it moves the oldest marker to the current pose and stamps its name
 * with the time, so the ring holds the latest NumberOfMarkers poses. OnDestroy removes the
 * instances it made.
 */
using UnityEngine;

public class MarkerDropper : MonoBehaviour
{
    public float DropsPerSecondTarget = 24;
    public int NumberOfMarkers = 48;
    public GameObject MarkerPrefab;
    public string NamePrefix = "Marker";

    private GameObject[] _buffer;
    private Transform[] _transBuffer;
    private float _nextDropTime;
    private int _currentIndex;
    private Transform _transform;

    public void Start()
    {
        _buffer = new GameObject[NumberOfMarkers];
        _transBuffer = new Transform[NumberOfMarkers];

        _transform = transform;

        for (var i = 0; i < NumberOfMarkers; i++)
        {
            var g = Instantiate(MarkerPrefab);
            _buffer[i] = g;
            _transBuffer[i] = g.transform;
        }
    }

    public void Update()
    {
        // _nextDropTime starts at 0, so the first frame drops at once. At most one drop happens
        // per frame, so low frame rates give fewer drops than the target.
        _nextDropTime -= Time.deltaTime;

        if (_nextDropTime < 0f)
        {
            _nextDropTime = 1f / DropsPerSecondTarget;

            _transBuffer[_currentIndex].position = _transform.position;
            _transBuffer[_currentIndex].rotation = _transform.rotation;
            _buffer[_currentIndex].name = NamePrefix + "_" + Time.time.ToString("F");
            // Wraps the index, so 47 goes to 0 with 48 markers; at 24 drops per second the ring
            // spans about two seconds.
            _currentIndex = (_currentIndex + 1)%NumberOfMarkers;
        }
    }
    
    public void OnDestroy()
    {
        for (var i = 0; i < NumberOfMarkers; i++)
        {
            Destroy(_buffer[i]);
        }
    }
}
