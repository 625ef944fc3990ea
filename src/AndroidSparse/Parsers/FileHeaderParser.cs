/*
 * Checks the 28-byte file header and starts either chunk parsing or plain copying. A missing
 * signature throws, unless pass-through is enabled. Wrong version or size fields throw
 * NotImplementedException, not FileFormatException.
 */
using System;
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public class FileHeaderParser : FixedLengthParser
    {
        private readonly bool _passThroughIfNotSparse;

        public FileHeaderParser(bool passThroughIfNotSparse) : base(Constants.FileHeaderSize)
        {
            _passThroughIfNotSparse = passThroughIfNotSparse;
        }

        protected override IParser DoFullParse(byte[] rawBytes, Stream outStream)
        {
            var signature = BitConverter.ToUInt32(rawBytes, 0);
            if (signature != Constants.ValidSignature) // "0xed26ff3a"
            {
                if (!_passThroughIfNotSparse)
                {
                    throw new FileFormatException("File does not conform to Android Sparse format");
                }

                // The header bytes are already consumed, so they are written out here to keep a
                // non-sparse file complete.
                outStream.Write(rawBytes, 0, rawBytes.Length);
                return new Passthrough();
            }

            // Only these fields are read; bytes 6-7, 14-15 and 20-27 are ignored.
            var majorVersion = BitConverter.ToUInt16(rawBytes, 4);
            var fileHeaderSize = BitConverter.ToUInt16(rawBytes, 8);
            var chunkHeaderSize = BitConverter.ToUInt16(rawBytes, 10);
            var blockSize = BitConverter.ToUInt16(rawBytes, 12);
            var totalBlocks = BitConverter.ToUInt32(rawBytes, 16);
            if (majorVersion != Constants.SupportedMajorVersion || fileHeaderSize != Constants.FileHeaderSize ||
                chunkHeaderSize != Constants.ChunkHeaderSize || blockSize != Constants.BlockSize)
            {
                throw new NotImplementedException("Android Sparse file is an unsupported version or has unsupported parameters.");
            }

            // The total block count sets the output budget for all chunks, e.g. 256 blocks allow
            // 256 * 4096 = 1048576 bytes.
            return new ChunkHeaderParser(totalBlocks * (long)Constants.BlockSize);
        }
    }
}
