/*
 * Slides a text banner from just outside the left or right edge of the parent panel to the panel's
 * horizontal centre, at row y. state starts as AppearWait, becomes Appear when the delayed tween
 * begins, and becomes Idle when it lands.
 */
using UnityEngine;

public class UI_BossAppearLog : MonoBehaviour {
    public const float hight = 32f;
    public enum State {
        AppearWait,
        Appear,
        Idle,
    }

    [SerializeField]
    UISprite bg;

    [SerializeField]
    UILabel label;

    Vector3 endPos;

    public UIPanel parentPanel;

    public State state;
    
	void Start () {
	
	}

    public void Appear(string text, float delay, float y,  bool isRight) {
        label.text = text;
        // The background sprite is sized to the label's width after the text is set.
        bg.width = (int)label.width;

        // The start x is half the panel width plus half the label width, so the label begins just
        // off-screen. With a 600-wide panel and a 200-wide label, x is ±400.
        transform.localPosition = new Vector3((isRight ? 1f : -1f) * (parentPanel.width / 2f + label.width / 2), y, 0);
        endPos = new Vector3(0 , y, 0);

        // iTween calls the onstart and oncomplete methods by name on this GameObject.
        iTween.MoveTo(gameObject, iTween.Hash(
            "position", endPos,
            "islocal", true,
            "time", 0.5f,
            "delay", delay,
            "onstart", "OnStartAppear",
            "oncomplete", "OnCompleteMove"
            ));
    }

    void OnStartAppear() {
        state = State.Appear;
    }

    void OnCompleteMove() {
        state = State.Idle;
    }
	
	void Update () {
        
	
	}
}
