/*
 * Makes one enemy able to turn invisible and unhittable, and makes sure it comes back. SetupShadow
 * builds the shadow root that SetObjVisible later switches along with the model, so SetupShadow
 * must have run before any visibility change. When the AI controller reference is lost, Update
 * fetches it again, resets the IsTackled flag, turns hit mode and visibility back on and idles a
 * living enemy. OnActionEnd does the same restore after every skill except two.
 */
using UnityEngine;

public class Monster_1006 : MiddleMonster {
	private EnemyAIController aiController;
	private AISystem.BoolParameter isTackledParameter;
	
	private GameObject shadowRoot;
	
	protected override void Awake(){
		base.Awake();
		RotateSpeed = 3f;
	}
	
	protected override void SetupShadow(){
		// Bone names are only searched when the shadow list is still empty, so a repeated call
		// keeps the existing list.
		if( shadows.Count == 0 ){
			string[] basename = { 
				"Spine",
				"Mouth",
				"Wing2_L",
				"Wing2_R",
				"Wing3_L",
				"Wing3_R",
				"Tail1",
				"Tail3",
			};
			SearchShadows(basename, myTransform, ref shadows);
		}
		
		shadowRoot = base.SetupShadow(0.75f);
	}
	
	public override CharacterStateMoveTurning MoveTurning(){
		// Starts a short turn of 0.5 to 1 second at speed 1 and makes it the current state.
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		state.timer = Random.Range(0.5f, 1f);
		state.speed = 1f;
		StateContext.SetState(state);
		return state;
	}
	
	protected override void Start(){
		base.Start();
		
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ){
			isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
		}
	}
	
	protected override void Update(){
		base.Update();
		
		// 参照できなくなっていたら取得し直し
		if( aiController == null ){
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ){
				isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
				isTackledParameter.Value = false;
				SetHitMode(true);
				SetObjVisible(true);
				
				if( IsAlive() ){
					Idle(false);
				}
			}
		}
	}
	
	private void Down(){
		// Picks a random down time between 1 and 1.5 and hands it to the inherited Down overload.
		Down(Random.Range(1f, 1.5f));
	}

	public override void PlayMotionDownStart ()
	{
		currentAnimationName = "anm_11006005_s";
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override void PlayMotionDown ()
	{
		currentAnimationName = "anm_11006005_l";
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	public override void PlayMotionDownEnd ()
	{
		currentAnimationName = "anm_11006005_e";
		Motion.CrossFade(animation, currentAnimationName);
	}

	
	public void SetObjVisible(bool isVisible){
		shadowRoot.SetActive(isVisible);
		SetVisible(isVisible);
	}
	
	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);
		
		switch( skill.skillId ){
		// After these two skills, hit mode and visibility are left as they are. The end of any
		// other skill turns both back on.
		case 11006202:
		case 11006204:
			break;
		default:
			SetHitMode(true);
			SetObjVisible(true);
			break;
			
		}
	}
}
