/*
 * Unpacks the zip archive of each package not marked isWWW from a temp folder into that package's
 * own folder. The package versions are written to the bundle version file only if every unzip
 * succeeds. GHVersionUpdate.process is set to Unziping before the work and to CopyingLocal after
 * it, and the temp folder is removed whether or not unpacking succeeded.
 */
using System.IO;

public class CopyDefaultAsset
{
	public VersionBuilder vb;
	public string sPath = string.Empty;
	public string dPath = string.Empty;
	public string bundleVersionFilePath = string.Empty;
	public string dataPath = string.Empty;
	private CopyDefaultAsset()
	{
	}
	public static CopyDefaultAsset create(VersionBuilder v, string sp, string dp, string bp, string dataPath)
	{
		return new CopyDefaultAsset
		{
			vb = v,
			sPath = sp,
			dPath = dp,
			bundleVersionFilePath = bp,
			dataPath = dataPath
		};
	}
	public void Running()
	{
		GHVersionUpdate.process = GHVersionUpdate.Process.Unziping;
		// The sPath given to create is overwritten here, so archives are always read from dPath
		// plus "temp/".
		this.sPath = this.dPath + "temp/";
		bool flag = true;
		foreach (VersionBuilder.Package current in this.vb.allPackages)
		{
			if (!current.isWWW)
			{
				int num = ZipBuilder.Unzip(this.sPath + current.type + current.platform + ".zip", this.dPath + current.type + current.platform + AssetHelper.DirectorySeparatorChar);
				// Only a return code of 1 counts as success; any other code is logged and stops
				// the loop, so the later packages are not unpacked.
				if (num != 1)
				{
					ATrace.Log(string.Concat(new object[]
					{
						"unzip ",
						current.type,
						current.platform,
						".zip failed.\nfrom:",
						this.sPath,
						current.type,
						current.platform,
						".zip\nto:",
						this.dPath,
						current.type,
						current.platform,
						AssetHelper.DirectorySeparatorChar,
						"\nerror code:",
						num
					}));
					flag = false;
					break;
				}
			}
		}
		if (flag)
		{
			VersionBuilder.SavePackageVersion(this.bundleVersionFilePath, ref this.vb, true);
		}
		if (Directory.Exists(this.sPath))
		{
			Directory.Delete(this.sPath, true);
		}
		GHVersionUpdate.process = GHVersionUpdate.Process.CopyingLocal;
	}
}
