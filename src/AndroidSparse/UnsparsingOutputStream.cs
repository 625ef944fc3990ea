/*
 * Write-only stream that pushes the bytes written to it through a chain of parsers, starting with
 * a file header parser. Each parser consumes some input, writes decoded output to the wrapped
 * stream and returns the parser for what follows. Reading, seeking and length queries throw
 * NotSupportedException.
 */
using System;
using System.IO;
using Google.AndroidSparse.Parsers;

namespace Google.AndroidSparse
{
    ///<summary>Write-only stream that unsparses the Android sparse image written to it into the wrapped stream.</summary>
    public class UnsparsingOutputStream : Stream
    {
        private readonly Stream _outStream;
        /// <summary>
        /// Current parse state; it is replaced after each ParseBytes call and persists across Write
        /// calls, so input may arrive split at any byte boundary.
        /// </summary>
        private IParser _parser;

        public UnsparsingOutputStream(Stream outStream, bool passThroughIfNotSparse)
        {
            _outStream = outStream;
            _parser = new FileHeaderParser(passThroughIfNotSparse);
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                // ParseBytes advances offset and lowers count by what it consumed; the loop
                // repeats until the whole buffer has been handed over.
                _parser = _parser.ParseBytes(_outStream, buffer, ref offset, ref count);
            }
        }

        public override void Flush()
        {
            _outStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
