/*
 * Copies a raw chunk's body unchanged to the output, possibly across several calls, then returns a
 * header parser for the next chunk.
 */
using System;
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public class RawChunkParser : IParser
    {
        private readonly long _chunkSize;
        private readonly long _remainingSize;
        private long _bytesParsed;

        public RawChunkParser(long chunkSize) : this(chunkSize, long.MaxValue)
        {
        }

        public RawChunkParser(long chunkSize, long remainingSize)
        {
            _chunkSize = chunkSize;
            _remainingSize = remainingSize;
        }

        public IParser ParseBytes(Stream outStream, byte[] buffer, ref int offset, ref int count)
        {
            // The int cast cannot overflow because the result is at most count.
            var bytesToWrite = (int)Math.Min(count, _chunkSize - _bytesParsed);
            outStream.Write(buffer, offset, bytesToWrite);
            _bytesParsed += bytesToWrite;
            offset += bytesToWrite;
            count -= bytesToWrite;

            // A chunk of size zero writes nothing and moves on at once.
            return _bytesParsed != _chunkSize ? this : new ChunkHeaderParser(_remainingSize);
        }
    }
}
