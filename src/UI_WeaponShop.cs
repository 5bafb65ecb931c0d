/*
 * Plays the weapon enhance and evolution presentation in a 3D view and drives the shop camera's
 * clip transitions. PlayEnhance and PlayEvolution both go through PlayWeaponEvent, which
 * asynchronously loads the old and new weapon models, mounts the old one on the input parent and
 * the new one on a per-type output parent, and then chains animation callbacks. Those callbacks
 * open a result window and, once it is dismissed, play the exit clips and clear the mounted
 * models. The four weapon fields hold the current instances so that a later run, OnDisable or
 * OnDestroy can destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_WeaponShop : MonoBehaviour {
	/// <summary>
	/// Selects a camera clip in Play; each In/Out pair maps to one entry clip and one exit clip.
	/// </summary>
	public enum Anim {
		In = 0,
		Out = 1,
		Enhance_In = 2,
		Enhance_Out = 3,
		Evolution_In = 4,
		Evolution_Out = 5,
		Sell_In = 6,
		Sell_Out = 7
	}

	[SerializeField]
	private Camera m_Camera;

	[SerializeField]
	private Animation m_AnimationCamera;

	[SerializeField]
	private Animation m_AnimationItem;

	[SerializeField]
	private Animation m_AnimationWeapon;

	[SerializeField]
	private Animation m_AnimationStaff;

	[SerializeField]
	private GameObject m_ParentInputWeapon;

	[SerializeField]
	private List<GameObject> m_ObjectInputRunes;

	[SerializeField]
	private Animator m_AnimatorInputEnhanceEffect;

	[SerializeField]
	private Animator m_AnimatorInputEvolutionEffect;

	[SerializeField]
	private Animator m_AnimatorOutputBackEffect;

	[SerializeField]
	private exSpriteAnimation m_SpriteAnimationOutputBackEffect;

	/// <summary>
	/// Indexed by WeaponType - 1, so WeaponType 1 uses element 0; PlayWeaponEvent activates only
	/// the entry for the new weapon's type.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_ParentOutputWeapons;

	private GameObject m_WeaponObjectOld;

	private GameObject m_WeaponObjectOldSub;

	private GameObject m_WeaponObjectNew;

	private GameObject m_WeaponObjectNewSub;

	/// <summary>
	/// All placement tables are indexed by WeaponType - 1 and hold eight entries, so types 1 to 8
	/// are valid. Only the seventh entry (type 7) moves the model, to x -0.115, y 0.3, z -0.03;
	/// every other type sits at the parent's origin.
	/// </summary>
	private static Vector3[] WeaponPositionTable = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(-0.115f, 0.3f, -0.03f), new Vector3(0f, 0f, 0f) };

	private static Vector3[] WeaponScaleTable = new Vector3[] { new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f) };

	/// <summary>
	/// For type 7 the main model is turned -90 degrees about X and -42 degrees about Y. The sub
	/// table mirrors this with +42 degrees and an x offset of +0.115, so the pair fans out
	/// symmetrically.
	/// </summary>
	private static Quaternion[] WeaponRotationTable = new Quaternion[] { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-42f, Vector3.up), Quaternion.identity };

	private static Vector3[] SubWeaponPositionTable = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0.115f, 0.3f, 0.03f), new Vector3(0f, 0f, 0f) };

	private static Vector3[] SubWeaponScaleTable = new Vector3[] { new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(1f, 1f, 1f) };

	private static Quaternion[] SubWeaponRotationTable = new Quaternion[] { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(42f, Vector3.up), Quaternion.identity };

	/// <summary>
	/// Captured once in Awake, so weapon models instantiated later under this object are not in
	/// this list.
	/// </summary>
	private Renderer[] m_Renderers;

	private void Awake() {
		m_Renderers = base.gameObject.GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Destroys any weapon instances still held and nulls the fields, so a later run starts from
	/// empty slots.
	/// </summary>
	private void OnDisable() {
		if (m_WeaponObjectOld != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectOld);
			m_WeaponObjectOld = null;
		}
		if (m_WeaponObjectOldSub != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectOldSub);
			m_WeaponObjectOldSub = null;
		}
		if (m_WeaponObjectNew != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectNew);
			m_WeaponObjectNew = null;
		}
		if (m_WeaponObjectNewSub != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectNewSub);
			m_WeaponObjectNewSub = null;
		}
	}

	/// <summary>
	/// Does the same cleanup as OnDisable, then unloads the main texture of every material on the
	/// renderers captured in Awake.
	/// </summary>
	private void OnDestroy() {
		if (m_WeaponObjectOld != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectOld);
			m_WeaponObjectOld = null;
		}
		if (m_WeaponObjectOldSub != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectOldSub);
			m_WeaponObjectOldSub = null;
		}
		if (m_WeaponObjectNew != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectNew);
			m_WeaponObjectNew = null;
		}
		if (m_WeaponObjectNewSub != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectNewSub);
			m_WeaponObjectNewSub = null;
		}
		Renderer[] renderers = m_Renderers;
		foreach (Renderer renderer in renderers) {
			Material[] materials = renderer.materials;
			foreach (Material material in materials) {
				if (material != null) {
					Resources.UnloadAsset(material.mainTexture);
				}
			}
		}
	}

	public void SetCameraActive(bool active) {
		m_Camera.enabled = active;
	}

	public void PlayEnhance(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null) {
		PlayWeaponEvent(true, weaponOld, weaponNew, onComplete, onContinue);
	}

	public void PlayEvolution(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null) {
		PlayWeaponEvent(false, weaponOld, weaponNew, onComplete, onContinue);
	}

	/// <summary>
	/// Does all scene setup synchronously before the load request, so stale effects are hidden and
	/// the right output parent is active while loading. The old model goes under
	/// m_ParentInputWeapon, the new one under the output parent for the new type. A second model
	/// path is requested only for a DoubleSword side.
	/// </summary>
	private void PlayWeaponEvent(bool isEnhanceMode, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete = null, Action<Action> onContinue = null) {
		// Activates every rune object; the index built by Select is not read here.
		foreach (WithIndex<GameObject, int> item in m_ObjectInputRunes.Select((GameObject v, int i) => new WithIndex<GameObject, int>(v, i))) {
			item.v.gameObject.SetActive(true);
		}
		// Throws if the new WeaponType is below 1 or greater than the list's count.
		GameObject parentOutputWeapon = m_ParentOutputWeapons[(int)(weaponNew.WeaponType - 1)];
		foreach (GameObject m_ParentOutputWeapon in m_ParentOutputWeapons) {
			m_ParentOutputWeapon.gameObject.SetActive(m_ParentOutputWeapon == parentOutputWeapon);
		}
		m_AnimationWeapon.gameObject.SetActive(false);
		m_AnimationItem.gameObject.SetActive(true);
		m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
		m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
		m_AnimatorOutputBackEffect.gameObject.SetActive(false);
		List<string> modelPaths = new List<string>();
		string oldModelPath = weaponOld.GetModelPath();
		string newModelPath = weaponNew.GetModelPath();
		string oldSubModelPath = null;
		string newSubModelPath = null;
		modelPaths.Add(oldModelPath);
		modelPaths.Add(newModelPath);
		// Sub paths are requested separately for old and new, so a DoubleSword-to-other change
		// loads only the old sub model.
		switch (weaponNew.WeaponType) {
		case Refer.WeaponType.DoubleSword:
			newSubModelPath = weaponNew.GetModelPath(true);
			modelPaths.Add(newSubModelPath);
			break;
		}
		switch (weaponOld.WeaponType) {
		case Refer.WeaponType.DoubleSword:
			oldSubModelPath = weaponOld.GetModelPath(true);
			modelPaths.Add(oldSubModelPath);
			break;
		}
		// The callback runs once loading finishes. All later work, including instantiation and the
		// animation chain, happens inside it and reuses the locals captured here.
		Singleton<ResourceManager>.I.LoadAsyncRequest(modelPaths, this, delegate (AssetsModel assets) {
			// On a non-zero error a Yes/No dialog opens. Yes reruns the whole PlayWeaponEvent with
			// the same arguments, which also redoes the synchronous setup. No leaves for the Fatal
			// out-game scene, and nothing below runs.
			if (assets.Error != 0) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						PlayWeaponEvent(isEnhanceMode, weaponOld, weaponNew, onComplete, onContinue);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			// The lookup uses the same path string that was added to modelPaths, so every
			// requested key should be present in results.
			UnityEngine.Object oldAsset = assets.results[oldModelPath].asset;
			if (oldAsset != null) {
				// Any instance left from an earlier run is destroyed before the new one is made,
				// so repeated calls never stack models.
				if (m_WeaponObjectOld != null) {
					UnityEngine.Object.Destroy(m_WeaponObjectOld);
					m_WeaponObjectOld = null;
				}
				// Returning here skips the effects, sound and animations, so neither onComplete
				// nor onContinue is called.
				if (m_ParentInputWeapon == null) {
					return;
				}
				// The child is moved onto the parent's layer so that the camera, which presumably
				// culls by layer, renders it.
				m_WeaponObjectOld = UnityEngine.Object.Instantiate(oldAsset) as GameObject;
				m_WeaponObjectOld.transform.parent = m_ParentInputWeapon.transform;
				m_WeaponObjectOld.layer = m_ParentInputWeapon.layer;
				m_WeaponObjectOld.transform.localPosition = WeaponPositionTable[(int)(weaponOld.WeaponType - 1)];
				m_WeaponObjectOld.transform.localScale = WeaponScaleTable[(int)(weaponOld.WeaponType - 1)];
				m_WeaponObjectOld.transform.localRotation = WeaponRotationTable[(int)(weaponOld.WeaponType - 1)];
			}
			if (oldSubModelPath != null) {
				UnityEngine.Object oldSubAsset = assets.results[oldSubModelPath].asset;
				if (oldSubAsset != null) {
					if (m_WeaponObjectOldSub != null) {
						UnityEngine.Object.Destroy(m_WeaponObjectOldSub);
						m_WeaponObjectOldSub = null;
					}
					if (m_ParentInputWeapon == null) {
						return;
					}
					m_WeaponObjectOldSub = UnityEngine.Object.Instantiate(oldSubAsset) as GameObject;
					m_WeaponObjectOldSub.transform.parent = m_ParentInputWeapon.transform;
					m_WeaponObjectOldSub.layer = m_ParentInputWeapon.layer;
					m_WeaponObjectOldSub.transform.localPosition = SubWeaponPositionTable[(int)(weaponOld.WeaponType - 1)];
					m_WeaponObjectOldSub.transform.localScale = SubWeaponScaleTable[(int)(weaponOld.WeaponType - 1)];
					m_WeaponObjectOldSub.transform.localRotation = SubWeaponRotationTable[(int)(weaponOld.WeaponType - 1)];
				}
			}
			// Mirrors the old-model block, but uses parentOutputWeapon and the new weapon's type
			// for the table index.
			UnityEngine.Object newAsset = assets.results[newModelPath].asset;
			if (newAsset != null) {
				if (m_WeaponObjectNew != null) {
					UnityEngine.Object.Destroy(m_WeaponObjectNew);
					m_WeaponObjectNew = null;
				}
				if (parentOutputWeapon == null) {
					return;
				}
				m_WeaponObjectNew = UnityEngine.Object.Instantiate(newAsset) as GameObject;
				m_WeaponObjectNew.transform.parent = parentOutputWeapon.transform;
				m_WeaponObjectNew.layer = parentOutputWeapon.layer;
				m_WeaponObjectNew.transform.localPosition = WeaponPositionTable[(int)(weaponNew.WeaponType - 1)];
				m_WeaponObjectNew.transform.localScale = WeaponScaleTable[(int)(weaponNew.WeaponType - 1)];
				m_WeaponObjectNew.transform.localRotation = WeaponRotationTable[(int)(weaponNew.WeaponType - 1)];
			}
			if (newSubModelPath != null) {
				UnityEngine.Object newSubAsset = assets.results[newSubModelPath].asset;
				if (newSubAsset != null) {
					if (m_WeaponObjectNewSub != null) {
						UnityEngine.Object.Destroy(m_WeaponObjectNewSub);
						m_WeaponObjectNewSub = null;
					}
					if (parentOutputWeapon == null) {
						return;
					}
					m_WeaponObjectNewSub = UnityEngine.Object.Instantiate(newSubAsset) as GameObject;
					m_WeaponObjectNewSub.transform.parent = parentOutputWeapon.transform;
					m_WeaponObjectNewSub.layer = parentOutputWeapon.layer;
					m_WeaponObjectNewSub.transform.localPosition = SubWeaponPositionTable[(int)(weaponNew.WeaponType - 1)];
					m_WeaponObjectNewSub.transform.localScale = SubWeaponScaleTable[(int)(weaponNew.WeaponType - 1)];
					m_WeaponObjectNewSub.transform.localRotation = SubWeaponRotationTable[(int)(weaponNew.WeaponType - 1)];
				}
			}
			// Exactly one input effect is shown: enhance when isEnhanceMode is true, evolution
			// otherwise.
			m_AnimatorInputEnhanceEffect.gameObject.SetActive(isEnhanceMode);
			m_AnimatorInputEvolutionEffect.gameObject.SetActive(!isEnhanceMode);
			Singleton<SoundManager>.I.Play((!isEnhanceMode) ? SoundManager.SE.evolution : SoundManager.SE.strengthen, false);
			PlayAnimation(m_AnimationCamera, "IN_enshutu_create");
			PlayAnimation(m_AnimationWeapon, "appear");
			// Only the item clip is awaited; the camera and weapon clips start at the same moment
			// without callbacks. When the item clip ends, the weapon and the back effect are
			// revealed and the result window is built.
			PlayAnimation(m_AnimationItem, "IN_enshutu_create", delegate {
				m_AnimationWeapon.gameObject.SetActive(true);
				m_AnimatorOutputBackEffect.gameObject.SetActive(true);
				m_SpriteAnimationOutputBackEffect.Play("lightsprite_ani");
				// CloseProc runs the exit sequence in order. It hides the back effect, waits for
				// the weapon's disappear clip, then hides the input effects and waits for the
				// item's exit clip. Only after that does it destroy the mounted models and call
				// onComplete.
				Action CloseProc = delegate {
					m_AnimatorOutputBackEffect.gameObject.SetActive(false);
					PlayAnimation(m_AnimationWeapon, "disappear", delegate {
						m_AnimationWeapon.gameObject.SetActive(false);
						m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
						m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
						PlayAnimation(m_AnimationCamera, "OUT_enshutu_create");
						PlayAnimation(m_AnimationItem, "OUT_enshutu_create", delegate {
							m_AnimationItem.gameObject.SetActive(false);
							// Object.Destroy takes effect at the end of the frame, so childCount
							// stays stable while this loop indexes the children.
							for (int j = 0; j < m_ParentInputWeapon.transform.childCount; j++) {
								UnityEngine.Object.Destroy(m_ParentInputWeapon.transform.GetChild(j).gameObject);
							}
							for (int k = 0; k < parentOutputWeapon.transform.childCount; k++) {
								UnityEngine.Object.Destroy(parentOutputWeapon.transform.GetChild(k).gameObject);
							}
							if (onComplete != null) {
								onComplete();
							}
						});
					});
				};
				// This second sound plays when the result appears; the first was started when
				// loading finished.
				if (isEnhanceMode) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.strengthen, false);
				} else {
					Singleton<SoundManager>.I.Play(SoundManager.SE.evolution, false);
				}
				if (isEnhanceMode) {
					// The result window is loaded from Resources, placed under the UI root with
					// unit scale at the origin, and wired to this method's closures.
					GameObject enhanceResultObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceResult")) as GameObject;
					enhanceResultObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
					enhanceResultObject.transform.localScale = Vector3.one;
					enhanceResultObject.transform.localPosition = Vector3.zero;
					UI_WeaponEnhanceResult weaponEnhanceResult = enhanceResultObject.GetComponent<UI_WeaponEnhanceResult>();
					weaponEnhanceResult.m_WeaponBefore = weaponOld;
					weaponEnhanceResult.m_WeaponAfter = weaponNew;
					// If bDecide is true and onContinue is set, the window is destroyed and
					// onContinue receives an empty action. In that branch CloseProc is not run, so
					// the exit clips and onComplete do not follow here. Every other choice
					// destroys the window and runs CloseProc.
					weaponEnhanceResult.m_OnButton = delegate(bool bDecide)
					{
						if (bDecide) {
							if (onContinue != null) {
								UnityEngine.Object.Destroy(weaponEnhanceResult.gameObject);
								onContinue(delegate {});
							} else {
								UnityEngine.Object.Destroy(weaponEnhanceResult.gameObject);
								CloseProc();
							}
						} else {
							UnityEngine.Object.Destroy(weaponEnhanceResult.gameObject);
							CloseProc();
						}
					};
				} else {
					GameObject evolutionResultObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionResult")) as GameObject;
					evolutionResultObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
					evolutionResultObject.transform.localScale = Vector3.one;
					evolutionResultObject.transform.localPosition = Vector3.zero;
					UI_WeaponEvolutionResult weaponEvolutionResult = evolutionResultObject.GetComponent<UI_WeaponEvolutionResult>();
					weaponEvolutionResult.m_WeaponAfter = weaponNew;
					// Evolution offers one choice, and it always closes the window and runs
					// CloseProc.
					weaponEvolutionResult.m_OnButton = delegate
					{
						UnityEngine.Object.Destroy(weaponEvolutionResult.gameObject);
						CloseProc();
					};
				}
			});
		}, true, false, true);
	}

	/// <summary>
	/// Plays only camera clips. Enhance and Evolution share their entry and exit clips, and
	/// onComplete is passed through to PlayAnimation.
	/// </summary>
	public void Play(Anim anim, Action onComplete = null) {
		switch (anim) {
		case Anim.In:
			PlayAnimation(m_AnimationCamera, "IN", onComplete);
			break;
		case Anim.Out:
			PlayAnimation(m_AnimationCamera, "OUT", onComplete);
			break;
		case Anim.Enhance_In:
		case Anim.Evolution_In:
			PlayAnimation(m_AnimationCamera, "IN_create", onComplete);
			break;
		case Anim.Enhance_Out:
		case Anim.Evolution_Out:
			PlayAnimation(m_AnimationCamera, "OUT_create", onComplete);
			break;
		case Anim.Sell_In:
			PlayAnimation(m_AnimationCamera, "IN_kyouka", onComplete);
			break;
		case Anim.Sell_Out:
			PlayAnimation(m_AnimationCamera, "OUT_kyouka", onComplete);
			break;
		}
	}

	/// <summary>
	/// Only when a callback is given does it start a coroutine to wait for the clip. Otherwise the
	/// clip is started and not tracked.
	/// </summary>
	private void PlayAnimation(Animation anim, string clipName, Action onComplete = null) {
		if (onComplete != null) {
			StartCoroutine(PlayAnimation_Impl(anim, clipName, onComplete));
		} else {
			anim.Play(clipName);
		}
	}

	/// <summary>
	/// Checks isPlaying at the end of each frame. If the Animation is destroyed, the null check
	/// ends the loop and onComplete still runs. If this object is deactivated, Unity stops the
	/// coroutine and onComplete is never called.
	/// </summary>
	private IEnumerator PlayAnimation_Impl(Animation anim, string clipName, Action onComplete) {
		anim.Play(clipName);
		while (anim != null && anim.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
}
