/*
 * Several assets loaded at once, as ResourceManager answers them: each AssetModel by its path.
 */
using System.Collections.Generic;

public class AssetsModel : BaseModel
{
	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
