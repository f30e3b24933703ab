/*
 * Static helpers for keyframe arrays. One sets each key's tangents to the slopes of the straight
 * segments beside it. The other samples a curve at the whole-number times 0 to 24 into new keys.
 */
using UnityEngine;

public class AnimationCurveUtility
{
    public AnimationCurveUtility()
    {
    }

    public static void CalculateLinearTangents(Keyframe[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            Keyframe keyframe = keys[i];
            if (i > 0)
            {
                Keyframe keyframe1 = keys[i - 1];
                keyframe.inTangent = (keyframe.value - keyframe1.value) / (keyframe.time - keyframe1.time);
            }
            if (i < keys.Length - 1)
            {
                Keyframe keyframe2 = keys[i + 1];
                keyframe.outTangent = (keyframe2.value - keyframe.value) / (keyframe2.time - keyframe.time);
            }
            // Keyframe is a struct, so the edited copy must be written back into the array.
            keys[i] = keyframe;
        }
    }

    public static void ApproximateCurve(AnimationCurve source, out Keyframe[] resKeys)
    {
        resKeys = new Keyframe[25];
        float single = -0.01f;
        for (float i = 0f; i < 25f; i++)
        {
            // Each sample is forced at least 0.01 above the previous one, so the result never
            // decreases; for example, samples 0.5 then 0.3 become 0.5 then 0.51.
            single = Mathf.Max(single + 0.01f, source.Evaluate(i));
            resKeys[(int)i] = new Keyframe(i, single);
        }
    }
}
