/*
 * Adds a prefix test that ignores case and does not depend on culture.
 */
namespace Zalbevan;

using System;

public static class StringExtensions
{
    public static Boolean StartsWithNoCase(this String text, String value) => text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
}
