/// <summary>
/// 流入元. Where the install came from, as the store's install referrer tells it.
/// </summary>
public class UserFromAttributeData
{
	public string fromCode = string.Empty;
	public string fromParam = string.Empty;
	public string fromAffiliate = string.Empty;
}
