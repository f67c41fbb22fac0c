// Stand-in for Z.ExtensionMethods, a library of string extensions that is not served by the package
// registry here. It holds the two members the plug-in calls, in the global namespace as the plug-in's
// files use them.
using System;

public static class Extensions
{
    /// <summary>Splits on a whole string, as the string overload of newer frameworks does.</summary>
    public static string[] Split(this string @this, string separator, StringSplitOptions options) =>
        @this.Split(new[] { separator }, options);

    /// <summary>Removes every occurrence of each of the values.</summary>
    public static string ReplaceByEmpty(this string @this, params string[] values)
    {
        foreach (string value in values)
        {
            if (!string.IsNullOrEmpty(value)) @this = @this.Replace(value, "");
        }
        return @this;
    }
}

namespace Z.ExtensionMethods
{
    // The plug-in's form imports this namespace; none of its members live here.
    internal static class NamespaceMarker { }
}
