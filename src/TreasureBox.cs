using UnityEngine;

/// <summary>
/// 宝箱. Broken by one attack of the user side: it opens, marks its quest record opened and drops
/// the card, weapon, rune and decoration of its treasure data.
/// </summary>
public class TreasureBox : PlacementObject
{
	/// <summary>
	/// 開く. Lasts until the opening animation has had its time.
	/// </summary>
	public class TreasureBoxStateCrush : PlacementObjectStateCrush
	{
		private const float OpenTime = 1.0f;

		private float timer;

		public TreasureBoxStateCrush(TreasureBox p) : base(p)
		{
		}

		public override void Start()
		{
			base.Start();
			TreasureBox box = (TreasureBox)owner;
			if (box.animator != null)
			{
				box.animator.SetTrigger("onOpen");
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0f);
		}

		public override IState Update()
		{
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			return base.Update();
		}

		public override bool IsEnd()
		{
			return timer >= OpenTime;
		}
	}

	/// <summary>
	/// 宝箱の種類 (of the spawn point).
	/// </summary>
	public int treasureId = -1;

	public InGameManager.TreasureBox inGameTreasureBox;

	private Animator animator;

	protected override void Awake()
	{
		base.Awake();
		StateContext = new TreasureBoxStateContext();
		animator = GetComponent<Animator>();
	}

	protected override void SetupItems()
	{
		SetupItems(0, 0);
		if (inGameTreasureBox == null || inGameTreasureBox.data == null)
		{
			return;
		}
		QuestGenerateModel.Stage.TreasureBox data = inGameTreasureBox.data;
		AddItem(Refer.ItemType.Card, data.cardId, 1);
		AddItem(Refer.ItemType.Weapon, data.weaponId, 1);
		AddItem(Refer.ItemType.Item, data.itemId, 1);
		AddItem(Refer.ItemType.TownDecoration, data.ornamentId, 1);
	}

	public override void Death()
	{
		if (inGameTreasureBox != null)
		{
			inGameTreasureBox.isOpened = true;
			inGameTreasureBox.questData.hp = 0;
		}
		Death(-1, new TreasureBoxStateCrush(this), true);
	}
}
