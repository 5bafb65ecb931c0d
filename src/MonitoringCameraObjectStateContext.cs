/// <summary>
/// 監視カメラのステートコンテキスト
/// </summary>
public partial class MonitoringCameraObjectStateContext : StateContext <MonitoringCameraObjectBase>
{
	/// <summary>
	/// The states 3 and 4 of the camera (monitoring, stopped).
	/// </summary>
	public enum ID
	{
		OPEN = (int)MonitoringCameraObjectBase.StateID.MONITORING,
		OPENED = (int)MonitoringCameraObjectBase.StateID.STOP_MONITORING,
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		// Opening and opened are shared; other states stay local.
		case (int)ID.OPEN:
		case (int)ID.OPENED:
			return true;
		}

		return false;
	}
}
