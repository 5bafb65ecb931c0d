/*
 * Hosts an AISystem controller for a stage event, plus condition and tutorial methods that the
 * controller can call. Setup loads the controller asset from Resources under AISystem/StageEvent
 * and fills its Arg0, Arg1 and later parameters from a comma-separated string. Update runs the
 * controller only while StageManager is in its playing state. The condition helpers read enemy HP,
 * enemy groups, play time and treasure-box state from InGameManager, StageManager and
 * CharacterManager. OpenTutorialTalkEvent maps a message string to a dialog, a talk window or a
 * pointing finger; each Create method destroys the previous instance first, so at most one talk
 * window and one finger exist.
 */
using UnityEngine;
using System.Collections.Generic;
using Message;

/// <summary>
/// ステージイベントから呼ばれる特殊メソッド群
/// 具体化したメソッドじゃないので対象スクリプトの直下に配置
/// </summary>
public class StageEventListener : MonoBehaviour
{
	public AIRuntimeController aiRuntimeController;
	public int result = 0;

	UI_SimpleTalk m_SimpleTalk = null;
	UI_Finger m_Finger = null;

	public void Setup (string objectPath, string args)
	{
		aiRuntimeController.originalController = null;
		string AISYSTEM_RESOURCE_ROOT = "AISystem/StageEvent";
		// For example, objectPath "Door/Open" loads "AISystem/StageEvent/Door/Open".
		string path = AISYSTEM_RESOURCE_ROOT + "/" + objectPath;

		aiRuntimeController.originalController = (AISystem.AIController)Resources.Load (path);
		aiRuntimeController.SetAIController();

		if (string.IsNullOrEmpty(args))
		{
			return;
		}
		// Items map to parameters by position: "1.5,3,abc" feeds "1.5" to Arg0, "3" to Arg1 and
		// "abc" to Arg2. A missing parameter is skipped but the index still advances, and an
		// unparsable number leaves the parameter's value unchanged.
		string[] a_Args = args.Split(',');
		int i = 0;
		foreach (string _arg in a_Args)
		{
			string parameterName = "Arg" + i.ToString();
			++i;
			AISystem.NamedParameter param = aiRuntimeController.GetParameter(parameterName);
			if (null == param) continue;

			if (param as AISystem.FloatParameter)
			{
				float value = 0;
				if (float.TryParse(_arg, out value))
				{
					(param as AISystem.FloatParameter).Value = value;
				}
			}
			if (param as AISystem.IntParameter)
			{
				int value = 0;
				if (int.TryParse(_arg, out value))
				{
					(param as AISystem.IntParameter).Value = value;
				}
			}
			else if (param as AISystem.StringParameter)
			{
				(param as AISystem.StringParameter).Value = _arg;
			}
		}
	}

	void Start ()
	{
	}

	void Update ()
	{
		// Checked every frame, so the AI pauses whenever the stage leaves the playing state and
		// resumes when it returns.
		if(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
		{
			aiRuntimeController.enabled = true;
		}
		else
		{
			aiRuntimeController.enabled = false;
		}
	}

	protected bool IsDestroyQuestEnemyAll()
	{
		// Returns false as soon as any enemy in any stage has HP above zero; with no stages or no
		// enemies it returns true.
		foreach(KeyValuePair<int, InGameManager.Stage> pair in Singleton<InGameManager>.I.stages)
		{
			foreach(InGameManager.Enemy enemy in pair.Value.enemies)
			{
				if(enemy.questData.hp > 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	protected bool IsDestroyStageEnemyAll()
	{
		return Singleton<CharacterManager>.I.GetEnemies().Count <= 0;
	}

	public bool IsDestroyEnemyGroup(int groupId)
	{
		return !Singleton<CharacterManager>.I.IsAliveEnemyGroup(groupId);
	}

	private bool IsDestroyEnemy( int stageId, int enemyId )
	{
		// enemyId is a list index, not a spawn ID; an unknown stageId throws KeyNotFoundException
		// and an out-of-range index throws as well.
		List<InGameManager.Enemy> enemys = Singleton<InGameManager>.I.stages[stageId].enemies;
		return enemys[enemyId].questData.hp <= 0;
	}

	private bool IsQuestPlayingTimeOver( float time )
	{
		// The comparison is inclusive, so the condition is met at exactly the given time.
		return Singleton<InGameManager>.I.playingTimer >= time;
	}

	private bool IsOpenTreasureBoxQuestAll()
	{
		foreach(KeyValuePair<int, InGameManager.Stage> pair in Singleton<InGameManager>.I.stages)
		{
			foreach(InGameManager.TreasureBox box in pair.Value.treasureBoxs)
			{
				if(box.isOpened == false)
				{
					return false;
				}
			}
		}
		return true;
	}

	private bool IsOpenTreasureBoxStageAll()
	{
		// Checks only the current stage's boxes; an empty list counts as all opened.
		List<InGameManager.TreasureBox> stageBoxs = Singleton<StageManager>.I.CurrentStage.treasureBoxs;
		foreach(InGameManager.TreasureBox box in stageBoxs)
		{
			if(box.isOpened == false)
			{
				return false;
			}
		}
		return true;
	}

	private bool IsOpenTreasureBox( int stagetId, int treasureId )
	{
		List<InGameManager.TreasureBox> boxs = Singleton<InGameManager>.I.stages[stagetId].treasureBoxs;
		foreach(InGameManager.TreasureBox box in boxs)
		{
			// Unlike IsDestroyEnemy, boxes are matched by spawnId; if no box matches, the result
			// is false.
			if(box.data.spawnId == treasureId)
			{
				return box.isOpened;
			}
		}
		return false;
	}

	/// <summary>
	/// チュートリアルイベントから呼ばれる特殊メソッド群
	/// </summary>
	public void SetupTutorialMessage(string message)
	{
		OpenTutorialTalkEvent(message);
	}

	public void OpenTutorialTalkEvent(string message)
	{
		if(Singleton<CharacterManager>.I.myChara != null)
		{
			// Clears any charge in progress on the player's character before the tutorial UI
			// appears.
			UserController controller = Singleton<CharacterManager>.I.myChara.controller as UserController;
			controller.ResetCharge();
		}

		switch(message)
		{
		case "tutorial ingame move":
			// Stops the time scale here; it is restored only when the OK dialog's callback runs.
			Singleton<TimeManager>.I.StopTimeScale();
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Drag your finger to move\n&\nTap the screen to attack", (Dialog.Result sel)=>{
				Singleton<TimeManager>.I.ResetTimeScaleFromStop();
			}, false);
			break;
		case "tutorial ingame skill":
			break;
		case "tutorial ingame chara change":
			{
				// Uses the second player info slot, so the talk is shown only when at least two
				// exist and m_IsResetUser is false.
				UI_InGamePlayer member = Singleton<InGameManager>.I.InGameUI.playerInfos.Length < 2 ? null: Singleton<InGameManager>.I.InGameUI.playerInfos[1];
				if(member != null && Singleton<GlobalDataManager>.I.m_IsResetUser == false)
				{
					Singleton<TimeManager>.I.StopTimeScale();

					CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent.gameObject);
					UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();

					UI_SimpleTalk.PageInfo info0 = new UI_SimpleTalk.PageInfo();
					info0.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_QUEST_CHANGE_0);
					info0.SetCharacter(10400010);
					openInfo.m_PageInfos.Add(info0);

					UI_SimpleTalk.PageInfo info1 = new UI_SimpleTalk.PageInfo();
					info1.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_QUEST_CHANGE_1);
					info1.SetCharacter(10400010);
					// Mirrors the window vertically so the second page sits on the opposite side.
					info1.m_WindowPos.y *= -1.0f;
					// Runs when the second page starts: the finger moves from the origin to p0
					// over 0.25s, back to the origin over 0.25s, then to the second member's icon
					// over 0.5s. The motion ignores the time scale so it plays while time is
					// stopped.
					info1.m_OnStart = ()=>{
						UI_Finger finger = CreateFinger(Singleton<UIManager>.I.SystemGUIParent);

						Vector3 p0 = new Vector3(0f, 0.05f, 0f);
						Vector3 p1 = new Vector3(0f, 0, 0f);
						Vector3 p2 = member.transform.position;

						finger.transform.position = new Vector3(0f, 0f, 0f);

						System.Action a = ()=>{
							System.Action t1 = ()=>{
								System.Action t2 = ()=>{
									iTween.MoveTo(finger.gameObject, iTween.Hash("position", p2, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
								};
								
								iTween.MoveTo(finger.gameObject, iTween.Hash("position", p1, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "ignoretimescale", true, "oncomplete", t2));
							};
							
							iTween.MoveTo(finger.gameObject, iTween.Hash("position", p0, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true, "oncomplete", t1));
						};

						a();
					};
					
					openInfo.m_PageInfos.Add(info1);
					
					// Closing the talk removes the finger, restores the time scale and destroys
					// the talk window, in that order.
					m_SimpleTalk.Open(openInfo, ()=>{
						DestroyFinger();
						Singleton<TimeManager>.I.ResetTimeScaleFromStop();
						DestroySimpleTalk();
					});
				}
			}
			break;
		case "tutorial quest1 movement":
			Singleton<UIManager>.I.CommonUI.TutorialDialog.Open(Singleton<MessageManager>.I.GetMessage(Common_msg.TUTORIAL_QUEST1_MOVEMENT));
			break;
		case "tutorial quest1 attack":
			Singleton<UIManager>.I.CommonUI.TutorialDialog.Open(Singleton<MessageManager>.I.GetMessage(Common_msg.TOTORIAL_QUEST1_ATTACK));
			break;
		case "tutorial quest1 dodge":
			Singleton<UIManager>.I.CommonUI.TutorialDialog.Open(Singleton<MessageManager>.I.GetMessage(Common_msg.TUTORIAL_QUEST1_DODGE));
			break;
		case "tutorial quest1 special":
			Player player = Singleton<CharacterManager>.I.myChara as Player;
			// Fills SP to the maximum so the special skill is usable, then points the finger at
			// the skill button if one is found.
			player.Sp = player.MaxSp;
			GameObject skillButton = GameObject.Find("UI_SkillButton00");
			if(skillButton != null)
			{
				UI_Finger finger = CreateFinger(skillButton.gameObject);
			}
			Singleton<UIManager>.I.CommonUI.TutorialDialog.Open(Singleton<MessageManager>.I.GetMessage(Common_msg.TUTORIAL_QUEST1_SPECIAL));
			break;
		case "tutorial quest1 outwall":
			// Removes the finger and closes the tutorial dialog left open by the earlier quest1
			// steps.
			DestroyFinger();
			Singleton<UIManager>.I.CommonUI.TutorialDialog.Close();
			break;
		}
	}

	private void PlayMovie(string movieName, System.Action onComplete)
	{
		Util.PlayFullScreenMovie(movieName);
	}

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Destroys the previous talk window first so only one is alive and m_SimpleTalk always
		// refers to it.
		DestroySimpleTalk();

		GameObject prefab = Resources.Load("UI/Prefabs/UI_SimpleTalk") as GameObject;
		GameObject obj = GameObject.Instantiate(prefab) as GameObject;
		// Reparenting can change the scale, so it is reset to one afterwards.
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}

	private void DestroySimpleTalk()
	{
		if(m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	private UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();

		GameObject prefab = Resources.Load("UI/Prefabs/UI_Finger") as GameObject;
		GameObject obj = GameObject.Instantiate(prefab) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		// Zeroing the local position places the finger on its parent's origin, for example on the
		// skill button.
		obj.transform.localPosition = Vector3.zero;
		m_Finger = obj.GetComponent<UI_Finger>();
		return m_Finger;
	}

	private void DestroyFinger()
	{
		if(m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}
}
