/*
 * Triggers an action skill on a chosen game object's Character and finishes; it does nothing when
 * that object has no Character.
 */
namespace AISystem.Actions
{
	using UnityEngine;

	[System.Serializable]
	[Category("Character")]
	public class PlayActionSkill : BaseAction
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter))]public string target;
		[StoreParameter(false, "Value", typeof(IntParameter))]public string actionSkillId;

		public int value;

		public override void OnEnter()
		{
			GameObject go;
			// "Owner", empty or null select the owner itself, and any other name reads a
			// GameObjectParameter. actionSkillId works the same way, falling back to the inline
			// value field.
			switch(target)
			{
				case "Owner":
				case "":
				case null:
				go = owner.gameObject;
				break;
				default:
				go = ((GameObjectParameter)owner.GetParameter(target)).Value;
				break;
			}

			int asId;
			switch(actionSkillId)
			{
				case "Value":
				case "":
				case null:
				asId = value;
				break;
				default:
				asId = ((IntParameter)owner.GetParameter(actionSkillId)).Value;
				break;
			}

			var ch = go.GetComponent<Character>();
			if(ch != null)
			{
				ch.Skill(asId);
			}
			Finish();
		}
	}
}
