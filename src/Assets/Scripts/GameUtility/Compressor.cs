/*
 * GZip-compresses bytes behind a 4-byte uncompressed-length header, and Decompress reads that
 * header to size the output buffer before inflating the rest.
 */
using System;
using System.IO;
using UnityEngine;
using Pathfinding.Ionic.Zlib;

public class Compressor
{
  public static byte[] Compress(byte[] buffer)
  {
	MemoryStream ms = new MemoryStream();
    // leaveOpen true keeps ms readable after Close, which writes the GZip trailer so ms holds the
    // whole stream.
    GZipStream gZipStream = new GZipStream( ms, CompressionMode.Compress, true);
    gZipStream.Write(buffer, 0, buffer.Length);
    gZipStream.Close();
    ms.Position = 0;

    byte[] compressed = new byte[ms.Length];
    ms.Read(compressed, 0, compressed.Length);

    byte[] egz = new byte[compressed.Length + 4];
    Buffer.BlockCopy(compressed, 0,egz, 4, compressed.Length);
    // BitConverter uses machine byte order, so both ends must share endianness; a 1000-byte input
    // yields the header followed by its compressed bytes.
    Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, egz, 0, 4);
    return egz;
  }
  //Decompress a byte array
  public static byte[] Decompress(byte[] gzBuffer)
  {
    MemoryStream ms = new MemoryStream();
    int msgLength = BitConverter.ToInt32(gzBuffer, 0);
    ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

    byte[] buffer = new byte[msgLength];

    ms.Position = 0;
    GZipStream gZipStream = new GZipStream(ms, CompressionMode.Decompress);
    gZipStream.Read(buffer, 0, buffer.Length);

    return buffer;
  }
}
