/*
 * Packet model for a continue, carrying a player id and a list of per-user continue tokens; the
 * constructor tags it CONTINUE for type lookup.
 */
using System.Collections.Generic;
using System.Text;	//Encode用
using UnityEngine;

public class Coop_Model_Continue : Coop_Model_Base
{
    public int playerId; 				//PlayerID
    
	//ステージコンテニュートークン
	//プレイヤーコンテニュトークン
	//プレイヤー数分 10 * 5
	public List<QuestGenerateModel.UserContinueToken> userContinueTokens;
    
    public Coop_Model_Continue()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.CONTINUE;
    }
}
