/*
 * Reply to the asset bundle version check; useSplitBundle tells whether effects come as split
 * bundles.
 */
using System;

public class AssetBundleVersionModel : BaseModel
{
	public static string URL = "ajax/user/assetbundleversion";

	public bool useSplitBundle;

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
