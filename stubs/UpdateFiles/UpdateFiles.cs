// Stand-in for the update's self-extracting file archive: writes the sample files embedded in it
// into UpdateFiles/ under the working folder. Each embedded resource's name is the file's path
// inside UpdateFiles, with '/' between folders.
using System.IO;
using System.Reflection;

internal static class UpdateFiles
{
    private static void Main()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        foreach (string strName in assembly.GetManifestResourceNames())
        {
            string strTarget = Path.Combine("UpdateFiles", strName.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
            using (Stream source = assembly.GetManifestResourceStream(strName))
            using (FileStream target = File.Create(strTarget))
            {
                source.CopyTo(target);
            }
        }
    }
}
