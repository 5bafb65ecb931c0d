/*
 * Holds a login bonus result in nested public fields, with every object and list field starting as
 * an empty instance, so none is null unless it is later set to null.
 */
using System.Collections.Generic;


public class UserLoginBonusModel : BaseModel
{
    public Param result = new Param();

    public class Param
    {
        public LoginBonusInfo loginBonus = new LoginBonusInfo();
        public CampaignBonusInfo campaignbonus = new CampaignBonusInfo();

        public class LoginBonusInfo
        {
            public int totalLoginCount;
            public int lapCount;
            public int dayNumber;
            /// <summary>
            /// Holds several entries, while getLoginBonus beside it holds one.
            /// </summary>
            public List<PresentModel.Param> loginBonusList = new List<PresentModel.Param>();
            public PresentModel.Param getLoginBonus = new PresentModel.Param();
        }

        public class CampaignBonusInfo
        {
            public PresentModel.Param getCampaignBonus = new PresentModel.Param();
        }
    }   
    //end class Param
}   
//End class UserLoginBonusModel
