/*
 * A summoned monster that follows its summoner, picks skills by weighted random draw, and leaves
 * by playing a returning skill. Start finds the summoner, passes it to the AI as the SummonsOwner
 * parameter, and registers the monster with a player summoner's summons status. Update retries
 * this AI wiring until a runtime controller is found. When the monster dies or its summoner dies,
 * ReturningAction runs. When the returning skill ends, OnActionEnd removes the owner's status and
 * destroys this object. Subclasses choose the appear and return skill slots and their animations
 * through the virtual properties.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

/// <summary>
/// 召喚モンスタークラス
/// </summary>
public class SummonsMonster : MiddleMonster
{
	//召喚主
	protected Character SummonsOwner = null;

	//AI用召喚主オブジェクト
	protected AISystem.GameObjectParameter SummonsOwnerParameter = null;
	//AIコントローラー
	protected AIRuntimeController aiRuntimeController = null;

	//スキル選定用
	protected Dictionary<int, int> skillList = new Dictionary<int, int>();
	/// <summary>
	/// Sum of the weights in skillList, which is the range ThinkingSkillNo draws from.
	/// </summary>
	protected int skillWeightMax = 0;

	//召喚主側の召喚情報ステータス
	protected CharacterStatusSummonsMonster ownerSummonStatus = null;

	//デバフが有効かのフラグ
	public override bool IsDebuffEnabled
	{
		get { return false; }
	}

	//帰還中か
	public bool IsReturning { get; protected set; }

	//登場スキルの位置
	public virtual int AppearActionSkillNo
	{
		// -1 means no appear slot. An override with a slot from 0 to 11 removes that slot from
		// random selection.
		get { return -1; }
	}
	//登場スキルのアニメ
	public virtual string AppearActionSkillAnimationName
	{
		get { return string.Empty; }
	}

	//帰還スキルの位置
	public virtual int ReturningActionSkillNo
	{
		get { return -1; }
	}
	//帰還スキルのアニメ
	public virtual string ReturningActionSkillAnimationName
	{
		get { return string.Empty; }
	}

	protected override void Start()
	{
		base.Start();

		//召喚主を取得します
		if (IsUsing)
		{
			// Looked up only when IsUsing is set. Otherwise SummonsOwner stays null and every
			// owner-dependent step is skipped.
			SummonsOwner = Singleton<StageManager>.I.GetStageObject(SummonsOwnerId) as Character;
		}

		if (controller is EnemyAIController)
		{
			EnemyAIController controller = this.controller as EnemyAIController;

			aiRuntimeController = controller.aiRuntimeController;
			if (aiRuntimeController != null)
			{
				// Passes the summoner's GameObject to the AI graph. If the parameter or the
				// summoner is missing, nothing is assigned.
				SummonsOwnerParameter = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("SummonsOwner");
				if (SummonsOwnerParameter != null && SummonsOwner != null)
				{
					SummonsOwnerParameter.Value = SummonsOwner.gameObject;
				}
			}
		}

		//召喚主のステータスに契約組別データをアタッチする
		SetupOwnerSummonsStatusAttach();

		//出現と返還を除いたスキル一覧を作る
		SetupSkillList();
	}

	/// <summary>
	/// 召喚主のステータスにこのモンスター別データをセットします
	/// </summary>
	private void SetupOwnerSummonsStatusAttach()
	{
		// Once a status is found it is not looked up again. While none is found, every Update call
		// tries again.
		if (ownerSummonStatus == null)
		{
			//契約組ステータスは　召喚主が　プレイヤーだったら　セットする
			if (SummonsOwner is Player)
			{
				Player player = SummonsOwner as Player;
				ownerSummonStatus = player.GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;

			}

			if (ownerSummonStatus != null)
			{
				ownerSummonStatus.SetupUsingMonster(this);
			}
		}
	}

	protected void SetupSkillList()
	{
		skillWeightMax = 0;

		//0〜11までのスキルの中から、ファイルに指定してあるスキルナンバーに紐ずくスキルのみ採用する
		int skillMax = 12;
		// Slots reserved for appearing or returning, and slots with an invalid skill id, stay out
		// of skillList, so ThinkingSkillNo never picks them.
		for (int skillNo = 0; skillNo < skillMax; ++skillNo)
		{
			if (IgnoreSkillNo(skillNo) == true)
			{
				continue;
			}

			int skillId = GetEnemySkillId(skillNo);
			if (IsValidSkill(skillId) == false)
			{
				continue;
			}

			// The default weight is 100, so four usable slots give a skillWeightMax of 400 and
			// equal odds for each.
			int weightValue = SetSkillWeight(skillNo);
			skillList.Add(skillNo, weightValue);

			skillWeightMax += weightValue;
		}
	}

	protected virtual bool IgnoreSkillNo(int skillNo)
	{
		//アクション用のスキル位置なら、無視
		if (skillNo == AppearActionSkillNo ||
			skillNo == ReturningActionSkillNo)
		{
			return true;
		}
		return false;
	}

	protected virtual int SetSkillWeight(int skillNo)
	{
		return 100;
	}

	protected void ThinkingSkillNo()
	{
		// The integer Range excludes skillWeightMax. The loop subtracts weights in order until the
		// remainder drops to zero or below. With weights 100 and 100 and a draw of 150, the
		// remainder goes 50, then -50, so the second slot is picked. If skillList is empty, the AI
		// receives -1.
		int randomValue = UnityEngine.Random.Range(0, skillWeightMax);

		int skillNo = -1;

		foreach (var kvp in skillList)
		{
			randomValue -= kvp.Value;
			if (randomValue <= 0)
			{
				skillNo = kvp.Key;
				break;
			}
		}

		if (aiRuntimeController != null)
		{
			AISystem.IntParameter parameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("SkillNo");
			if (parameter != null)
			{
				parameter.Value = skillNo;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// Retries the AI wiring every frame until a runtime controller is found, after which this
		// block is skipped.
		if (aiRuntimeController == null)
		{
			//あとから召喚される場合は、Startで契約組向けのステータス設定をしても、うまくいかない場合があるので、アップデートでもやっておきます。

			if (controller is EnemyAIController)
			{
				EnemyAIController controller = this.controller as EnemyAIController;

				aiRuntimeController = controller.aiRuntimeController;
				if (aiRuntimeController != null)
				{
					SummonsOwnerParameter = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("SummonsOwner");
					if (SummonsOwnerParameter != null && SummonsOwner != null)
					{
						SummonsOwnerParameter.Value = SummonsOwner.gameObject;
					}
				}
			}
		}

		//召喚主のステータスに契約組別データをアタッチする
		SetupOwnerSummonsStatusAttach();

		//召喚主が死亡したら帰還します。
		if (SummonsOwner != null)
		{
			// The IsReturning check stops the returning skill from restarting every frame while
			// the owner stays dead.
			if (SummonsOwner.IsDead() == true ||
				SummonsOwner.Hp <= 0)
			{
				if (IsReturning == false)
				{
					//帰還
					ReturningAction();
				}
			}

		}
	}

	protected override void OnFallDown()
	{
		//召喚モンスターは、召喚主がいたら、落ちた時スタート位置に戻る
		if (IsUsing && SummonsOwner != null)
		{
			// A summoner without stage enemy data sends the monster to the stage start transform,
			// raised slightly. If no transform is available, the monster is placed at the world
			// origin.
			if (SummonsOwner.stageEnemyData == null)
			{
				Vector3 pos = Vector3.zero;
				bool isOutside = false;

				if (Singleton<StageManager>.IsValid())
				{
					Transform transform = Singleton<StageManager>.I.GetStartTransform(out isOutside);
					if (transform != null)
					{
						pos = transform.position + (Vector3.up * 0.01f);
					}
				}
				myTransform.position = pos;
			}
			else
			{
				base.OnFallDown();
			}
		}
		else
		{
			base.OnFallDown();
		}
	}


	/// <summary>
	/// 死んだら帰還する
	/// </summary>
	public override void Death()
	{
		// Does not call base.Death. The monster leaves through the returning skill instead.
		if (IsReturning == false)
		{
			//帰還
			ReturningAction();
		}
	}

	/// <summary>
	/// スキル設定_アニメ再生と受け取ったスキルナンバーに対応するスキルIDを再生します
	/// </summary>
	public void PlayAnimationAndActionSkill(string animationName, int skillNo)
	{
		//外部モンスターは、操作する必要がないので、ここでこれより先の行動を止めておきます
		if (IsOriginal == false &&
			IsStandalone == false)
		{
			// Copies that are neither original nor standalone stop here, before any animation or
			// skill. Hit mode stays as the caller set it.
			return;
		}

		//アニメーションを再生
		if (string.IsNullOrEmpty(animationName) == false)
		{
			currentAnimationName = animationName;
			Motion.Play(animation, currentAnimationName);
		}

		int skillId = GetEnemySkillId(skillNo);
		//有効なスキルがなかったら、倒す
		if (IsValidSkill(skillId) == false)
		{
			// When the slot has no valid skill, the base Death is called directly, bypassing the
			// override above. A monster without a return skill therefore dies normally.
			base.Death();
			return;
		}

		//指定スキルを再生
		Skill(skillId);
	}

	/// <summary>
	/// 召喚アクション
	/// </summary>
	public virtual void AppearAction()
	{
		//ヒットしない
		SetHitMode(false);
		//アニメと関連スキルを再生
		PlayAnimationAndActionSkill(AppearActionSkillAnimationName, AppearActionSkillNo);
	}

	/// <summary>
	/// 帰還アクション
	/// </summary>
	public virtual void ReturningAction()
	{
		//ヒットしない
		SetHitMode(false);
		//アニメと関連スキルを再生
		PlayAnimationAndActionSkill(ReturningActionSkillAnimationName, ReturningActionSkillNo);
	}

	/// <summary>
	/// スキル_開始
	/// </summary>
	public override CharacterStateAction Skill(int skillId)
	{
		CharacterStateAction state = base.Skill(skillId);

		// Compares skill ids, so IsReturning is set whenever the returning skill's id starts,
		// whichever path started it.
		if (skillId == GetEnemySkillId(ReturningActionSkillNo))
		{
			//帰還中ステータスにする
			IsReturning = true;
		}

		return state;
	}

	/// <summary>
	/// スキル終了
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Every skill end restores hit mode, including the end of the appear skill that turned it
		// off.
		base.OnActionEnd(skill);
		//ヒットする
		SetHitMode(true);

		//帰還中スキルなら削除
		if (skill.skillId == GetEnemySkillId(ReturningActionSkillNo))
		{
			ReturningActionSkillEnd();
		}
	}

	protected virtual void ReturningActionSkillEnd()
	{
		//召喚主ステータスにアタッチしていたなら、削除しておく
		if (ownerSummonStatus != null)
		{
			// Removes the summoner-side summons status before this monster's object is destroyed.
			Destroy(ownerSummonStatus);
		}

		//最後に削除
		Destroy(gameObject);

	}

	/// <summary>
	/// 召喚主に付いていく
	/// </summary>
	public virtual void MoveToSummonsOwner()
	{
		//召喚主がシーンに存在するなら、移動
		if (SummonsOwner != null)
		{
			MovePos(SummonsOwner.myTransform.position, true, false);
		}
	}

	/// <summary>
	///当たり判定を行うかどうかを切り替える
	/// </summary>
	public override void SetHitMode(bool bHit)
	{
		if (bHit == true)
		{
			// The layer is what records hit mode, and IsHitMode reads it back. The
			// HitForOtherChara child is toggled together with the layer.
			gameObject.layer = LayerMask.NameToLayer("Friend");
			transform.FindChild("HitForOtherChara").gameObject.SetActive(true);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
			transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		}
	}

	/// <summary>
	///当たり判定を行うかどうかを取得する
	/// </summary>
	public override bool IsHitMode()
	{
		// Any layer other than Friend reads as no hit, not only CharacterIgnore.
		return gameObject.layer == LayerMask.NameToLayer("Friend");
	}
}
