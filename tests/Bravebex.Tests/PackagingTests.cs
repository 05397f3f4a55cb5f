/*
 * Checks two packaging round trips in scratch temp folders: a package list that VersionBuilder
 * saves encrypted and reads back, and a password-protected zip that ZipBuilder unpacks.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Xunit;

public class PackagingTests
{
    static string NewFolder()
    {
        // GetRandomFileName gives each call its own folder, so the tests never read each other's
        // files.
        string dir = Path.Combine(Path.GetTempPath(), "bx-pack-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void PackageListSavedEncryptedLoadsBack()
    {
        string path = Path.Combine(NewFolder(), "version.dat");
        // The JSON uses the field names mType, mIsWWW and mPlatform, which the loaded package
        // exposes as type, isWWW and platform.
        var vb = JsonConvert.DeserializeObject<VersionBuilder>(
            "{\"version\":7,\"packages\":[{\"mType\":2,\"mIsWWW\":true,\"mPlatform\":\"android\",\"files\":[]}]}");
        vb.AddPackageFile(vb.allPackages[0], new VersionBuilder.FileVersion { oriFile = "ui.bundle", hashFile = "ab12", crc = "99", size = "120" });

        Assert.True(VersionBuilder.SavePackageVersion(path, ref vb, true));
        // The file name must not appear as plain text in the saved file.
        Assert.DoesNotContain("ui.bundle", File.ReadAllText(path));
        var back = VersionBuilder.LoadPackageVersion(path, true);

        Assert.Equal(7, back.version);
        var p = Assert.Single(back.allPackages);
        Assert.Equal(2, p.type);
        Assert.True(p.isWWW);
        Assert.Equal("android", p.platform);
        var f = Assert.Single(p.allFiles);
        Assert.Equal("ab12", f.hashFile);
        Assert.Equal("120", f.size);
        // Reading the encrypted file without the decrypt flag gives null, not a list.
        Assert.Null(VersionBuilder.LoadPackageVersion(path, false));
    }

    [Fact]
    public void ZipUnpacksItsFilesAndSkipsEntriesClimbingOut()
    {
        string root = NewFolder();
        string zip = Path.Combine(root, "pack.zip");
        using (var zs = new ZipOutputStream(File.Create(zip)))
        {
            zs.Password = TTSecret.GetKey();
            zs.PutNextEntry(new ZipEntry("sub/"));
            foreach (var name in new[] { "a.txt", "sub/b.txt", "../evil.txt" })
            {
                zs.PutNextEntry(new ZipEntry(name));
                var data = System.Text.Encoding.UTF8.GetBytes("data of " + name);
                zs.Write(data, 0, data.Length);
            }
        }
        // The trailing separator lets the file checks below build paths by plain concatenation.
        string target = Path.Combine(root, "out") + Path.DirectorySeparatorChar;

        Assert.True(ZipBuilder.GetDecompressedFileSize(zip) > 0);
        Assert.Equal(1, ZipBuilder.Unzip(zip, target));
        Assert.Equal("data of a.txt", File.ReadAllText(target + "a.txt"));
        Assert.Equal("data of sub/b.txt", File.ReadAllText(target + "sub/b.txt"));
        // "../evil.txt" would resolve from out/ to root, so its absence there shows the climbing
        // entry was not written.
        Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
    }
}
