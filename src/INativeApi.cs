/*
 * Declares the native-API contract, which has no members here.
 */
namespace Zalbevan;

public interface INativeApi
{
}
