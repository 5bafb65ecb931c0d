/*
 * Wraps a list of this namespace's FriendInfo entries in a model param.
 */
using System.Collections.Generic;

namespace Friend
{
	public class FriendModel : BaseModel
	{
		public FriendModel.Param param = new FriendModel.Param();

		public class Param
		{
			public List<FriendInfo> friendinfo ;
		}
	}
}
