/// <summary>
/// Stage state with ID 10. On start it resets the player character's charge, hides the virtual
/// stick and opens a talk-reading wait dialog. Updates switch to the playing state once
/// single-player, and exit closes the dialog.
/// </summary>
public class StageManagerStateTalkWaiting : StageManagerStateBase
{
	public StageManagerStateTalkWaiting(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return 10;
	}

	public override void Start()
	{
		if (CharacterManager.I.myChara != null)
		{
			UserController userController = CharacterManager.I.myChara.controller as UserController;
			userController.ResetCharge();
		}
		InGameManager.I.virtualStick.SetVirtualStickDisp(false);
		UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.READING_TALK);
	}

	public override IState Update()
	{
		if (CoopManager.I.IsSinglePlayer())
		{
			return new StageManagerStatePlaying(StageManager.I);
		}
		return this;
	}

	public override void OnExit(IState prev_state)
	{
		UI_WaitStatusDialog.CloseWaitStatusDialog();
	}
}
