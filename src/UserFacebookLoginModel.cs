/// <summary>
/// 会員連携チェック to Cocos
/// </summary>
public class UserFacebookLoginModel : BaseModel
{
    /// <summary>
    /// Declares only the URL; unlike the other models here, it has no result field.
    /// </summary>
    public static string URL = "ajax/user/facebooklogin";
}
