/*
 * Measures frame rate over windows of at least one second. The average is frames divided by
 * elapsed time, and the minimum and maximum of per-frame 1/deltaTime are published at the end of
 * each window. The result is logged when CountFrames is set.
 */
using UnityEngine;

public class DumpFPS : Singleton<DumpFPS>
{
    public float LastMin;
    public float LastMax;
    public bool CountFrames;

    private float _fps;
    private float _elapsed;
    private int _frames;
    private float _min = float.MaxValue;
    private float _max;

    public float GetFPS()
    {
        return _fps;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        // Zero-length frames are skipped, which avoids dividing by zero.
        if (deltaTime <= 0f)
        {
            return;
        }
        _frames++;
        _elapsed += deltaTime;
        _min = Mathf.Min(_min, 1f / deltaTime);
        _max = Mathf.Max(_max, 1f / deltaTime);
        if (_elapsed < 1f)
        {
            return;
        }
        // For example, 61 frames over 1.016 s give 60.0.
        _fps = _frames / _elapsed;
        LastMin = _min;
        LastMax = _max;
        if (CountFrames)
        {
            Debug.Log(string.Format("FPS: {0:0.0} Min: {1:0.0} Max: {2:0.0}", _fps, LastMin, LastMax));
        }
        _frames = 0;
        _elapsed = 0f;
        _min = float.MaxValue;
        _max = 0f;
    }
}
