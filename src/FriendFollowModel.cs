/*
 * Pairs the relative path ajax/friend/follow with a result object that has no fields and is
 * created up front.
 */
using System;

public class FriendFollowModel : BaseModel
{
    public FriendFollowModel.Param result = new Param();

    public static string URL = "ajax/friend/follow";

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
