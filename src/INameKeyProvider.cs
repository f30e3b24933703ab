/// <summary>
/// Exposes a name key string.
/// </summary>
public interface INameKeyProvider
{
	string NameKey { get; }
}
