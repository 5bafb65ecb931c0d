/*
 * Acts as a warp point stage event. OnTriggerEnter acts only while the stage is in the Playing
 * state, and only for a player-side character (on the Player, CharacterIgnore or Telepo layer)
 * that is not an enemy, a mirror or a puppet, whose controller is enabled, and while no warp is
 * running. A same-stage position warp in coop runs locally and is broadcast. In mirror mode the
 * touch is sent to the host only. Otherwise the warp runs locally. HandleCoopEvent applies
 * received COLLIDE packets. IsChangePositionWarp decides which kind of warp applies from the
 * generated warp data, and CreateSaveData stores boxId next to the base event data.
 */
using UnityEngine;

public class TouchWarpBox : StageEvent
{
#region FIELDS
	private EffectController effect;
#endregion

#region PUBLIC_FIELDS
	public int	boxId = -1;
#endregion


	/// <summary>
	/// 保存用のデータの作成
	/// </summary>
	public TouchWarpBox.SaveData CreateSaveData()
	{
		// SetParam fills the base event fields first, then boxId is added on top.
		TouchWarpBox.SaveData data = new TouchWarpBox.SaveData();
		data.SetParam(this);
		data.boxId = boxId;
		return data;
	}

	/// <summary>
	/// 帰還石エフェクト設置
	/// </summary>
	public void SetupWarpPointEffect()
	{
		// The effect is kept so that OnDestroy can remove it together with the box.
		effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.WarpPoint, transform);
	}

	/// <summary>
	/// 当たり判定をが触れたとき
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		// 戦闘ステート以外はCharacterの当たり判定無視
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.State.Playing)
		{
			// Touches outside the Playing state are ignored, so nothing warps during a continue, a
			// result screen or other states.
			return;
		}

		// イベントを起動出来るかチェックする
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player") ||
			collider.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") ||
			collider.gameObject.layer == LayerMask.NameToLayer("Telepo")) {
			// A collider on a matching layer still has to carry a StageObject that is a Player;
			// anything else is ignored.
			StageObject stage_object = collider.gameObject.GetComponent<StageObject>();
			if( stage_object == null ){
				return;
			}

			Player player = stage_object as Player;
			if( player == null ){
				return;
			}
			// 敵なら反応なしで通過
			if( player.IsEnemy() ){
				return;
			}

			if( Singleton<StageManager>.IsValid() == true && 
				Singleton<StageManager>.I.IsDuringWarp == true )
			{
				// While a warp is already running, further touches are dropped, so one warp cannot
				// start a second.
				return;
			}

			// CharacterControllerが無効なら除外
			if(!player.controller.enabled){
				return;
			}

			if(stage_object.IsMirror || stage_object.IsPuppet){
				return;
			}

			// ワープの種類が「座標変更」でありコープ中ならば
			if (IsChangePositionWarp() == true && Singleton<CoopManager>.I.IsCoop == true)
			{
				// The warp runs locally first; the packet gives the ids of the touching player and
				// this box so other peers can move that same player.
				Singleton<StageManager>.I.OnTouchWarpBox(this);

				Coop_Model_Collide coopParam = new Coop_Model_Collide();
				coopParam.anotherObjectId = Singleton<StageManager>.I.GetStageObjectId(stage_object);
				coopParam.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Collide>(coopParam, true, null);
			}
			else if (this.CoopMode == CoopModeType.MIRROR)
			{
				// In mirror mode nothing happens locally; the host receives the COLLIDE packet and
				// runs the warp in its HandleCoopEvent.
				Coop_Model_Collide coopParam = new Coop_Model_Collide();
				coopParam.anotherObjectId = Singleton<StageManager>.I.GetStageObjectId(stage_object);
				coopParam.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Collide>(coopParam, true, null);
			}
			else //通常処理
			{
				Singleton<StageManager>.I.OnTouchWarpBox(this);
			}
		}
	}

	/// <summary>
	/// 指定されたデータを処理する
	/// </summary>
	/// <param name="model">モデル</param>
	/// <returns>true: 正常終了 / false: 処理を継続させる</returns>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch((PACKET_TYPE)model.packet_type)
		{
			case PACKET_TYPE.COLLIDE :
			{
				// ワープ先が現在のクエストならば
				if(IsChangePositionWarp()){
					Coop_Model_Collide coopModel = model as Coop_Model_Collide;
					// A received position warp moves the object named by anotherObjectId, the
					// player who touched the box on the sender's side.
					Singleton<StageManager>.I.OnChangePosition(this, coopModel.anotherObjectId);
				}else{
					Singleton<StageManager>.I.OnTouchWarpBox(this);
				}
			}
			break;

			// Packet types other than COLLIDE are passed to the base class, and its result is
			// returned.
			default:
				// 自分が処理すべきイベントでないならごめんなさいする
				return base.HandleCoopEvent(model);
		}

		// Returning true marks the COLLIDE packet as handled.
		return true;
	}

	/// 破棄
	protected override void OnDestroy()
	{
		if (effect != null) {
			Singleton<EffectManager>.I.Destroy(effect,true);
			effect = null;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// ワープタイプが移動かどうか
	/// </summary>
	/// <returns><c>true</c>, if is change position warp was ised, <c>false</c> otherwise.</returns>
	private bool IsChangePositionWarp()
	{
		// With no generated warp data for this box, the warp is not a position warp and goes
		// through OnTouchWarpBox.
		QuestGenerateModel.Stage.Warp target = Singleton<StageManager>.I.GetWarpDataFromGenerate(this);
		if(target == null)
		{
			return false;
		}

		// A warp whose target stage is the current stage and whose moveId is, say, 3 is a position
		// warp; a moveId of -1 or a different stage id gives false.
		if(target.warpStageId == Singleton<StageManager>.I.CurrentStage.data.stageId &&
		   target.moveId != -1)
		{
			return true;
		}
		return false;
	}

	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		/// <summary>
		/// Defaults to -1, like the box's own boxId, until CreateSaveData copies the real value.
		/// </summary>
		public int	boxId = -1;
	}
}
