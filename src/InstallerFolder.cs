/*
 * Gives the folder and version string of the assembly that holds this class, computed once at type
 * initialization.
 */
namespace Zalbevan.NativeService;

using System;

public static class InstallerFolder
{
    public static String Path { get; } = System.IO.Path.GetDirectoryName(typeof(InstallerFolder).Assembly.Location);

    public static String CurrentVersionString { get; } = typeof(InstallerFolder).Assembly.GetName().Version.ToString();
}
