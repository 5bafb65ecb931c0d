/*
 * Plays the rank-up jingle and in Start spawns the joining card's character, holding a default
 * rod, on the SystemGUI layer under charaRoot, turned 180 degrees and scaled to 0.75. Each frame
 * Update checks this object's legacy animation and, once it stops, calls onComplete and destroys
 * the object.
 */
using UnityEngine;

public class LogoPartyJoin : MonoBehaviour {
	
	public CardModel.Param card;
	public System.Action onComplete;
	public GameObject charaRoot;
	public int charaId;
	
	void Start () {
		
		SoundManager.I.Play(SoundManager.JINGLE.Rankup, false);
		
		UnitModel.Param param 	= new UnitModel.Param();
		param.Card = card;
		param.Weapon = WeaponModel.GetDefaultWeapon( Refer.WeaponType.Rod);

		// 軽量化用に、キャラクタ3Dモデルをここでリソース読み込み
		Player playerChar = CharacterManager.I.PopJoinCharacter(param, Vector3.zero, Quaternion.identity,LayerMask.NameToLayer("SystemGUI"));
		playerChar.transform.parent = charaRoot.transform;
		playerChar.transform.localPosition = new Vector3(0f, -0.1f,-0.5f);
		playerChar.transform.localRotation =playerChar.TargetRotate = Quaternion.Euler(0,180f,0);
		playerChar.transform.localScale = Vector3.one * 0.75f;

		playerChar.OnStart = () =>
		{
			//モデルを読み込んだときアンリットに　今後の対応用
			playerChar.SetupUnlitShader();
		};
	}
	
	void  Update () {
		// Destroy takes effect at the end of this frame, so Update does not run again and
		// onComplete fires once.
		if (!animation.isPlaying)
		{
			
			if(onComplete != null){ onComplete(); }
			Destroy(gameObject);
		}
	}
}
