// Stand-in for the .NET Framework's native image generator ngen.exe: "ngen install file" reports
// the file it was given and fails when the file does not exist. No native image is made.
using System;
using System.IO;

internal static class NGen
{
    private static int Main(string[] args)
    {
        if (2 != args.Length || "install" != args[0])
        {
            Console.Error.WriteLine("usage: ngen install file");
            return 2;
        }
        if (!File.Exists(args[1]))
        {
            Console.Error.WriteLine("ngen: file not found: " + args[1]);
            return 1;
        }
        Console.WriteLine("ngen: installed " + args[1]);
        return 0;
    }
}
