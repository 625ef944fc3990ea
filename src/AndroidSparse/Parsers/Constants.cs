/*
 * Fixed sizes and values that Android Sparse headers must match for FileHeaderParser to accept
 * them.
 */
namespace Google.AndroidSparse.Parsers
{
    public static class Constants
    {
        public const int FileHeaderSize = 28;
        public const uint ValidSignature = 0xed26ff3a;
        public const ushort ChunkHeaderSize = 12;
        public const ushort BlockSize = 4096;
        public const ushort SupportedMajorVersion = 1;
        public const int FillDataSize = 4;
    }
}
