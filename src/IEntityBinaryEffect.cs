/*
 * Binary effect applied to and removed from EntityStats per instance, also receiving events, with
 * owner-stream serialization, display keys and category.
 */
using uLink;

public interface IEntityBinaryEffect : IEventReciever
{
	string GetIconName();

	void Remove(BinaryEffectInstance instance, EntityStats target);

	void ApplyEffect(BinaryEffectInstance instance, EntityStats target);

	float GetAutoExpireTime();

	void WriteToOwnerStream(BitStream stream);

	/// <summary>
	/// Must read fields in the order WriteToOwnerStream writes them, since a BitStream is read
	/// sequentially.
	/// </summary>
	void ReadFromOwnerStream(BitStream stream);

	string GetNameKey();

	string GetDescriptionKey();

	bool IsRemovable();

	bool GetResetOnSpawn();

	EBinaryEffectCategory GetBinaryEffectCategory();
}
