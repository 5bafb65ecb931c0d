/// <summary>
/// User birthday model.
/// ユーザー誕生日情報
/// </summary>
public class UserBirthdayModel : BaseModel
{
    public static string URL = "ajax/user/birthday";

    /// <summary>
    /// Adds no fields, so the result has exactly the shape of UserInfoModel.Param.
    /// </summary>
    public class Param : UserInfoModel.Param
    {
    }

    public Param result = new Param();
}
