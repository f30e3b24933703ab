/*
 * Samples a time-keyed buffer of environment frames into result. It copies the only neighbour when
 * just one side is found, copies EnvironmentEffectsFrame.Empty when neither is found, and
 * otherwise interpolates between the two neighbours.
 */
using UnityEngine;
/// <summary>
/// Contains methods to allow biomes to do things
/// </summary>
public class BiomeUtility
{
    public static EnvironmentEffectsFrame GetSkyboxSettingsFromBuffer(HistoryBufferNonSeq<EnvironmentEffectsFrame> buffer, float time, ref EnvironmentEffectsFrame result, bool preserveWriteHistory = false)
    {
        if (result == null)
        {
            Debug.LogError("Something went wrong!");
        }
        HistoryBufferTimeContainerNonSeq<EnvironmentEffectsFrame> lower, upper;
        buffer.FindTime(time, out lower, out upper);

        if (lower == null)
        {
            if (upper == null)
            {
                return result.Copy(EnvironmentEffectsFrame.Empty);
            }
            return result.Copy(upper.Data);
        }
        else if (upper == null)
        {
            return result.Copy(lower.Data);
        }
        else
        {

            // ratio is the fraction of the way from lower to upper; e.g. lower at 10, upper at 20
            // and time 12 give 1 - (-8 / -10) = 0.2.
            float ratio = 1f - (float)((time - upper.Time) / (lower.Time - upper.Time));
            EnvironmentEffectsFrame.Lerp(lower.Data, upper.Data, ratio, ref result, preserveWriteHistory);
            return result;
        }
    }
}
