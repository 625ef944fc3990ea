/*
 * Reads a fill chunk's 4-byte pattern and writes it repeatedly until the chunk's output size is
 * covered.
 */
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public class FillChunkParser : FixedLengthParser
    {
       private readonly long _chunkSize;
       private readonly long _remainingSize;

       public FillChunkParser(long chunkSize) : this(chunkSize, long.MaxValue)
       {
       }

       public FillChunkParser(long chunkSize, long remainingSize) : base(Constants.FillDataSize)
       {
          _chunkSize = chunkSize;
          _remainingSize = remainingSize;
       }

       protected override IParser DoFullParse(byte[] rawBytes, Stream outStream)
       {
          long writtenSize = 0;
          // The chunk size is whole blocks, so the 4-byte pattern repeats exactly, e.g. 8192 bytes
          // take 2048 writes.
          while (writtenSize < _chunkSize)
          {
             outStream.Write(rawBytes, 0, rawBytes.Length);
             writtenSize += rawBytes.Length;
          }

          return new ChunkHeaderParser(_remainingSize);
       }
    }
}
