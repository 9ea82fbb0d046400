/*
 * Appends timestamped lines to a per-tool log under the user's local application data folder.
 * Initialize must run before Trace or Error, because Writer stays null until then.
 */
namespace Zalbevan;

using System;
using System.IO;

public static class Tracer
{
    private static StreamWriter Writer;
    private static Int32 LinesSinceFlush;

    public static Int32 FlushRate { get; set; } = 1;

    public static void Initialize(LogFileName logFileName, String header)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zalbevan", "Logs");
        Directory.CreateDirectory(folder);
        Writer = new StreamWriter(Path.Combine(folder, $"{logFileName}.log"), true);
        // Flushes lines that are still buffered at process exit when FlushRate is above one.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Writer.Flush();
        Trace(header);
    }

    public static void Trace(String text)
    {
        Writer.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {text}");
        // With FlushRate 3, lines one and two stay buffered, the third line flushes all three, and
        // the counter restarts.
        if (++LinesSinceFlush >= FlushRate)
        {
            Writer.Flush();
            LinesSinceFlush = 0;
        }
    }

    public static void Error(String text) => Trace($"ERROR {text}");

    public static void Error(Exception ex, String text) => Error($"{text}: {ex.GetType()}: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
}
