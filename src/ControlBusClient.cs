/*
 * Turns each service call into one text line with ControlBusMessage and sends it over the local
 * named pipe ZalbevanControlBus. A call succeeds only when the service answers exactly OK. A
 * connect timeout or any other answer is logged through Tracer and returned as false, not thrown.
 */
namespace Zalbevan;

using System;
using System.IO;
using System.IO.Pipes;

/// <summary>Sends calls to the running Zalbevan service over its control bus.</summary>
public static class ControlBusClient
{
    private const Int32 ConnectTimeout = 5000;

    public static Boolean ExecuteUrl(String url) => SendServiceMessage(c => c.ExecuteUrl(url));

    public static Boolean GoToSleep() => SendServiceMessage(c => c.GoToSleep());

    public static Boolean WakeUp() => SendServiceMessage(c => c.WakeUp());

    public static Boolean InstallLibraryPackage(String package) => SendServiceMessage(c => c.InstallLibraryPackage(package));

    public static Boolean UninstallLibraryPackage(String package) => SendServiceMessage(c => c.UninstallLibraryPackage(package));

    public static Boolean InstallPlugin(String plugin) => SendServiceMessage(c => c.InstallPlugin(plugin));

    public static Boolean UninstallPlugin(String plugin) => SendServiceMessage(c => c.UninstallPlugin(plugin));

    public static Boolean SendServiceMessage(Func<ControlBusMessage, String> message)
    {
        // The line is built before connecting so that the timeout error can quote the request it
        // could not deliver.
        var line = message(new ControlBusMessage());
        using var pipe = new NamedPipeClientStream(".", "ZalbevanControlBus", PipeDirection.InOut);
        try
        {
            pipe.Connect(ConnectTimeout);
        }
        catch (TimeoutException)
        {
            Tracer.Error($"The Zalbevan service did not answer '{line}' within {ConnectTimeout} ms");
            return false;
        }

        // AutoFlush sends the line at once. Without it, the request would stay buffered while
        // ReadLine below waits for an answer to it.
        new StreamWriter(pipe) { AutoFlush = true }.WriteLine(line);
        var answer = new StreamReader(pipe).ReadLine();
        // A null answer, when the pipe closes before a full line arrives, also fails this check.
        if (answer != "OK")
        {
            Tracer.Error($"The Zalbevan service answered '{answer}' to '{line}'");
            return false;
        }

        return true;
    }
}
