/*
 * Sends the owner's Character toward either its target position or a point read from a
 * Vector3Parameter, optionally mirrored through the owner, and then finishes.
 */
namespace AISystem.Actions
{
	using UnityEngine;

	[System.Serializable]
	[Category("Character")]
	public class MovePos : BaseAction
	{
		[StoreParameter(false, "TargetPos", typeof(Vector3Parameter))]public string targetPos;
		public bool isInverse;
		public bool isUsePathFinding;
		public bool isForcedRun;

		public override void OnEnter()
		{
			GameObject go = owner.gameObject;

			Character ch = go.GetComponent<Character>();
			if(ch != null)
			{
				Vector3 t = Vector3.zero;
				switch(targetPos)
				{
					case "TargetPos":
						t = ch.GetTargetPosition();
						break;
					default:
						t = ((Vector3Parameter)owner.GetParameter(targetPos)).Value;
						break;
				}
				
				if(isInverse)
				{
					// Mirrors t about the owner, e.g. an owner at (0,0,0) and t at (3,0,4) give
					// (-3,0,-4), the opposite direction.
					t = owner.transform.position - (t - owner.transform.position);
				}
				ch.MovePos(t, isUsePathFinding, isForcedRun);
			}
			Finish();
		}
	}
}
