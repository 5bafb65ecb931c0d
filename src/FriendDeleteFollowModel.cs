/*
 * Pairs the relative path ajax/friend/deletefollower with a result object that has no fields and
 * is created up front, so it starts non-null.
 */
using System;

public class FriendDeleteFollowModel : BaseModel
{
    public FriendDeleteFollowModel.Param result = new Param();

    public static string URL = "ajax/friend/deletefollower";

    [Serializable]
    public class Param
    {
        public Param()
        {
            return;
        }
    }

}

/* EOF */
