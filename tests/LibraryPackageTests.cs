/*
 * Every test gets a fresh temporary folder holding a.txt, b.txt and sub/c.txt, plus a generated
 * manifest. Dispose removes the folder and any signing key written beside the tool. The tests
 * check the manifest's exact text, each kind of change, and how signing depends on key and
 * contents.
 */
namespace Zalbevan.Tests;

using System;
using System.IO;
using System.Security.Cryptography;

using Xunit;

public class LibraryPackageTests : IDisposable
{
    /// <summary>
    /// Creating "sub" also creates its random parent folder, and Parent.FullName makes that parent
    /// the package folder.
    /// </summary>
    private readonly String Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "sub")).Parent.FullName;
    private readonly String KeyFile = Path.Combine(Tool.Folder, "LibraryPackageSigningKey.xml");

    public LibraryPackageTests()
    {
        // b.txt is written before a.txt, so the a-then-b order expected below must come from the
        // ordinal sort.
        File.WriteAllText(Path.Combine(this.Folder, "b.txt"), "b");
        File.WriteAllText(Path.Combine(this.Folder, "a.txt"), "a");
        File.WriteAllText(Path.Combine(this.Folder, "sub", "c.txt"), "c");
        Tool.Run($"create-hash-file {this.Folder}", 0);
    }

    public void Dispose()
    {
        Directory.Delete(this.Folder, true);
        File.Delete(this.KeyFile);
    }

    /// <summary>
    /// Each case changes, deletes or adds one file, or deletes the manifest itself. It then expects
    /// exit code 2 and the matching reason in the log.
    /// </summary>
    [Theory]
    [InlineData("a.txt", "changed", "has another hash")]
    [InlineData("b.txt", null, "is missing")]
    [InlineData("new.txt", "added", "is not in the hash file")]
    [InlineData("LibraryPackage.sha256", null, "is missing")]
    public void HashFileListsEveryFileAndFailsOnAnyChange(String file, String content, String why)
    {
        Assert.Equal(
            "ca978112ca1bbdcafac231b39a23dc4da786eff8147c4e72b9807785afee48bb  a.txt\n3e23e8160039594a33894f6564e1b1348bbd7a0088d42c4acb73eeaed59c009d  b.txt\n"
            + "2e7d2c03a9507ae265ecf5b5356885a53393a2029d241394997265a1a25aefc6  sub/c.txt\n",
            File.ReadAllText(Path.Combine(this.Folder, "LibraryPackage.sha256")));
        Tool.Run($"verify-hash-file {this.Folder}", 0);

        var path = Path.Combine(this.Folder, file);
        File.Delete(path);
        if (content != null)
        {
            File.WriteAllText(path, content);
        }

        Assert.Contains($"{file}' {why}", Tool.Run($"verify-hash-file {this.Folder}", 2).Log);
    }

    [Fact]
    public void VerifyLibraryPackageChecksTheSignature()
    {
        using var key = new RSACryptoServiceProvider(2048);
        // Without a key file, even a correct signature fails. The right key then passes and
        // another key fails. Finally, a changed a.txt fails even though the unchanged manifest is
        // signed again, because the manifest no longer matches the files.
        this.SignAndVerify(key, 2);
        File.WriteAllText(this.KeyFile, key.ToXmlString(false));
        this.SignAndVerify(key, 0);
        this.SignAndVerify(new RSACryptoServiceProvider(2048), 2);
        File.WriteAllText(Path.Combine(this.Folder, "a.txt"), "changed");
        this.SignAndVerify(key, 2);
    }

    private void SignAndVerify(RSA key, Int32 code)
    {
        var hashFile = Path.Combine(this.Folder, "LibraryPackage.sha256");
        File.WriteAllBytes(hashFile + ".sig", key.SignData(File.ReadAllBytes(hashFile), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        Tool.Run($"verify-library-package {this.Folder}", code);
    }
}
