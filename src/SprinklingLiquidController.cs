/*
 * Liquid that slides forward at speed for about 0.367 seconds while pulled down toward y = 0, then
 * stays still. It destroys itself on touching an opposing layer.
 */
using UnityEngine;

/// <summary>
/// sprinklingLiquid用
/// </summary>
public class SprinklingLiquidController : BulletController 
{
	float moveTime;
	
#region Constructor
#endregion
	
	protected override void Update()
	{
		if (moveTime < 0.36666666666666f) {
			myTransform.position += myTransform.forward * speed * Singleton<TimeManager>.I.DeltaTime3D;
			//上向きがY座標存在するならば、Lerp使って地面についている感じに。
			if(myTransform.position.y > 0){
				// Each frame keeps about 63% of the height above zero, so a height of 1 becomes
				// about 0.633, then about 0.40.
				float y = Mathf.Lerp(myTransform.position.y, 0, 0.36666666666666f);
				myTransform.position = new Vector3(myTransform.position.x, y, myTransform.position.z);
			}

			moveTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		// Monster-side liquid reacts to Player and Friend layers, and player-side liquid reacts to
		// Monster. On any other layer it is left in place.
		bool destroy = false;
		//	所属レイヤーで反応させたい相手を判別し、その相手と衝突している場合
		if (gameObject.layer == LayerMask.NameToLayer("MonsterAction")) {
			if (collider.gameObject.layer == LayerMask.NameToLayer("Player") ||
			    collider.gameObject.layer == LayerMask.NameToLayer("Friend")) {
					destroy = true;
			}
		} else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction")) {
			if (collider.gameObject.layer == LayerMask.NameToLayer("Monster")) {
				destroy = true;
			}
		}
		if(destroy){
			Destroy(gameObject);
		}
	}
}
