/// <summary>
/// クライアントアクション内容（モーション以外）
/// </summary>
public class Coop_Model_ClientAction : Coop_Model_Base
{
    //初期
    public int actionId;						//アクションID
        
    /// <summary>
    /// Sets the kind to CLIENT_ACTION, which GetModelType maps back to this class.
    /// </summary>
    public Coop_Model_ClientAction()                              //コンストラクタ
    : base()
    {
        base.packet_type = PACKET_TYPE.CLIENT_ACTION;
    }
}
