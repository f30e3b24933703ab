/// <summary>
/// Callback receiving the AstarPath script instance.
/// </summary>
public delegate void OnScanDelegate(AstarPath script);
