/// <summary>
/// Empty IStructureRenderer type adding nothing to its HurtMonoBehavior base.
/// </summary>
public class StructureRendererEditor : HurtMonoBehavior, IStructureRenderer
{
}
