/// <summary>
/// Holds a product id and a password, both empty strings unless set.
/// </summary>
public class UserCanPurchaseSendParam
{
	public string productId = string.Empty;
	public string safetyLockPassword = string.Empty;	// 保護者パスワード
}
