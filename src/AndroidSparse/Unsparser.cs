/*
 * Unsparse creates the output file, marks it sparse, and copies the input through an
 * UnsparsingOutputStream with the pass-through flag. IsSparse runs only the file-header check on a
 * file's first 28 bytes.
 */
using System.IO;
using Google.AndroidSparse.Parsers;
using Microsoft.Win32.SafeHandles;

namespace Google.AndroidSparse
{
    public class Unsparser
    {
        public static void Unsparse(string inputFilename, string outputFilename, bool passThroughIfNotSparse = false)
        {
            using (var outputFile = File.Open(outputFilename, FileMode.Create))
            using (var outStream = new UnsparsingOutputStream(outputFile, passThroughIfNotSparse))
            {
                // The file is marked sparse before any data is copied.
                WindowsSparse.MarkAsSparseFile(outputFile.SafeFileHandle);
                using (var inputFile = File.Open(inputFilename, FileMode.Open))
                {
                    inputFile.CopyTo(outStream);
                }
            }
        }

        public static bool IsSparse(string filename)
        {
            using (var file = File.OpenRead(filename))
            {
                return IsSparse(file);
            }
        }

        public static bool IsSparse(FileStream file)
        {
            var rawBytes = new byte[Constants.FileHeaderSize];
            // Advances the stream's position by up to 28 bytes; bytes that Read does not fill stay
            // zero.
            file.Read(rawBytes, 0, rawBytes.Length);
            var parser = new FileHeaderParser(false);
            var offset = 0;
            var count = rawBytes.Length;
            try
            {
                // Output goes to a throwaway MemoryStream because only the header check matters
                // here.
                parser.ParseBytes(new MemoryStream(), rawBytes, ref offset, ref count);
            }
            catch (FileFormatException)
            {
                return false;
            }

            return true;
        }
    }
}
