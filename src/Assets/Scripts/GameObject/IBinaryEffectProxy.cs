/// <summary>
/// Marker interface with no members, so implementing it only tags a type.
/// </summary>
public interface IBinaryEffectProxy {
}
