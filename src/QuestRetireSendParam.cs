/*
 * Request body for retiring a quest. The constructor fills only destroyEnemyIds from the in-game
 * result, unwrapping each element's value into a new list.
 */
using System.Collections.Generic;

public class QuestRetireSendParam
{
	// クエストトークン
	public string qt = string.Empty;
	public int gt;
	public int hp;
	public List<int> destroyEnemyIds = new List<int>();
	public List<int> checkEnemyIds = new List<int>();  //参戦した敵キャラクターのモンスターIds

	public QuestRetireSendParam( InGameManager.Result result )
	{
		this.destroyEnemyIds = new List<int>( result.destroyEnemyIds.ConvertAll( val => { return val.value; } ) );
	}

}
