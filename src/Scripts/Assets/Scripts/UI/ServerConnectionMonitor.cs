/*
 * Client-side warning for a silent connection: while the game is in ClientReady it compares the
 * server's received-packet count with the previous check and shows NotificationPanel once no new
 * packets have arrived for more than 5 seconds. TimeText then shows how long it has been quiet.
 * Outside ClientReady the panel is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using uLink;

public class ServerConnectionMonitor : SlowUpdater
{
    public GameObject NotificationPanel;
    public Text TimeText;

    long _lastCount;
    float _lastChangeTime;

    public override float SlowUpdate(float tickSizes)
    {
        if (Singleton<GameManager>.Instance.GameState == EGameState.ClientReady)
        {
            long currentCount = uLink.Network.GetStatistics(uLink.NetworkPlayer.server).packetsReceived;
            // Any change in the count, up or down, counts as activity and resets the quiet timer.
            if (_lastCount != currentCount)
            {
                _lastChangeTime = Time.time;
            }
            float secondsElapsed = Time.time - _lastChangeTime;
            if (secondsElapsed > 5f)
            {
                NotificationPanel.SetActive(true);
                // The "####" format drops decimals and leading zeros, so 7.3 seconds shows as "7".
                TimeText.text = secondsElapsed.ToString("####");
            }
            else
            {
                NotificationPanel.SetActive(false);
            }
            _lastCount = currentCount;
        }
        else
        {
            NotificationPanel.SetActive(false);
        }

        // Returns 5 on every path.
        return 5f;
    }
}
