/*
 * Entry point for the process: it starts tracing to the tool's log file with a version banner,
 * then runs Application over a Windows native API and returns its exit code.
 */
namespace Zalbevan.Service.ZalbevanServiceTool;

using System;

using Zalbevan.NativeService;
using Zalbevan.NativeService.NativeApi;

public class Program
{
    public static Int32 Main(String[] args)
    {
        Tracer.Initialize(LogFileName.ZalbevanServiceTool, $"ZalbevanServiceTool Version {InstallerFolder.CurrentVersionString}");
        Tracer.FlushRate = 100;

        var nativeApi = new WindowsNativeApi();
        var application = new Application(nativeApi);
        return application.Execute(args);
    }
}
