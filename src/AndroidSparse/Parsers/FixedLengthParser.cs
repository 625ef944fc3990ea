/*
 * Gathers a fixed number of bytes across any number of ParseBytes calls, then passes the full
 * buffer to the subclass's DoFullParse once.
 */
using System;
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public abstract class FixedLengthParser : IParser
    {
        private readonly byte[] _rawBytes;
        private int _bytesParsed;

        protected FixedLengthParser(int length)
        {
            _rawBytes = new byte[length];
        }

        public IParser ParseBytes(Stream outStream, byte[] buffer, ref int offset, ref int count)
        {
            // Takes only what the buffer still lacks, e.g. 7 of 20 bytes when 5 of 12 are stored;
            // the other 13 stay in count for the next parser.
            var bytesToParse = Math.Min(count, _rawBytes.Length - _bytesParsed);
            Array.Copy(buffer, offset, _rawBytes, _bytesParsed, bytesToParse);
            _bytesParsed += bytesToParse;
            offset += bytesToParse;
            count -= bytesToParse;

            return _bytesParsed != _rawBytes.Length ? this : DoFullParse(_rawBytes, outStream);
        }

        protected abstract IParser DoFullParse(byte[] rawBytes, Stream outStream);
    }
}
