/*
 * Shows one of three password pages (register, authenticate, unregister) and reports the outcome
 * through m_OnClose before destroying its own GameObject. OnButton tells clicks apart by the
 * button object's name, builds a send parameter from the matching input field and passes it to a
 * request method. Setting and resetting the password go to the server through NetworkManager. On
 * success an OK dialog is shown, and closing happens only after it is dismissed. Authentication
 * closes at once with success and the typed password, without a network call. Errors other than
 * the three listed database errors offer a retry or move to the Fatal out-game scene.
 */
using System;

using UnityEngine;

public class UI_ParentalLock : MonoBehaviour
{
	/// <summary>
	/// Selects which page Open activates; each value turns on exactly one of the three pages.
	/// </summary>
	public enum Type {
		Register   = 0,
		Auth       = 1,
		Unregister = 2
	}

	[SerializeField] GameObject	m_PageRegister;
	[SerializeField] GameObject	m_PageAuth;
	[SerializeField] GameObject	m_PageUnregister;
	[SerializeField] UIInput	m_InputPasswordRegister;
	[SerializeField] UIInput	m_InputPasswordConfirmRegister;
	[SerializeField] UIInput	m_InputPasswordAuth;
	[SerializeField] UIInput	m_InputPasswordUnregister;

	/// <summary>
	/// Called by Close with the result and the typed password (empty after Back), then cleared so a
	/// second Close does not call it again.
	/// </summary>
	public Action<bool, string>	m_OnClose;

	/// <summary>
	/// Call after creating the UI so that only the page for the given type is shown and the other
	/// two are hidden.
	/// </summary>
	public void Open(Type type) {
		m_PageRegister.gameObject.SetActive  (type == Type.Register);
		m_PageAuth.gameObject.SetActive      (type == Type.Auth);
		m_PageUnregister.gameObject.SetActive(type == Type.Unregister);
	}

	public void Close(bool success, string password) {
		if(m_OnClose != null) {
			m_OnClose(success, password);
			m_OnClose = null;
		}
		// The lock UI is destroyed even when no callback was set.
		Destroy(gameObject);
	}

	void RequestSetPassword(UserSetPasswordSendParam sendParam) {
		// Blocks input behind the UI while the request is pending; the retry branch leaves it on
		// because the same request is sent again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(UserSetPasswordModel.URL, sendParam, (UserSetPasswordModel ret) => {
			switch(ret.Error) {
				case App.Network.Error.SUCCESS: {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FAMILY_SECURITY_SETTING_ON), (Dialog.Result r) => {
							// The callback receives the new password, not the confirmation field.
							Close(true, sendParam.password);
						}, false);
					}
					break;
				case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
				// These database errors show an OK dialog and leave the page open, so the user can
				// try again.
				case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR: {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
					}
					break;
				// Any other error: Yes resends the same parameters by calling this method again,
				// and No leaves for the Fatal scene.
				default: {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						if(sel == Dialog.Result.Yes) {
							RequestSetPassword(sendParam);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
					break;
			}
		});
	}

	void RequestCheckPassword(UserCheckPasswordSendParam sendParam) {
		// Finishes without a network call and passes the typed password to m_OnClose with success
		// set.
		Close(true, sendParam.password);
	}

	void RequestResetParentPass(UserResetParentPassSendParam sendParam) {
		Singleton<NetworkManager>.I.Request(UserResetParentPassModel.URL, sendParam, (UserResetParentPassModel ret) => {
			switch(ret.Error) {
				case App.Network.Error.SUCCESS: {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FAMILY_SECURITY_SETTING_OFF), (Dialog.Result r) => {
							Close(true, sendParam.password);
						}, false);
					}
					break;
				case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR: {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
					}
					break;
				default: {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						if(sel == Dialog.Result.Yes) {
							RequestResetParentPass(sendParam);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
					break;
			}
		});
	}

	void OnButton(GameObject buttonObj) {
		// Cases match GameObject names, so renaming a button in the scene silently disconnects it;
		// unknown names do nothing.
		switch(buttonObj.name) {
			// Back reports failure with an empty password.
			case "Button Back": {
				Close(false, string.Empty);
			}
				break;
			case "Button OK Register": {
				var sendParam            = new UserSetPasswordSendParam();
				sendParam.password        = m_InputPasswordRegister.value;
				// Both fields are sent to the server; this code does not compare them.
				sendParam.confirmPassword = m_InputPasswordConfirmRegister.value;
				RequestSetPassword(sendParam);
			}
				break;
			case "Button OK Auth": {
				var sendParam  = new UserCheckPasswordSendParam();
				sendParam.password = m_InputPasswordAuth.value;
				RequestCheckPassword(sendParam);
			}
				break;
			case "Button OK Unregister": {
				var sendParam = new UserResetParentPassSendParam();
				sendParam.password  = m_InputPasswordUnregister.value;
				RequestResetParentPass(sendParam);
			}
				break;
		}
	}
}
