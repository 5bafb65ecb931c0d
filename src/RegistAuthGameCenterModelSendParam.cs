public class RegistAuthGameCenterModelSendParam
{
	public int region;							// リージョン	// RegionCode
	public string playerId = string.Empty;		// プレイヤーID
	public string uniqueId = string.Empty;		// ユニークID
	/// <summary>
	/// Static values, not instance fields; only region, playerId and uniqueId vary per request.
	/// </summary>
	public static int DeviceTypeIOS = 0;		// iOS端末// DeviceTypeClass
	public static int DeviceTypeAndroid = 1;	// Android端末
}
