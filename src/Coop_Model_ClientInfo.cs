/*
 * Packet model carrying one client message string; its constructor tags it CLIENT_INFO for type
 * lookup.
 */
using System.Text;	//Encode用
using UnityEngine;

public class Coop_Model_ClientInfo : Coop_Model_Base
{
    //初期
    public string message;				//ClientInfo内容

    public Coop_Model_ClientInfo()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.CLIENT_INFO;
    }
}
