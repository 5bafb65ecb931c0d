/*
 * Packet model carrying one integer client status; its constructor tags it CLIENT_STATE for type
 * lookup.
 */
using System.Text;	//Encode用
using UnityEngine;

public class Coop_Model_ClientStatus : Coop_Model_Base
{
    //初期
    public int status;				//クライアントステータス

    public Coop_Model_ClientStatus()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.CLIENT_STATE;
    }
}
