/// <summary>
/// Parameterless, void-returning delegate type for simple callbacks.
/// </summary>
public delegate void SimpleDelegate();
