/*
 * Reads one 12-byte chunk header and chooses the parser for that chunk's body, passing on how many
 * output bytes the file header still allows. Raw and fill parsers return a new ChunkHeaderParser
 * when done; a don't-care chunk has no body, so the next header parser is returned at once.
 */
using System;
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public class ChunkHeaderParser : FixedLengthParser
    {
        private readonly long _remainingSize;

        public ChunkHeaderParser() : this(long.MaxValue)
        {
        }

        public ChunkHeaderParser(long remainingSize) : base(Constants.ChunkHeaderSize)
        {
            _remainingSize = remainingSize;
        }

        protected override IParser DoFullParse(byte[] rawBytes, Stream outStream)
        {
            var chunkType = (ChunkType)BitConverter.ToUInt16(rawBytes, 0);
            // The field at offset 4 counts blocks, so 3 blocks give 3 * 4096 = 12288 output bytes;
            // the long cast keeps the product from overflowing uint.
            var size = BitConverter.ToUInt32(rawBytes, 4) * (long)Constants.BlockSize;
            if (size > _remainingSize)
            {
                throw new FileFormatException("Android Sparse chunk exceeds the total size declared in the file header.");
            }

            var remainingSize = _remainingSize - size;

            switch (chunkType)
            {
                case ChunkType.Raw:
                    return new RawChunkParser(size, remainingSize);
                case ChunkType.DontCare:
                    // Moves past the chunk's bytes in the output without writing them, leaving a
                    // gap.
                    outStream.Seek(size, SeekOrigin.Current);
                    outStream.SetLength(outStream.Position);
                    return new ChunkHeaderParser(remainingSize);
                case ChunkType.Fill:
                    return new FillChunkParser(size, remainingSize);
                default:
                    throw new NotImplementedException(
                        $"Unrecognized Chunk type with value: {(ushort)chunkType}.");
            }
        }

        public enum ChunkType : ushort
        {
            Raw = 0xCAC1,
            Fill = 0xCAC2,
            DontCare = 0xCAC3
        }
    }
}
