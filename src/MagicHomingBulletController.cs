/*
 * Steers a bullet on the horizontal plane toward a target's weak point. Start takes the shooter's
 * current target but drops placement objects that are untargetable, are defence targets, or sit
 * below y = 0. Update replaces a dead or missing target through ChoiceTarget, then, once
 * rotateDelay has passed, turns the bullet's yaw toward the weak point. ChoiceTarget keeps
 * opposing-team, active, living characters within range inside a 45-degree cone and returns the
 * nearest.
 */
using UnityEngine;
using System;

public class MagicHomingBulletController : BulletController
{
	// 直接回転させる角度のしきい値
	private const float ROTATE_THRESHOLD = 1.0f;

	// 飛んでいく対象
	private StageObject target = null;
	// 対象を選択するのに使う距離
	private float choiceRadius = 5.0f;
	// 回転速度
	private float rotateSpeed = 90.0f;
	// 回転に入るまで待つ時間
	private float rotateDelay = 0.2f;

	// Use this for initialization
	protected void Start ()
	{
		if ( null != shooter )
		{
			target = shooter.TargetObject;

			if ( null != target )
			{
				PlacementObject placementObject = target as PlacementObject;

				if ( null != placementObject )
				{
					// 判定の対象外なら対象にしない
					if ( ! placementObject.IsTargetable || placementObject.IsDefenceTarget || 0.0f > placementObject.myTransform.position.y )
					{
						target = null;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();

		// A dead target is dropped and a new one is searched for every frame until one is found.
		// Until then the bullet flies straight.
		if ( null != target && target.IsDead() )
		{
			target = null;
		}

		if ( null == target )
		{
			target = ChoiceTarget();
		}

		// ターゲットがいなければ処理しない
		if ( null == target )
		{
			return;
		}

		// 移動してから一定時間経過するまでは処理しない
		if ( timer < rotateDelay )
		{
			return;
		}

		float deltaTime = TimeManager.I.DeltaTime3D;

		// ロックする弱点へのベクトルを求める
		Vector3 weakPointWorldPos = target.GetWeakPointTransform().position;
		Vector3 selfToWeakPointDir = weakPointWorldPos - myTransform.position;
		selfToWeakPointDir.y = 0.0f;
		float targetAngle = Mathf.Atan2( selfToWeakPointDir.x, selfToWeakPointDir.z ) * Mathf.Rad2Deg;

		// 前方ベクトルとの角度を求める
		float forwardAngle = Mathf.Atan2( myTransform.forward.x, myTransform.forward.z ) * Mathf.Rad2Deg;
		// Both angles are yaw measured from +Z toward +X. DeltaAngle gives the signed shortest
		// turn, so a forward of 350 and a target of 10 give +20.
		float deltaAngle = Mathf.DeltaAngle( forwardAngle, targetAngle );

		// どれくらい回転するか
		Quaternion rotate = Quaternion.identity;
		// 小さい場合は直接回転を求める
		if ( Mathf.Abs( deltaAngle ) < ROTATE_THRESHOLD )
		{
			rotate = Quaternion.Euler( new Vector3( 0, deltaAngle, 0 ) );
		}
		// マイナスなら左回転
		else if ( deltaAngle < 0 )
		{
			rotate = Quaternion.Euler( new Vector3( 0, -rotateSpeed * deltaTime, 0 ) );
		}
		// それ以外なら右回転
		else
		{
			// Larger gaps turn a fixed 90 degrees per second, for example 1.5 degrees per frame at
			// 60 fps.
			rotate = Quaternion.Euler( new Vector3( 0, +rotateSpeed * deltaTime, 0 ) );
		}

		// 現在との回転角度を足しこむ
		myTransform.rotation = myTransform.rotation * rotate;
	}

	private StageObject ChoiceTarget()
	{
		if ( ! CharacterManager.IsValid() )
		{
			return null;
		}

		if ( null == shooter )
		{
			return null;
		}


		// 選出をする対象を入れておくリスト
		var candidateList = new System.Collections.Generic.List<StageObject>();

		foreach ( var chara in CharacterManager.I.GetValidCharas() )
		{
			if ( null == chara )
			{
				continue;
			}

			// 自分自身は対象にしない
			if ( shooter.gameObject == chara.gameObject )
			{
				continue;
			}

			// 同じチームのキャラは対象にしない
			if ( shooter.TeamID == chara.TeamID )
			{
				continue;
			}

			if ( ! chara.gameObject.activeInHierarchy )
			{
				continue;
			}

			if ( chara.IsDead() )
			{
				continue;
			}

			// 発動位置から対象までの距離を出す
			Vector3 diff = chara.GetWeakPointTransform().position - transform.position;
			// 上下方向のぶんはいらない
			diff.y = 0;

			// 一定距離内にいるかどうか
			float range = choiceRadius + chara.GetWeakPointRadius();
			float rangeSqrt = range * range; 
			if ( diff.sqrMagnitude >= rangeSqrt )
			{
				continue;
			}


			// 自身と居る位置関係から、ターゲットの候補に加えるか
			float dot = Vector3.Dot( myTransform.forward, diff.normalized );
			// Cos 45° is about 0.707, so only characters within 45 degrees either side of the
			// forward direction qualify.
			if ( dot > Mathf.Cos( Mathf.Deg2Rad * 45.0f ) )
			{
				candidateList.Add( chara );
			}
		}

		// もし居なければなし
		if ( candidateList.Count == 0 )
		{
			return null;
		}
		// 一体なら即対象
		else if ( candidateList.Count == 1 )
		{
			return candidateList[ 0 ];
		}

		// 複数体居る場合は距離が近い順に選択する
		candidateList.Sort( (StageObject a, StageObject b ) => 
		{
			Vector3 aDiff = a.myTransform.position - myTransform.position;
			aDiff.y = 0;

			Vector3 bDiff = b.myTransform.position - myTransform.position;
			bDiff.y = 0;

			float aDistSqrt = aDiff.magnitude;
			float bDistSqrt = bDiff.magnitude;

			if ( aDistSqrt < bDistSqrt )
			{
				return -1;
			}
			else if ( aDistSqrt > bDistSqrt )
			{
				return + 1;
			}

			return 0;
		} );

		return candidateList[ 0 ];
	}
}
