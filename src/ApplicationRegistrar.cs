/*
 * Registers this assembly for the current user as the shell handler of zalbevan: links, removes
 * that entry again, and tells the shell that associations changed so it picks up either step.
 */
namespace Zalbevan;

using System;
using System.Runtime.InteropServices;

using Microsoft.Win32;

/// <summary>Registers the tool as the handler of zalbevan: links for the current user.</summary>
public static class ApplicationRegistrar
{
    private const String ProtocolKey = @"Software\Classes\zalbevan";

    public static Boolean Register()
    {
        using var key = Registry.CurrentUser.CreateSubKey(ProtocolKey);
        key.SetValue("", "URL:Zalbevan Protocol");
        key.SetValue("URL Protocol", "");
        using var command = key.CreateSubKey(@"shell\open\command");
        // The shell puts the clicked link where %1 stands. The quotes keep an assembly path or a
        // link that contains spaces as one argument.
        command.SetValue("", $"\"{typeof(ApplicationRegistrar).Assembly.Location}\" \"%1\"");
        return true;
    }

    public static Boolean Unregister()
    {
        // Passing false means a missing key is not an error, so unregistering twice still returns
        // true.
        Registry.CurrentUser.DeleteSubKeyTree(ProtocolKey, false);
        return true;
    }

    public static Boolean NotifyShell()
    {
        SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero); // SHCNE_ASSOCCHANGED, SHCNF_IDLIST
        return true;
    }

    [DllImport("shell32.dll")]
    private static extern void SHChangeNotify(Int32 eventId, UInt32 flags, IntPtr item1, IntPtr item2);
}
