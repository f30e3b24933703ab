/*
 * Writer and reader share one byte and a bit index. Writes fill bits from the lowest upward, and
 * reads after ReadFromStream return them in the same order.
 */
using BitStream = uLink.BitStream;

// Packs up to 8 flags into one byte of a stream.
public class BitPacker
{
    private byte _bits;
    private int _index;

    public BitPacker()
    {
        Reset();
    }

    public void Reset()
    {
        _bits = 0;
        _index = 0;
    }

    public void WriteBit(bool value)
    {
        if (value)
        {
            // Bits past the eighth are lost: 1 << 8 is 256, which casts to 0.
            _bits |= (byte)(1 << _index);
        }
        _index++;
    }

    public bool ReadBit()
    {
        bool value = (_bits & (1 << _index)) != 0;
        _index++;
        return value;
    }

    public void WriteToStream(BitStream stream)
    {
        stream.WriteByte(_bits);
    }

    public void ReadFromStream(BitStream stream)
    {
        _bits = stream.ReadByte();
        _index = 0;
    }
}
