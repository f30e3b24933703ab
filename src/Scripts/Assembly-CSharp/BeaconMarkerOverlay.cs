/*
 * Reads a list of beacons from a network stream and shows one pooled BeaconMarker per entry under
 * Container. A marker is instantiated only when the stream holds more entries than the pool, and
 * markers are reused after that. Surplus markers are deactivated. Enable and Disable control both
 * whether syncing happens and whether Container is visible, and any change to a game state other
 * than ClientReady disables the overlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeaconMarkerOverlay : Singleton<BeaconMarkerOverlay>
{
    public GameObject BeaconMarkerPrefab;

    /// <summary>
    /// Pool of marker objects. It grows but never shrinks, and index i shows the i-th entry of the
    /// latest sync.
    /// </summary>
    private List<GameObject> _pooledMarkers;

    public GameObject Container;

    private bool _enabled;

    public override void Awake()
    {
        base.Awake();
        this._pooledMarkers = new List<GameObject>();
        // The overlay object itself stays active; only Container is hidden until Enable.
        gameObject.SetActive(true);

        if (this.Container != null)
            this.Container.SetActive(false);

        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState != EGameState.ClientReady)
        {   // Don't need to show beacons if you're not playing.
            this.Disable();
        }
    }

    public void SyncFromStream(uLink.BitStream stream)
    {
        // While disabled, the method returns before reading anything from the stream.
        if (!this._enabled)
            return;

        var markerCount = stream.ReadInt32();

        for (int i = 0; i < markerCount; i++)
        {
            if (i >= this._pooledMarkers.Count)
            {
                var marker = UnityEngine.Object.Instantiate(this.BeaconMarkerPrefab);
                marker.transform.SetParent(this.Container.transform);
                marker.GetComponent<CanvasRenderer>().SetAlpha(0.5f);
                this._pooledMarkers.Add(marker);
            }

            var comp = this._pooledMarkers[i].GetComponent<BeaconMarker>();
            // Each entry is read in this order: Vector3 position, string name, byte progress,
            // string icon. The order must match whatever wrote the stream.
            var position = stream.ReadVector3();
            var territoryName = stream.ReadString();
            // The byte is scaled to the range 0 to 1. For example, 255 gives 1, 128 gives about
            // 0.502, and 0 makes SetData hide the wipe.
            var progressPercentage = stream.ReadByte() / 255f;
            var iconName = stream.ReadString();

            comp.SetData(position, territoryName, progressPercentage, iconName);
            this._pooledMarkers[i].SetActive(true);
        }

        // Example: with 5 pooled markers and a markerCount of 3, markers 3 and 4 are hidden.
        for (int i = markerCount; i < this._pooledMarkers.Count; i++)
        {
            this._pooledMarkers[i].SetActive(false);
        }
    }

    public void Enable()
    {
        this._enabled = true;

        if (this.Container != null)
            this.Container.SetActive(true);
    }

    public void Disable()
    {
        this._enabled = false;

        if (this.Container != null)
            this.Container.SetActive(false);
    }
}
