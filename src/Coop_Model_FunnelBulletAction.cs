/*
 * Packet model for one funnel bullet action: a type, funnel number, move time, hit id, and the
 * carrier's bullet type, speed, count and shoot span. Short public fields hold the values, and
 * matching properties wrap them one-to-one. The constructor tags the packet FUNNEL_BULLET_ACTION.
 */
using System;

/// <summary>
/// ファンネル弾アクション内容
/// </summary>
public class Coop_Model_FunnelBulletAction : Coop_Model_Base
{
	//初期
	public int t;		// タイプ
	public int n;		// ファンネル番号
	public float mt;	// 移動時間
	public int hid;		// HIT
	public int bt;		// キャリアの弾のタイプ
	public float bs;	// キャリアの弾の速度
	public int bn;		// キャリアの弾の数
	public float bss;	// キャリアの弾の発射間隔
		
	/// <summary>タイプ</summary>
	public int Type { get { return t; } set { t = value; } }
	/// <summary>ファンネル番号</summary>
	public int No { get { return n; } set { n = value; } }
	/// <summary>移動時間</summary>
	public float MoveTime { get { return mt; } set { mt = value; } }
	/// <summary>HIT</summary>
	public int HitId { get { return hid; } set { hid = value; } }
	/// <summary>キャリアの弾のタイプ</summary>
	public int BulletType { get { return bt; } set { bt = value; } }
	/// <summary>キャリアの弾の速度</summary>
	public float BulletSpeed { get { return bs; } set { bs = value; } }
	/// <summary>キャリアの弾の数</summary>
	public int bulletNum { get { return bn; } set { bn = value; } }
	/// <summary>キャリアの弾の発射間隔</summary>
	public float BulletShootSpan { get { return bss; } set { bss = value; } }
		
    public Coop_Model_FunnelBulletAction()                              //コンストラクタ
    : base()
    {
        // Each model sets its own packet type here, because the base leaves c at its default of
        // zero.
        base.packet_type = PACKET_TYPE.FUNNEL_BULLET_ACTION;
    }
}
