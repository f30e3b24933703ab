/// <summary>
/// Singleton that rescans all graphs of the active AstarPath instance when one exists.
/// </summary>
public class TileHandlerHelper : Singleton<TileHandlerHelper>
{
    public void ForceUpdate()
    {
        if (AstarPath.active != null)
        {
            AstarPath.active.Scan();
        }
    }
}
