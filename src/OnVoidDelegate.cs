/// <summary>
/// Parameterless void callback.
/// </summary>
public delegate void OnVoidDelegate();
