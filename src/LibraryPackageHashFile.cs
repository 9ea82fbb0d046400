/*
 * Writes and checks a manifest with the SHA-256 of every file under a package folder, subfolders
 * included. Both directions use ListFiles, so paths are relative, slash-separated and ordinally
 * sorted. The manifest and its signature leave themselves out of that list.
 */
namespace Zalbevan;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

/// <summary>The hash file of a library package: the SHA-256 of each of the package folder's files.</summary>
public static class LibraryPackageHashFile
{
    public const String FileName = "LibraryPackage.sha256";
    public const String SignatureFileName = FileName + ".sig";

    public static Boolean CreateHashFile(String folder)
    {
        // Each line holds 64 lowercase hex digits, two spaces, then the path, for example a hash
        // followed by "  sub/c.txt".
        File.WriteAllLines(Path.Combine(folder, FileName), ListFiles(folder).Select(file => $"{Hash(folder, file)}  {file}"));
        return true;
    }

    public static Boolean VerifyHashFile(String folder)
    {
        var hashFile = Path.Combine(folder, FileName);
        if (!File.Exists(hashFile))
        {
            Tracer.Error($"The hash file '{hashFile}' is missing");
            return false;
        }

        // Parsing relies on that layout: characters 0 to 63 are the hash and the path starts at
        // 66. A line shorter than 66 characters throws in Substring, and a path listed twice
        // throws in ToDictionary.
        var listed = File.ReadAllLines(hashFile).ToDictionary(line => line.Substring(66), line => line.Substring(0, 64));
        var valid = true;
        foreach (var entry in listed)
        {
            var why = !File.Exists(Path.Combine(folder, entry.Key)) ? "is missing" : Hash(folder, entry.Key) != entry.Value ? "has another hash" : null;
            if (why != null)
            {
                Tracer.Error($"The package file '{entry.Key}' {why}");
                valid = false;
            }
        }

        // Files that exist but are not listed also fail. Every problem is logged before returning,
        // not only the first one.
        foreach (var file in ListFiles(folder).Where(file => !listed.ContainsKey(file)))
        {
            Tracer.Error($"The package file '{file}' is not in the hash file");
            valid = false;
        }

        return valid;
    }

    private static IEnumerable<String> ListFiles(String folder) => Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
        .Select(path => path.Substring(folder.Length).TrimStart('/', '\\').Replace('\\', '/'))
        .Where(file => file != FileName && file != SignatureFileName)
        .OrderBy(file => file, StringComparer.Ordinal);

    private static String Hash(String folder, String file)
    {
        using var sha256 = SHA256.Create();
        using var stream = File.OpenRead(Path.Combine(folder, file));
        return String.Concat(sha256.ComputeHash(stream).Select(b => b.ToString("x2")));
    }
}
