/*
 * Command-line entry point that reports whether the input is a sparse image, unsparses it into the
 * output path and prints the output file's size. It exits with 2 for bad arguments, 1 when any
 * step throws and 0 on success.
 */
using System;
using System.IO;

namespace Google.AndroidSparse.Examples
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The flag is recognised only as the third argument.
            var passThroughIfNotSparse = args.Length == 3 && args[2] == "--passthrough";
            if (args.Length != 2 && !passThroughIfNotSparse)
            {
                Console.Error.WriteLine("Usage: Unsparse <input> <output> [--passthrough]");
                return 2;
            }

            try
            {
                Console.WriteLine($"{args[0]} is a sparse image: {Unsparser.IsSparse(args[0])}");
                Unsparser.Unsparse(args[0], args[1], passThroughIfNotSparse);
                Console.WriteLine($"{args[1]}: {new FileInfo(args[1]).Length} bytes");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
