/*
 * Converts between DateTime and whole UTC seconds since the Unix epoch, and formats a TimeSpan by
 * its largest nonzero unit.
 */
using System;

public static class DateTimeX
{
  private static DateTime EpochStart
  {
    get
    {
      return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
  }

  public static int ToUtcInt(this DateTime dt)
  {
    dt = dt.ToUniversalTime();
    TimeSpan t = dt - EpochStart;
    // The int cast drops any fractional seconds.
    return (int)t.TotalSeconds;
  }

  /// <summary>
  /// Example: 90 minutes gives 1h, or 2h with roundUp; the seconds case never gets the extra one.
  /// </summary>
  public static string ToApproximateString(this TimeSpan t, bool roundUp)
  {
    int up = 0;
    if (roundUp) up = 1;

    double days = Math.Floor(t.TotalDays);
    if (days > 0) return String.Format("{0}d", days + up);
    double hours = Math.Floor(t.TotalHours);
    if (hours > 0) return String.Format("{0}h", hours + up);
    double min = Math.Floor(t.TotalMinutes);
    if (min > 0) return String.Format("{0}m", min + up);
    return String.Format("{0}s", Math.Floor(t.TotalSeconds));
  }

  public static DateTime FromUTCInt(int utcTime)
  {
    return EpochStart + new TimeSpan(0, 0, 0, utcTime);
  }
}
