/*
 * Wraps a BKSystem BitStream to write or read ints, floats and length-prefixed strings. The
 * parameterless constructor writes, with GetBytes to extract the result; the byte-array
 * constructor reads values back in the order they were written.
 */
using System;
using BKSystem.IO;
using System.IO;

public class HurtBitStream
{
	internal BitStream _internalStream;

	//Read Constructor
	public HurtBitStream(byte[] readData)
	{
		this._internalStream = new BitStream(new MemoryStream(readData));
		this._internalStream.Position = 0;
	}

	//Write 
	public HurtBitStream()
	{
		this._internalStream = new BitStream();
	}

	public void WriteInt32(int p)
	{
		this._internalStream.Write(p);
	}

	public void WriteSingle(float p)
	{
		this._internalStream.Write(p);
	}

	public void WriteString(string p)
	{
		// A string is stored as a 16-bit char count followed by two bytes per UTF-16 char; for
		// example "ab" writes 2, then 4 bytes.
		this._internalStream.Write((Int16)p.Length);
		byte[] bytes = new byte[p.Length * sizeof(char)];
		System.Buffer.BlockCopy(p.ToCharArray(), 0, bytes, 0, bytes.Length);
		this._internalStream.Write(bytes);
	}

	public int ReadInt32()
	{
		int val;
		this._internalStream.Read(out val);
		return val;
	}

	public float ReadSingle()
	{
		float val;
		this._internalStream.Read(out val);
		return val;
	}

	public string ReadString()
	{
		short length;
		this._internalStream.Read(out length);
	
		byte[] bytes = new byte[length * sizeof(char)];
		this._internalStream.Read(bytes);

		// The length is stored in chars, so the byte count is doubled on read and halved back into
		// chars.
		char[] chars = new char[bytes.Length / sizeof(char)];

		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);

		return new string(chars);
	}

	public byte[] GetBytes()
	{
		return this._internalStream.ToByteArray();
	}
}
