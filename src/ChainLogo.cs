/*
 * Shows the chain count as digit sprites cloned from a hidden template. They are laid out left to
 * right, followed by the exclamation sprite. A count of 1 slides the logo in from the left, every
 * later count pulses the digits, and zero or less tears it down.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChainLogo : MonoBehaviour
{
	int number = 0;
	UISprite spr;
	[SerializeField] Transform numRoot;
	[SerializeField] UISprite numberSprBase;
	[SerializeField] UISprite exclamationSpr;
	List<UISprite> numberSprites = new List<UISprite>();
	Shader gradationFontShader;

	void Awake()
	{
		spr = GetComponent<UISprite>();
		numberSprBase.gameObject.SetActive(false);
	}

	public void SetupNumber(int number_)
	{
		number = number_;
		// The clones are cleared only while the logo is active in the hierarchy. If it is already
		// hidden, they stay in numberSprites until the next count resizes the pool.
		if (number <= 0)
		{
			if (gameObject.activeInHierarchy)
			{
				numberSprites.ForEach(spr => Destroy(spr.gameObject));
				numberSprites.Clear();

				gameObject.SetActive(false);
			}
			return;
		}

		int figure = number;
		List<int> figures = new List<int>();
		// Digits are collected lowest first, so 305 becomes [5, 0, 3]. The loop below reads them
		// in reverse, so sprite 0 shows 3.
		while (figure > 0)
		{
			figures.Add(figure % 10);
			figure = figure / 10;
		}

		// The pool grows from the template or shrinks from the front until it matches the digit
		// count. Every sprite is rewritten below, so it does not matter which ones were removed.
		while (numberSprites.Count != figures.Count)
		{
			if (numberSprites.Count < figures.Count)
			{
				GameObject obj = (GameObject)Instantiate(numberSprBase.gameObject);
				obj.SetActive(true);
				numberSprites.Add(obj.GetComponent<UISprite>());
			}
			else
			{
				Destroy(numberSprites[0].gameObject);
				numberSprites.RemoveAt(0);
			}
		}

		int i = 0;
		float offset = 0.0f;
		for (i = 0; i < figures.Count; i++)
		{
			string plainCaption = "logo_chain_" + figures[(figures.Count - 1) - i];
			numberSprites[i].spriteName = plainCaption;
			numberSprites[i].MakePixelPerfect();
			numberSprites[i].transform.parent = numberSprBase.transform.parent;
			numberSprites[i].transform.localPosition = (Vector3.right * offset);
			numberSprites[i].transform.localScale = Vector3.one;

			// The offset adds up each digit's pixel-perfect width, which places the exclamation
			// sprite right after the last digit.
			offset += numberSprites[i].width;
		}

		exclamationSpr.transform.localPosition = Vector3.right * offset;

		// Only a count of 1 reactivates the logo and slides it from x = -500 to 0 over 0.25 s.
		// Other counts keep its current position and active state.
		if (number == 1)
		{
			transform.localPosition = new Vector3(-500.0f, 0.0f, 0.0f);
			gameObject.SetActive(true);
			iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.25f));
		}

		numRoot.localScale = Vector3.one * 1.1f;
		iTween.ScaleTo(numRoot.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.25f));
	}

	public void SetColor(Color mainColor, Color subColor)
	{
		// The base sprite keeps its own RGB and takes only mainColor's alpha. The digits and the
		// exclamation take mainColor whole.
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, mainColor.a);
		foreach (var sprite in numberSprites)
		{
			sprite.color = mainColor;
		}
		exclamationSpr.color = mainColor;
	}
}
