/*
 * Adds a sideways step to this creature. Step starts the action and keeps its state. StartStep
 * sends it left or right at speed 8, and EndStep stops it. Both do nothing before Step.
 */
using UnityEngine;

// モートン

public class Monster_0013 : LowMonster
{
	CharacterStateAction stepState = null;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}


	//! ステップ処理
	private void Step()
	{
		stepState = PlayActionPath("act_10013010", Character.ActingActionMode.Normal, false);
	}

	//! ステップスタート
	private void StartStep()
	{
		if( stepState == null )
		{
			return;
		}
		// Range(0, 100) gives 0 to 99, so values under 50 give even odds between yaw 90 and yaw
		// 270.
		int rand = UnityEngine.Random.Range(0, 100);
		if( rand < 50 )
		{
			stepState.moveRotation = Quaternion.Euler( 0, 90, 0 );
		}
		else
		{
			stepState.moveRotation = Quaternion.Euler( 0, 270, 0 );
		}
        stepState.moveSpeed = 8.0f;
	}

	//! ステップ終了
	private void EndStep()
	{
		if( stepState == null )
		{
			return;
		}
		stepState.moveSpeed = 0.0f;
	}
};
