// Stand-in for the Windows registry editor regedt32.exe: "regedt32 /s file.reg" imports a .reg file
// into the registry that Mono provides (Microsoft.Win32.Registry). It knows the value kinds that the
// shipped .reg file uses: strings ("name"="text") and dwords ("name"=dword:0000002d), and the
// default value (@=).
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

internal static class RegEdt32
{
    private static int Main(string[] args)
    {
        if (2 != args.Length || "/s" != args[0].ToLowerInvariant())
        {
            Console.Error.WriteLine("usage: regedt32 /s file.reg");
            return 2;
        }
        try
        {
            RegistryKey key = null;
            foreach (string strRawLine in File.ReadAllLines(args[1]))
            {
                string strLine = strRawLine.Trim();
                if (strLine.StartsWith("["))
                {
                    if (null != key)
                        key.Close();
                    key = OpenKey(strLine.Trim('[', ']'));
                }
                else if (null != key && (strLine.StartsWith("\"") || strLine.StartsWith("@=")))
                {
                    int iEquals = strLine.StartsWith("@=") ? 1 : strLine.IndexOf("\"=", 1) + 1;
                    string strName = strLine.Substring(0, iEquals) == "@" ? string.Empty : Unquote(strLine.Substring(0, iEquals));
                    string strData = strLine.Substring(iEquals + 1);
                    if (strData.StartsWith("dword:"))
                        key.SetValue(strName, int.Parse(strData.Substring(6), NumberStyles.HexNumber), RegistryValueKind.DWord);
                    else
                        key.SetValue(strName, Unquote(strData), RegistryValueKind.String);
                }
            }
            if (null != key)
                key.Close();
            return 0;
        }
        catch (Exception exc)
        {
            Console.Error.WriteLine("regedt32: " + exc.Message);
            return 1;
        }
    }

    private static RegistryKey OpenKey(string strPath)
    {
        int iSeparator = strPath.IndexOf('\\');
        string strHive = iSeparator < 0 ? strPath : strPath.Substring(0, iSeparator);
        RegistryKey hive;
        switch (strHive)
        {
            case "HKEY_CURRENT_USER": hive = Registry.CurrentUser; break;
            case "HKEY_LOCAL_MACHINE": hive = Registry.LocalMachine; break;
            case "HKEY_CLASSES_ROOT": hive = Registry.ClassesRoot; break;
            case "HKEY_USERS": hive = Registry.Users; break;
            default: throw new InvalidDataException("unknown registry hive: " + strHive);
        }
        return iSeparator < 0 ? hive : hive.CreateSubKey(strPath.Substring(iSeparator + 1));
    }

    private static string Unquote(string strQuoted)
    {
        if (strQuoted.Length < 2 || !strQuoted.StartsWith("\"") || !strQuoted.EndsWith("\""))
            throw new InvalidDataException("not a quoted string: " + strQuoted);
        return strQuoted.Substring(1, strQuoted.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\");
    }
}
