/*
 * Forwards OnTriggerStay from a pusher collider to the RotatePushingPlane on its grandparent,
 * which it looks up once in Start.
 */
using UnityEngine;

public class SendCollisionToParent : MonoBehaviour
{
	RotatePushingPlane parent;

	public SendCollisionToParent()
	{
	}

	void Start()
	{
		parent =  this.transform.parent.gameObject.transform.parent.gameObject.GetComponent<RotatePushingPlane>();
	}

	void OnTriggerStay( Collider collider )
	{
		//OnTriggerStayはPushingPlaneに実装すると小指ほどの出っ張りしか判定がとれないので、
		//そちらに引数と共に処理を飛ばす。
		parent.RedirectedOnTriggerStay( collider );
	}


}
