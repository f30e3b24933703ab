/// <summary>
/// Parameterless delegate type that returns void.
/// </summary>
public delegate void TargetKilledEvent();
