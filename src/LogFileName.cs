/*
 * Names the log files; Tracer writes to the member's name followed by .log.
 */
namespace Zalbevan;

public enum LogFileName
{
    ZalbevanServiceTool,
}
