using UnityEngine;

namespace Friend
{
	/// <summary>
	/// This is Friend.FriendInfo, a separate type from the global FriendInfo with the same name.
	/// </summary>
	[SerializeField]
	/** @brief ユーザー情報リストモデルです
	* Serverからのレスポンスを取得します
	*/
	public class FriendInfo
	{
		/// <summary>
		/// Field names follow the response keys, so renaming one leaves it unfilled.
		/// </summary>
		public int lerder_chara;			/*!< リーダーキャラID */
		public int lerder_type;				/*!< リーダータイプ */
		public string name;					/*!< ユーザーの名前 */
		public int user_level;				/*!< ユーザーレベル */
		public int follow_mutual;			/*!< お互いフレンド */
		public int follow_check;				/*!< フレンド */
		public string message;				/*!< メッセージ*/
		public int user_id;					/*!< ユーザーID　*/
		public int lerder_chara_hp;			/*!< リーダーキャラのHP */
		public int lerder_chara_attack;		/*!< リーダーキャラの攻撃力 */
		public int cheerable_check;			/*!< 応援可能状態 */
		public int anime;
		public int bunkei;
		public int rikei;
		public int seikatsu;
		public int sports;
		public int geinou;
	}
}
