/// <summary>
/// カオルンスタミナ回復
/// </summary>
public class UserStaminaRecoveryModel : BaseModel
{
    public static string URL = "ajax/user/staminarecovery";

    public class Param
    {
        /// <summary>ユーザー情報</summary>
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
    }

    /// <summary>
    /// Starts as a new Param, so result.userStatus is non-null before any response fills it.
    /// </summary>
    public Param result = new Param();
}
