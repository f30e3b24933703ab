/*
 * Contract for writing and reading data for a T to and from a uLink BitStream.
 */
using uLink;

public interface INetSerialiable<T>
{
	void WriteToStream(BitStream stream, T type);
	void ReadFromStream(BitStream stream, T type);
}
