/*
 * Adds a background collider object that callers can hide and that every button press turns back
 * on before the base dialog handles the press.
 */
using UnityEngine;

public class UI_ExploreDialog : UI_Dialog {

	[SerializeField]
	private GameObject BGColliderDialog;
	
	public void hideBGColliderDialog() {
		BGColliderDialog.SetActive(false);
	}
	
	public void OnButton(GameObject buttonObj) {
		BGColliderDialog.SetActive(true);
		base.OnButton(buttonObj);
	}
}
