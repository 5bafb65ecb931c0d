/*
 * Shows one talk bubble in a list and types its message out character by character. Setup measures
 * how many wrapped lines the message needs, sizes the window for all of them and hides it.
 * StartTalk scales the window open, then shows the ears and name ribbon, starts the shake and
 * scale effects, splits the text on newlines and types one line at a time through iTween value
 * tweens, pausing between lines with UpdateLineFeed. FinishTalk lets the owner skip the typing.
 * The private State value gates each tween callback, so callbacks that arrive after a skip change
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_TalkListItem : MonoBehaviour
{
	/// <summary>
	/// Naming each tween lets the text, size and open animations on the same GameObject be stopped
	/// or completed one by one, without touching the others.
	/// </summary>
	private const string		m_TweenNameFadeIn = "FadeIn";
	private const string		m_TweenNameUpdateText = "TextUpdate";
	private const string		m_TweenNameUpdateSize = "TextSizeUpdate";

	[SerializeField]
	public UISprite				SpriteWindowBG;
	
	[SerializeField]
	public UISprite				SpriteNameBG;

	[SerializeField]
	public UISprite				SpriteWindowBGMask;

	[SerializeField]
	public UILabel				LabelName;

	[SerializeField]
	public UILabel				LabelMessage;

	[SerializeField]
	public UISprite				SpriteNext;

	[SerializeField]
	public UISprite				TalkEarR;
	
	[SerializeField]
	public UISprite				TalkEarC;
	
	[SerializeField]
	public UISprite				TalkEarL;

	public Vector3				AlignedLocalPosition;

	[SerializeField]
	public UI_Talk.TalkType		mTalkType;

	[SerializeField]
	public float				mEaseDownTime;

	[SerializeField]
	public iTween.EaseType		mEaseDownType;
	
	[SerializeField]
	private UI_TalkShake		ShakeWindow;
	
	/// <summary>
	/// Applied to ShakeWindow once the open animation ends; SuppressPartsAction switches it back to
	/// NONE.
	/// </summary>
	public UI_TalkShake.Mode	ShakeMode;

	[SerializeField]
	private UnityEngine.GameObject m_IconVoice;

	/// <summary>
	/// When true, the voice icon is shown and the per-character text sound is muted.
	/// </summary>
	public bool m_DoesSupressTalkSE;

	private UI_Talk.Target mTarget;

	/// <summary>
	/// Passed to iTween as a speed instead of a fixed time, so a longer line takes longer to
	/// reveal.
	/// </summary>
	[SerializeField]
	private float m_MessageSpeed = 30f;

	/// <summary>
	/// Colour code put in front of the message and used in place of each "[FFFFFF]" in it.
	/// </summary>
	[SerializeField]
	private string m_ColorCdeDefault = "[FFFFFF]";

	[SerializeField]
	private SoundManager.SE	OpenSE = SoundManager.SE.None;

	private string mTalkName = string.Empty;

	private string mTextSrc;

	private List<string> mTextEachLines;
	
	/// <summary>
	/// 1-based index of the line being typed; lines before it are shown in full.
	/// </summary>
	private int mCurrentLine = 1;

	/// <summary>
	/// Wrapped line count of the whole message, measured in Setup; the window height is always
	/// derived from it.
	/// </summary>
	private int mMaxLine = 1;

	private Color mLabelNameInitColor;

	private Color mLabelMessageInitColor;

	[SerializeField]
	public float WhisperScalingSize = 1.1f;

	[SerializeField]
	public float WhisperScalingTime = 0.8f;

	[SerializeField]
	public iTween.EaseType WhisperScalingEaseType = iTween.EaseType.linear;

	[SerializeField]
	public float ShoutScalingMagnitude = 5f;

	private string m_TweenScaleAnimationName = "ScaleAnimation";

	private UI_Talk m_owner;

	private State mState;

	/// <summary>
	/// Window height captured in Setup before the window is resized; it is the base for
	/// GetWindowSize.
	/// </summary>
	private int m_WindowHeightDefault;


	public UI_Talk owner
	{
		set
		{
			this.m_owner = value;
		}
	}

	/// <summary>
	/// Space taken by the window plus the left ear below it.
	/// </summary>
	public int Height
	{
		get
		{
			return this.SpriteWindowBG.height + this.TalkEarL.height;
		}
	}

	/// <summary>
	/// Pixels each line after the first adds to the window.
	/// </summary>
	public int LineHeight
	{
		get
		{
			return this.LabelMessage.fontSize + this.LabelMessage.spacingY;
		}
	}
	
	/// <summary>
	/// Keeps the labels' designed colours so ApplyMaskColor can darken relative to them and
	/// ClearMaskColor can restore them.
	/// </summary>
	private void Awake()
	{
		if (this.LabelMessage != null)
		{
			this.mLabelMessageInitColor = this.LabelMessage.color;
		}

		if (this.LabelName != null)
		{
			this.mLabelNameInitColor = this.LabelName.color;
		}
	}
	
	public void Activate()
	{
		this.SpriteWindowBG.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Tweens are stopped before the object is destroyed so that no pending callback runs against
	/// it.
	/// </summary>
	public void Destruct()
	{
		iTween.Stop(this.gameObject);

		iTween.Stop(this.SpriteWindowBG.gameObject);

		this.SuppressPartsAction();

		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Forwards the button to the owner; it is dropped while no owner has been assigned.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		if (null != this.m_owner)
		{
			this.m_owner.NotifyOnButton(buttonObj);
		}
	}

	/// <summary>
	/// Monologue bubbles tint only the mask overlay half-transparent black. Every other type turns
	/// all window sprites grey and halves the labels' RGB. For example, a white label (1,1,1,1)
	/// becomes (0.5,0.5,0.5,1) and keeps its alpha.
	/// </summary>
	public void ApplyMaskColor(int listIndex)
	{
		var maskColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		
		switch (this.mTalkType)
		{
		case UI_Talk.TalkType.MONOLOGUE:
			maskColor = new Color(0f, 0f, 0f, 0.5f);
			break;
		}

		switch (this.mTalkType)
		{
		case UI_Talk.TalkType.MONOLOGUE:
		{
			if (this.SpriteWindowBGMask != null)
			{
				this.SpriteWindowBGMask.color = maskColor;
			}
		}
		break;
		
		default:
		{
			if (this.SpriteWindowBG != null)
			{
				this.SpriteWindowBG.color = maskColor;
			}

			if (this.SpriteNameBG != null)
			{
				this.SpriteNameBG.color = maskColor;
			}
			
			if (this.TalkEarL != null)
			{
				this.TalkEarL.color = maskColor;
			}

			if (this.TalkEarC != null)
			{
				this.TalkEarC.color = maskColor;
			}

			if (this.TalkEarR != null)
			{
				this.TalkEarR.color = maskColor;
			}

			if (this.LabelName != null)
			{
				this.LabelName.color = this.mLabelNameInitColor * new Color(0.5f, 0.5f, 0.5f, 1f);
			}

			if (this.LabelMessage != null)
			{
				this.LabelMessage.color = this.mLabelMessageInitColor * new Color(0.5f, 0.5f, 0.5f, 1f);
			}
		}
		break;
		}
	}

	/// <summary>
	/// Undoes ApplyMaskColor for both paths: the sprites go back to white, the labels to their
	/// Awake colours, and the mask to fully transparent.
	/// </summary>
	public void ClearMaskColor()
	{
		if (this.SpriteWindowBG != null)
		{
			this.SpriteWindowBG.color = Color.white;
		}

		if (this.SpriteNameBG != null)
		{
			this.SpriteNameBG.color = Color.white;
		}
		
		if (this.TalkEarL != null)
		{
			this.TalkEarL.color = Color.white;
		}

		if (this.TalkEarC != null)
		{
			this.TalkEarC.color = Color.white;
		}

		if (this.TalkEarR != null)
		{
			this.TalkEarR.color = Color.white;
		}

		if (this.LabelName != null)
		{
			this.LabelName.color = this.mLabelNameInitColor;
		}

		if (this.LabelMessage != null)
		{
			this.LabelMessage.color = this.mLabelMessageInitColor;
		}
		
		if (this.SpriteWindowBGMask != null)
		{
			this.SpriteWindowBGMask.color = new Color(0f, 0f, 0f, 0f);
		}
	}

	/// <summary>
	/// Returns the default height plus LineHeight for each line after the first. For example, a
	/// default of 60 with fontSize 24 and spacingY 4 and mMaxLine 3 gives 60 + 28 × 2 = 116.
	/// </summary>
	public int GetWindowSize(int lineCount)
	{
		int extraLineCount = Mathf.Clamp(lineCount - 1, 0, this.LabelMessage.maxLineCount - 1);
		
		// The extra line count comes from mMaxLine, so the result is the full-message height
		// whatever count is passed in.
		extraLineCount = this.mMaxLine - 1;
		
		return this.m_WindowHeightDefault + this.LineHeight * extraLineCount;
	}

	public int GetItemSize()
	{
		int lineCount = this.mCurrentLine;
		
		return this.GetItemSize(lineCount);
	}
	
	/// <summary>
	/// Window height for the whole message plus the ear plus 5 padding, for example 116 + 20 + 5 =
	/// 141.
	/// </summary>
	public int GetItemSize(int lineCount)
	{
		int windowSize = this.GetWindowSize(this.mMaxLine);
		
		// NORMAL and STRONG reserve the centre ear's height; every other type reserves a fixed 30.
		int earSize = this.mTalkType == UI_Talk.TalkType.NORMAL ||
							this.mTalkType == UI_Talk.TalkType.STRONG ? this.TalkEarC.height : 30;

		int padding = 5;

		return windowSize + earSize + padding;
	}
	
	/// <summary>
	/// Must run before StartTalk: it captures the base height, measures the lines and leaves the
	/// window hidden with an empty label.
	/// </summary>
	public void Setup(string talkName, UI_Talk.Target talkTarget, string message)
	{
		this.mState = State.INIT;
		
		this.m_WindowHeightDefault = this.SpriteWindowBG.height;
		
		this.mTextSrc = this.m_ColorCdeDefault + message.Replace("[FFFFFF]", this.m_ColorCdeDefault);
		
		// The full text is assigned only so that NGUI wraps it and reports currentLineCount; it is
		// cleared again so that typing starts from empty.
		this.LabelMessage.text = this.mTextSrc;

		this.mMaxLine = this.LabelMessage.currentLineCount;

		this.LabelMessage.text = string.Empty;

		this.SpriteWindowBG.height = this.GetWindowSize(this.mMaxLine);

		this.mTalkName = talkName;

		this.mTarget = talkTarget;
		
		this.LabelName.text = this.mTalkName ?? string.Empty;

		this.m_IconVoice.gameObject.SetActive(this.m_DoesSupressTalkSE);

		// Left and right ears both show for LR; the centre ear shows only for C.
		switch (this.mTalkType)
		{
		case UI_Talk.TalkType.NORMAL:
		case UI_Talk.TalkType.STRONG:
		case UI_Talk.TalkType.WHISPER:
		{
			this.TalkEarL.gameObject.SetActive(this.mTarget == UI_Talk.Target.L
												|| this.mTarget == UI_Talk.Target.LR);
			
			this.TalkEarC.gameObject.SetActive(this.mTarget == UI_Talk.Target.C);
			
			this.TalkEarR.gameObject.SetActive(this.mTarget == UI_Talk.Target.R
												|| this.mTarget == UI_Talk.Target.LR);
		}
		break;
		}

		switch (this.mTalkType)
		{
		case UI_Talk.TalkType.NORMAL:
		case UI_Talk.TalkType.STRONG:
		case UI_Talk.TalkType.WHISPER:
		{
		// L and C targets use the first ribbon sprite; every other target uses the second.
		this.SpriteNameBG.spriteName = (this.mTarget == UI_Talk.Target.L
											|| this.mTarget == UI_Talk.Target.C)
										? "pl_ribbon_1" : "pl_ribbon_2";

			this.SpriteNameBG.gameObject.SetActive(true);

			// Each character past six widens the ribbon by one font size: a 9-character name at
			// fontSize 20 adds 60. Names of six or fewer characters are centred instead.
			const int MessageFitCharNum = 6;
			if (this.mTalkName.Length > MessageFitCharNum)
			{
				this.SpriteNameBG.width += (this.mTalkName.Length - MessageFitCharNum) * this.LabelName.fontSize;
			}

			if (this.mTalkName.Length <= MessageFitCharNum)
			{
				this.LabelName.pivot = UIWidget.Pivot.Center;
			}
		}
		break;
		}

		// The window stays hidden until StartTalk or Activate.
		this.SpriteWindowBG.gameObject.SetActive(false);
	}

	/// <summary>
	/// onUpdateSize is invoked now and again at every line feed, so the owner can lay out the list
	/// again as the item changes.
	/// </summary>
	public void StartTalk(Action onUpdateSize)
	{
		this.mState = State.EASEIN;

		onUpdateSize();

		Action onComplete = delegate()
		{
			this.SpriteWindowBG.gameObject.transform.localScale = Vector3.one;

			switch (this.mTalkType)
			{
			case UI_Talk.TalkType.NORMAL:
			case UI_Talk.TalkType.STRONG:
			case UI_Talk.TalkType.WHISPER:
			{
				this.TalkEarL.gameObject.SetActive(this.mTarget == UI_Talk.Target.L
													|| this.mTarget == UI_Talk.Target.LR);
				
				this.TalkEarC.gameObject.SetActive(this.mTarget == UI_Talk.Target.C);
				
				this.TalkEarR.gameObject.SetActive(this.mTarget == UI_Talk.Target.R
													|| this.mTarget == UI_Talk.Target.LR);
				
				this.SpriteNameBG.gameObject.SetActive(true);
			}
			break;
			}

			this.ShakeWindow.SetShakeMode(this.ShakeMode);

			// Typing starts only if the state is still EASEIN, so a FinishTalk during the opening
			// keeps the full text instead of restarting the typing.
			if (this.mState == State.EASEIN)
			{
				this.StartScaleAnimation();

				this.PrepareTalk();
		
				this.UpdateTalk(onUpdateSize);
			}
		};

		if (this.OpenSE != SoundManager.SE.None)
		{
			Singleton<SoundManager>.I.Play(this.OpenSE);
		}

		this.SpriteWindowBG.gameObject.SetActive(true);

		this.SpriteNext.gameObject.SetActive(false);

		// Z scale of 0 along with the tiny X and Y keeps the window invisible until the tween
		// grows it to Vector3.one.
		this.SpriteWindowBG.transform.localScale = new Vector3(0.01f, 0.01f, 0f);
		
		iTween.ScaleTo(
			
			this.SpriteWindowBG.gameObject,

			iTween.Hash(
				"name", m_TweenNameFadeIn,
				"scale", Vector3.one,
				"islocal", true,
				"time", this.mEaseDownTime,
				"easetype", this.mEaseDownType,
				"oncomplete", onComplete
			)
		);
	}

	/// <summary>
	/// Returns true only when the text was already fully shown, and then also stops the
	/// decorations. Otherwise it jumps to the full text, calls onSkipMoveDown and returns false, so
	/// a first skip completes the text and a second one reports done.
	/// </summary>
	public bool FinishTalk(Action onSkipMoveDown)
	{
		if ((this.mState == State.WAITNEXT) || (this.mState == State.FINAL))
		{
			this.SuppressPartsAction();

			this.mState = State.FINAL;

			return true;
		}

		// Stops every tween on this object, which covers both the text reveal and the line-feed
		// size tween.
		iTween.Pause(this.gameObject);

		iTween.Stop(this.gameObject);

		if ((this.mState == State.INIT) || (this.mState == State.EASEIN))
		{
			iTween.StopAndCompleteByName(this.SpriteWindowBG.gameObject, m_TweenNameFadeIn);

			this.mState = State.TALK;
		}

		if ((this.mState == State.LINEFEED) || (this.mState == State.TALK))
		{
			this.mState = State.WAITNEXT;
			
			iTween.StopByName(this.gameObject, m_TweenNameUpdateSize);

			iTween.StopByName(this.gameObject, m_TweenNameUpdateText);
			
			this.LabelMessage.text = this.mTextSrc;
			
			// After the skip, mCurrentLine holds the wrapped line count rather than a
			// newline-split index.
			this.mCurrentLine = this.LabelMessage.currentLineCount;
			
			this.SpriteWindowBG.height = this.GetWindowSize(this.mMaxLine);
			
			this.OnCompleteTalk();

			onSkipMoveDown();
		}

		return false;
	}
	
	/// <summary>
	/// Lines are split only on explicit '\n'; wrapped lines within one entry are typed as a single
	/// line.
	/// </summary>
	private void PrepareTalk()
	{
		this.mState = State.PREPARED;

		this.mTextEachLines = this.mTextSrc.Split('\n').ToList<string>();
		
		this.mCurrentLine = 1;
	}
	
	/// <summary>
	/// Only acts in PREPARED or LINEFEED. This keeps a late tween callback from restarting the
	/// typing after a skip.
	/// </summary>
	private void UpdateTalk(Action onUpdateSize)
	{
		if ((this.mState != State.PREPARED) && (this.mState != State.LINEFEED))
		{
			return;
		}
		
		if (this.mCurrentLine <= this.mTextEachLines.Count)
		{
			this.mState = State.TALK;
			
			int index = Mathf.Clamp(this.mCurrentLine - 1, 0, this.mTextEachLines.Count - 1);
			
			string line = this.mTextEachLines[index];
			
			string postText = string.Empty;

			// Lines typed earlier are rebuilt in full, each followed by "\n", and go in front of
			// the partial current line.
			var postTextList = this.mTextEachLines.Take(this.mCurrentLine - 1).ToList<string>();

			foreach (var text in postTextList)
			{
				postText += text + "\n";
			}
			
			// Matches NGUI six-digit colour codes in brackets so the reveal count can jump over
			// them.
			var regex = new System.Text.RegularExpressions.Regex("\\[[a-fA-F0-9]{6}\\]");

			var mc = regex.Matches(line);

			Action<float> onUpdateValue = delegate(float val)
			{
				if (this.mState == State.TALK)
				{
					int currentCharNum = (int)val;

					// Each code at or before the reveal point adds its length. For a line
					// "[FF0000]Hi" at val 1, the match at index 0 with length 8 lifts the count to
					// 9, which shows "[FF0000]H", so a code is never cut in half.
					foreach (System.Text.RegularExpressions.Match m in mc)
					{
						if (currentCharNum >= m.Index)
						{
							currentCharNum += m.Length;
						}
					}

					currentCharNum = Mathf.Clamp(currentCharNum, 0, line.Length);

					var message =  postText + line.Substring(0, currentCharNum);

						// The text sound plays only when the text grew and its total length is a
						// multiple of 3, so it sounds about once every three characters.
						if (m_DoesSupressTalkSE == false
							&& message.Length > this.LabelMessage.text.Length
							&& message.Length % Mathf.Max(1, 3) == 0)
						{
							Singleton<SoundManager>.I.Play(SoundManager.SE.text);
						}

						this.LabelMessage.text = message;
				}
			};
			
			Action onComplete = delegate()
			{
				// Lines remaining go through a line feed; after the last line the item waits for
				// the next input.
				if (this.mCurrentLine < this.mTextEachLines.Count)
				{
					this.UpdateLineFeed(onUpdateSize);
				}
				else
				{
					this.OnCompleteTalk();
				}
			};
			
			// Stops any earlier reveal tween so that two tweens never write the label at once.
			iTween.StopByName(this.gameObject, m_TweenNameUpdateText);
			
			iTween.ValueTo(this.gameObject, iTween.Hash("name", m_TweenNameUpdateText,
			                                            "from", 0,
			                                            "to", line.Length,
			                                            "speed", this.m_MessageSpeed,
			                                            "onupdate", onUpdateValue,
			                                            "oncomplete", onComplete));
		}
	}
	
	/// <summary>
	/// Advances to the next line and calls onUpdateSize. The value tween's update handler ignores
	/// the tweened value and sets the height for mMaxLine, and the next line starts when the tween
	/// completes after mEaseDownTime.
	/// </summary>
	private void UpdateLineFeed(Action onUpdateSize)
	{
		if (this.mState != State.TALK)
		{
			return;
		}
		
		this.mState = State.LINEFEED;
		
		this.mCurrentLine += 1;
		
		onUpdateSize();
		
		Action onComplete = delegate()
		{
			this.UpdateTalk(onUpdateSize);
		};
		
		Action<float> onUpdateValue = delegate(float val)
		{
			if (this.mState == State.LINEFEED)
			{
				this.SpriteWindowBG.height = this.GetWindowSize(this.mMaxLine);
			}
		};

		int height = this.SpriteWindowBG.height;
		int targetHeight = this.GetWindowSize(this.mMaxLine);

		iTween.ValueTo(this.gameObject, iTween.Hash("name", m_TweenNameUpdateSize,
		                                            "from", height,
		                                            "to", targetHeight,
		                                            "time", this.mEaseDownTime,
		                                            "easetype", this.mEaseDownType,
		                                            "onupdate", onUpdateValue,
		                                            "oncomplete", onComplete));
	}

	private void OnCompleteTalk()
	{
		this.mState = State.WAITNEXT;

		this.SpriteNext.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Shout bubbles shake their position in a loop; whisper bubbles pulse their scale back and
	/// forth. Other types get no effect.
	/// </summary>
	private void StartScaleAnimation()
	{
		if (this.mTalkType == UI_Talk.TalkType.SHOUT)
		{
			iTween.StopByName(this.SpriteWindowBG.gameObject, m_TweenScaleAnimationName);

			iTween.ShakePosition(this.SpriteWindowBG.gameObject, iTween.Hash("name", m_TweenScaleAnimationName,
																			   "amount", Vector3.one * ShoutScalingMagnitude,
																			   "islocal", true,
																			   "looptype", iTween.LoopType.loop));
		}
		else if (this.mTalkType == UI_Talk.TalkType.WHISPER)
		{
			iTween.StopByName(this.SpriteWindowBG.gameObject, m_TweenScaleAnimationName);

			iTween.ScaleTo(this.SpriteWindowBG.gameObject, iTween.Hash("name", m_TweenScaleAnimationName,
																					"scale", Vector3.one * WhisperScalingSize,
																					"time", WhisperScalingTime,
																					"islocal", true,
																					"easetype", WhisperScalingEaseType,
																					"looptype", iTween.LoopType.pingPong));
		}
	}

	/// <summary>
	/// Turns off the next marker, voice icon, scale effect and window shake, and resets the scale
	/// so no effect leaves the window distorted.
	/// </summary>
	private void SuppressPartsAction()
	{
		this.SpriteNext.gameObject.SetActive(false);

		this.m_IconVoice.gameObject.SetActive(false);

		iTween.StopByName(this.SpriteWindowBG.gameObject, m_TweenScaleAnimationName);
		
		this.SpriteWindowBG.gameObject.transform.localScale = Vector3.one;

		this.ShakeWindow.SetShakeMode(UI_TalkShake.Mode.NONE);
	}

	/// <summary>
	/// Values follow the life of the bubble; FinishTalk and UpdateTalk test for exact values, not
	/// ranges.
	/// </summary>
	private enum State
	{
		INIT = 0,
		EASEIN,
		
		PREPARED,
		
		TALK,
		LINEFEED,
		
		WAITNEXT,

		FINAL,
	}
}
