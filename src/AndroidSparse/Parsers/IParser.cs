/*
 * A single step of a byte-stream state machine over the input.
 */
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public interface IParser
    {
        /// <summary>
        /// Consumes bytes by advancing offset and reducing count, and returns the parser for later
        /// bytes.
        /// </summary>
        IParser ParseBytes(Stream outStream, byte[] buffer, ref int offset, ref int count);
    }
}
