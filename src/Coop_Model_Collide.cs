/*
 * Packet model carrying the id of the other object in a collision; its constructor tags it
 * COLLIDE.
 */
using System.Text;	//Encode用
using UnityEngine;

public class Coop_Model_Collide : Coop_Model_Base
{
    //初期
    public int anotherObjectId;				//staggedObjectId

    public Coop_Model_Collide()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.COLLIDE;
    }
}
