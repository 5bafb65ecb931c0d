/// <summary>
/// User can purchase model.
/// 魔法石のアイテム購入可否チェック
/// </summary>
public class UserCanPurchaseModel : BaseModel
{
    public static string URL = "ajax/gold/canpurchase";

    /// <summary>
    /// Has no fields, so result holds no data from the response.
    /// </summary>
    public class Param
    {
    }

    public Param result = new Param();
}
