/*
 * Pairs the relative path ajax/friend/unfollow with a result object that has no fields and is
 * created up front.
 */
using System;

public class FriendUnfollowModel : BaseModel
{
    public FriendUnfollowModel.Param result = new Param();

    public static string URL = "ajax/friend/unfollow";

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
