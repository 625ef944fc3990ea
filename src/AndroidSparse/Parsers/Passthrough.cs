/*
 * Copies all input bytes unchanged to the output and stays the active parser.
 */
using System.IO;

namespace Google.AndroidSparse.Parsers
{
    public class Passthrough : IParser
    {
        public IParser ParseBytes(Stream outStream, byte[] buffer, ref int offset, ref int count)
        {
            outStream.Write(buffer, offset, count);
            offset += count;
            count = 0;
            return this;
        }
    }
}
