/*
 * xUnit tests that build sparse images in memory, write them into a temporary directory and
 * compare what Unsparser and UnsparsingOutputStream produce with the expected plain bytes. They
 * cover raw, fill and don't-care chunks, pass-through of plain input, IsSparse detection,
 * rejection of malformed images, byte-at-a-time streaming and WindowsSparse handle marking.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Win32.SafeHandles;
using Xunit;

namespace Google.AndroidSparse.Tests
{
    public class UnsparserTests : IDisposable
    {
        private const int Block = 4096;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory, deleted
        /// recursively in Dispose.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("sparse").FullName;

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        // Header of a sparse image; the chunks follow.
        private static byte[] Header(uint totalBlocks, ushort majorVersion = 1, ushort blockSize = Block)
        {
            // Layout: magic at 0, major version at 4, header size 28 at 8, chunk header size 12 at
            // 10, block size at 12, total blocks at 16; the remaining bytes stay zero.
            var header = new byte[28];
            BitConverter.GetBytes(0xed26ff3a).CopyTo(header, 0);
            BitConverter.GetBytes(majorVersion).CopyTo(header, 4);
            BitConverter.GetBytes((ushort)28).CopyTo(header, 8);
            BitConverter.GetBytes((ushort)12).CopyTo(header, 10);
            BitConverter.GetBytes((uint)blockSize).CopyTo(header, 12);
            BitConverter.GetBytes(totalBlocks).CopyTo(header, 16);
            return header;
        }

        private static byte[] Chunk(ushort type, uint blocks, byte[] data)
        {
            // A 12-byte chunk header (type, two zero bytes, output block count, total size
            // including the header) precedes the data; the raw chunk is 12 + 4096 = 4108 bytes.
            var chunk = new byte[12 + data.Length];
            BitConverter.GetBytes(type).CopyTo(chunk, 0);
            BitConverter.GetBytes(blocks).CopyTo(chunk, 4);
            BitConverter.GetBytes((uint)chunk.Length).CopyTo(chunk, 8);
            data.CopyTo(chunk, 12);
            return chunk;
        }

        /// <summary>
        /// A non-constant pattern (i * 7, truncated to a byte) makes a shifted or misplaced block
        /// show up in the comparison.
        /// </summary>
        private static readonly byte[] RawData = Enumerable.Range(0, Block).Select(i => (byte)(i * 7)).ToArray();

        // One raw block, two fill blocks of 01 02 03 04, one don't-care block.
        private static readonly byte[] Image = Header(4)
            .Concat(Chunk(0xCAC1, 1, RawData))
            .Concat(Chunk(0xCAC2, 2, new byte[] { 1, 2, 3, 4 }))
            .Concat(Chunk(0xCAC3, 1, new byte[0]))
            .ToArray();

        /// <summary>
        /// The fill pattern repeats over 8192 bytes (i % 4 + 1), and the don't-care block reads
        /// back as 4096 zero bytes, giving 16384 bytes in all.
        /// </summary>
        private static readonly byte[] Expected = RawData
            .Concat(Enumerable.Range(0, 2 * Block).Select(i => (byte)(i % 4 + 1)))
            .Concat(new byte[Block])
            .ToArray();

        private string Write(string name, byte[] bytes)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private byte[] Unsparse(byte[] input, bool passThroughIfNotSparse = false)
        {
            var output = Path.Combine(_dir, "out.img");
            Unsparser.Unsparse(Write("in.img", input), output, passThroughIfNotSparse);
            return File.ReadAllBytes(output);
        }

        [Fact]
        public void UnsparsesRawFillAndDontCareChunks()
        {
            Assert.Equal(Expected, Unsparse(Image));
        }

        [Fact]
        public void PassesPlainFileThroughOnlyWhenAsked()
        {
            var plain = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            Assert.Equal(plain, Unsparse(plain, passThroughIfNotSparse: true));
            Assert.Throws<FileFormatException>(() => Unsparse(plain));
        }

        [Fact]
        public void TellsSparseImageFromPlainFile()
        {
            Assert.True(Unsparser.IsSparse(Write("sparse.img", Image)));
            Assert.False(Unsparser.IsSparse(Write("plain.img", new byte[100])));
        }

        [Fact]
        public void RefusesMalformedImages()
        {
            // The header declares 1 block but the chunk claims 2.
            var chunkPastTotal = Header(1).Concat(Chunk(0xCAC3, 2, new byte[0])).ToArray();
            Assert.Throws<FileFormatException>(() => Unsparse(chunkPastTotal));
            // An unsupported version or block size is reported as unimplemented, not as a format
            // error.
            Assert.Throws<NotImplementedException>(() => Unsparse(Header(1, majorVersion: 2)));
            Assert.Throws<NotImplementedException>(() => Unsparse(Header(1, blockSize: 512)));
            var unknownChunk = Header(1).Concat(Chunk(0xCAC9, 1, new byte[0])).ToArray();
            Assert.Throws<NotImplementedException>(() => Unsparse(unknownChunk));
        }

        [Fact]
        public void UnsparsesImageWrittenOneByteAtATime()
        {
            var output = new MemoryStream();
            using (var stream = new UnsparsingOutputStream(output, false))
            {
                foreach (var b in Image)
                {
                    stream.Write(new[] { b }, 0, 1);
                }
            }

            Assert.Equal(Expected, output.ToArray());
        }

        [Fact]
        public void MarksOpenFileSparseAndRefusesBadHandle()
        {
            using (var file = File.Create(Path.Combine(_dir, "marked.img")))
            {
                WindowsSparse.MarkAsSparseFile(file.SafeFileHandle);
            }

            // The handle is not owned, so disposing it closes nothing; the test expects the call
            // to fail with Win32Exception.
            Assert.Throws<Win32Exception>(() => WindowsSparse.MarkAsSparseFile(new SafeFileHandle(new IntPtr(1 << 20), false)));
        }
    }
}
