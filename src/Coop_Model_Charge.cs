/// <summary>
/// チャージ
/// </summary>
public class Coop_Model_Charge : Coop_Model_Base
{
    /// <summary>チャージ状態か</summary>
    public bool isEnable;
	/// <summary>チャージモード</summary>
	public int mode;
	
    public Coop_Model_Charge()                              //コンストラクタ
    : base()
    {
        // Fixing the packet type here lets receivers map CHARGE back to this class through
        // GetModelType.
        base.packet_type = PACKET_TYPE.CHARGE;
    }
}
