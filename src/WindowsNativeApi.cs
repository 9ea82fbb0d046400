/*
 * Implements INativeApi for Windows; neither type declares members.
 */
namespace Zalbevan.NativeService.NativeApi;

using Zalbevan;

public class WindowsNativeApi : INativeApi
{
}
