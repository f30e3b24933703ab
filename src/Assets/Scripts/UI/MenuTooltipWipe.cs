/*
 * Menu tooltip for a server list entry. It shows the time since or until the last and next wipe,
 * plus the connection address, 28 units below the object.
 */
using System;
using UnityEngine;

public class MenuTooltipWipe : MenuTooltip
{
    private ServerListEntry _entry;

    private void Start()
    {
        _entry = GetComponentInParent<ServerListEntry>();
    }

    protected override void SetData()
    {
        Manager.SetPosition(transform.position.xy() + new Vector2(0f, -28));
        string lastWipeTime = GetUTCOffset(_entry.Game.LastWipe);
        string nextWipeTime = GetUTCOffset(_entry.Game.NextWipe);

        string connectionString =_entry.Game.GetConnectionAddressString();

        string nextWipe = LocalizationUtilities.TryTranslation("UI/Server Browser/Next Wipe");
        string lastWipe = LocalizationUtilities.TryTranslation("UI/Server Browser/Last Wipe");

        Manager.SetString(string.Format("{0}:\t{1}\n{2}:\t{3}\n{4}", lastWipe, lastWipeTime, nextWipe, nextWipeTime, connectionString));
    }

    /// <summary>
    /// A negative time shows a dash. Otherwise the absolute gap from now is formatted, so past and
    /// future times read alike: a wipe 3600 seconds away in either direction gives the same text.
    /// </summary>
    private string GetUTCOffset(int utc)
    {
        if (utc < 0)
            return "-";
        int utcnow = DateTimeX.ToUtcInt(DateTime.UtcNow);
        int secondsFuture = utc - utcnow;
        secondsFuture = Math.Abs(secondsFuture);
        TimeSpan timeSpan = new TimeSpan(0, 0, 0, secondsFuture);
        return DateTimeX.ToApproximateString(timeSpan, false);
    }
}
