/*
 * Packet model announcing a switch from one player character to another, carrying the old and new
 * player ids and whether the previous character had died.
 */
using System.Text;	//Encode用
using UnityEngine;

/// <summary>
/// キャラチェンジ
/// </summary>
public class Coop_Model_CharacterChange : Coop_Model_Base
{
    public int oldPlayerId;		// 変更元プレイヤーID
    public int newPlayerId;		// 変更先プレイヤーID
    
    public bool isDead;         // 前のキャラが死亡しているか

    public Coop_Model_CharacterChange()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.CHARACTER_CHANGE;
    }
}
