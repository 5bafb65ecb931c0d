/// <summary>
/// Drives one sliding log line through a small state machine. Appear sizes the background to the
/// text and slides the line in sideways to its current position. MoveToY shifts it vertically.
/// RemoveStart slides it up to y = hight. iTween calls OnCompleteMove or OnCompleteRemove by name
/// when each slide ends, and these set State to Idle or DestroyWait for the owner to poll. Release
/// clears the tweens and state for reuse.
/// </summary>
public class UI_EventLog : CachedObject
{
    public const float hight = 32.0f;
    public UISprite bg = null;
    public UILabel label = null;
    private UnityEngine.Vector3 basePos;
    public enum State
    {
        AppearWait,
        Appear,
        Idle,
        Move,
        Remove,
        DestroyWait
    }
    public State state = State.AppearWait;

    /// <summary>
    /// Example: with a label 200 wide and isLeft true, the background sits at local x -100, so it
    /// extends leftward from the pivot. The line starts 200 to the right of basePos and slides back
    /// to basePos in 0.5 s after the given delay.
    /// </summary>
    public void Appear(string text, float delay, bool isLeft)
    {
        this.label.text = text;
        this.bg.width = this.label.width;

        if (isLeft)
        {
            this.bg.transform.localPosition = new UnityEngine.Vector3(-this.bg.width * 0.5f, 0, 0);
        }
        else
        {
            this.bg.transform.localPosition = new UnityEngine.Vector3(this.bg.width * 0.5f, 0, 0);
        }

        // The position at call time is the resting place, so the caller must place the object
        // before calling this.
        this.basePos = this.transform.localPosition;
        if (isLeft)
        {
            this.transform.localPosition = this.basePos + new UnityEngine.Vector3(this.label.width, 0, 0);
        }
        else
        {
            this.transform.localPosition = this.basePos + new UnityEngine.Vector3(-this.label.width, 0, 0);
        }
		iTween.MoveTo
		(
			this.gameObject,
			iTween.Hash
			(
				"position", this.basePos,
				"islocal", true,
				"time", 0.5f,
				"delay", delay,
				"oncomplete", "OnCompleteMove"
			)
		);
    }
    void OnCompleteMove()
    {
        this.state = State.Idle;
    }

    public void MoveToY(float localY, float time = 0.3f)
    {
        this.state = State.Move;
		iTween.MoveTo
		(
			this.gameObject,
			iTween.Hash
			(
				"y", localY,
				"islocal", true,
				"time", time,
				"oncomplete", "OnCompleteMove"
			)
		);
    }
    /// <summary>
    /// A flowing removal leaves at once in 0.1 s. Otherwise the line lingers 0.5 s and then takes
    /// 0.3 s.
    /// </summary>
    public void RemoveStart(bool isFlow = false)
    {
        this.state = State.Remove;
        if (isFlow)
        {
			iTween.MoveTo
			(
				this.gameObject,
				iTween.Hash
				(
					"y", hight,
					"islocal", true,
					"time", 0.1f,
					"oncomplete", "OnCompleteRemove"
				)
			);
        }
        else
        {
			iTween.MoveTo
			(
				this.gameObject,
				iTween.Hash
				(
					"y", hight,
					"islocal", true,
					"time", 0.3f,
					"delay", 0.5f,
					"oncomplete", "OnCompleteRemove"
				)
			);
        }
    }
    void OnCompleteRemove()
    {
        this.state = State.DestroyWait;
    }
    void Update()
    {
    }
    public override void Release()
    {
        // Resets to AppearWait and kills pending tweens, so no completion callback from the
        // previous use fires on the recycled object.
        this.state = State.AppearWait;
        Util.RemoveiTween(this.gameObject, true);
        base.Release();
    }
}
