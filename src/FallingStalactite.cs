/*
 * Makes a stalactite that falls to ground level, turns off its box collider when it lands, and
 * then resets above its spot to fall again. An attack collision that never expires deals a fixed
 * attack-table hit using the box collider's size. Update moves through Ready, Fall and Erase using
 * 3D game time.
 */
using UnityEngine;


public class FallingStalactite : PlacementObject
{
	private UnityEngine.Vector3 defaultPosition = Vector3.zero;

		private float timer;
	private float time;
	private BoxCollider boxCollider;

	private enum Step
	{
		Ready,

		Fall,

		Erase,
	}

	private Step step;

	private AttackCollision attackCollision;

	protected override void Awake()
	{
		base.Awake();
		attackCollision = (AttackCollision)gameObject.AddComponent(typeof(AttackCollision));
		boxCollider = (BoxCollider)GetComponent (typeof(BoxCollider));
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100),100);
		attackCollision.SetupAttacker(this);
		attackCollision.hit = AttackTable.Datas[20016000].hitDatas[0];
		attackCollision.attack.IsSurehit = true;
	}

	protected override void Start()
	{
		if (Singleton<InGameManager>.IsValid ()) {
			// The reset point is 8 units above the starting position. Outside a running game the
			// object never moves.
			defaultPosition = (this.myTransform.position + (Vector3.up * 8));
		}
		base.Start();
	}

	private void Ready()
	{
		myTransform.position = defaultPosition;
		timer = 0;
		time = Random.Range(4f, 5f);
		step = Step.Ready;
		boxCollider.enabled = true;
	}

	protected override void Update()
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			base.Update();
			return;
		}
		switch (step)
		{
			case Step.Ready:
				// time starts at 0, so the first fall begins on the next frame from the placed
				// position. Later falls wait 4 to 5 s and start from 8 units up.
				if (timer > time)
				{
					step = Step.Fall;
					// Moves to world y 0 over 2 s, and iTween then calls OnCompleteFall on this
					// object.
					iTween.MoveTo(base.gameObject, iTween.Hash("y", 0f, "time", 2f, "easetype", iTween.EaseType.easeInQuint, "oncomplete", "OnCompleteFall"));
				}
				break;
			case Step.Fall:
					break;
			case Step.Erase:
				// One second after landing, the stalactite is put back up and its collider is
				// turned on again.
				if (timer > 1)
				{
					Ready();
				}
				break;
		}
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		base.Update();
	}

	private void OnCompleteFall()
	{

		boxCollider.enabled = false;
		step = Step.Erase;
		timer = 0;
	}
}
