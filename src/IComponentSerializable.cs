/*
 * Paired Serialize and DeSerialize on a uLink BitStream; DeSerialize must read in the order
 * Serialize writes.
 */
using uLink;

public interface IComponentSerializable
{
	void Serialize(BitStream stream);
	void DeSerialize(BitStream stream, string legacyClass = "");
}
