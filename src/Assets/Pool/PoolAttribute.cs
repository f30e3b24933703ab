/// <summary>
/// Sets a pooled class's starting instance count and whether eager allocation skips it.
/// </summary>
public class PoolAttribute : System.Attribute {
    public readonly int InitialPool;
    public readonly bool Lazy;

    public PoolAttribute(int initialPool, bool lazy = false) {
        InitialPool = initialPool;
        Lazy = lazy;
    }
}
