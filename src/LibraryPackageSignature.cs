/*
 * Accepts a package folder only if four checks hold. The signing key beside the installed assembly
 * must exist, and so must the signature file. The manifest must match the folder's files. The RSA
 * signature over the manifest's exact bytes must verify with that key.
 */
namespace Zalbevan;

using System;
using System.IO;
using System.Security.Cryptography;

using Zalbevan.NativeService;

/// <summary>Checks a library package's signed hash file against the library-package signing key.</summary>
public static class LibraryPackageSignature
{
    public static Boolean Verify(String folder)
    {
        var keyFile = Path.Combine(InstallerFolder.Path, "LibraryPackageSigningKey.xml");
        var signatureFile = Path.Combine(folder, LibraryPackageHashFile.SignatureFileName);
        if (!File.Exists(keyFile) || !File.Exists(signatureFile))
        {
            Tracer.Error($"The signing key '{keyFile}' or the signature '{signatureFile}' is missing");
            return false;
        }

        // Checking the manifest against the files first ties the signature to the real contents. A
        // correctly signed but stale manifest still fails.
        if (!LibraryPackageHashFile.VerifyHashFile(folder))
        {
            return false;
        }

        using var rsa = RSA.Create();
        rsa.FromXmlString(File.ReadAllText(keyFile));
        var hashFile = File.ReadAllBytes(Path.Combine(folder, LibraryPackageHashFile.FileName));
        if (!rsa.VerifyData(hashFile, File.ReadAllBytes(signatureFile), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
        {
            Tracer.Error($"The signature '{signatureFile}' was not made with the library-package signing key");
            return false;
        }

        return true;
    }
}
