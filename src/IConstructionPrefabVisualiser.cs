/// <summary>
/// Visual feedback for a construction prefab: validity, attachment mesh, scale override and reset.
/// </summary>
public interface IConstructionPrefabVisualiser
{
	void SetValid(bool valid);
	void SetAttachment(MeshTransform constructionAttachment);
	void Reset();
	void SetOffsetScaleOverride(float value);
}
