/// <summary>
/// Holds only the push notification device post path and declares no result.
/// </summary>
public class NotificationDeviceModel : BaseModel {

	public static string URL = "ajax/pushnotification/device/post";

}
