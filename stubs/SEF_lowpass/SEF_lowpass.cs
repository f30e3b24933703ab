// Stand-in for SEF_lowpass (community OnAudioFilterRead low-pass filter, absent here): holds its settings; no audio is filtered.
using UnityEngine;

public class SEF_lowpass : MonoBehaviour
{
    public int cutoffFrequency = 5000;
    public float resonance = 1f;
}
