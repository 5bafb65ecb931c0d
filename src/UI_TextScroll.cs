/*
 * Scrolls a UILabel on the same object whose full text is wider than size_max. It shows a run of
 * the text, cut from the end until it fits, whose start index moves forward over time. Update
 * moves through four phases: wait, scroll, wait, then reset and repeat. Nothing happens until
 * SetupTextScroll has found the label.
 */
using UnityEngine;
public class UI_TextScroll : MonoBehaviour
{
	public float	size_max = 100.0f;
	/// <summary>
	/// Characters per second the start index moves, since the integer part of timer_scroll is used
	/// as the index.
	/// </summary>
	private float	speed = 6.0f;
	private float	time_wait_start = 1.0f;
	private float	time_wait_end = 2.0f;
	
	
	private float	timer_scroll = 0.0f;
	private float	timer_wait_start = 1.0f;
	private float	timer_wait_end = 1.0f;
	/// <summary>
	/// -1 never equals a timer value, so the next updateTextScroll always recomputes.
	/// </summary>
	private int	timer_scroll_num = -1;
	
	private UILabel	labelTextDisp;
	
	private string	text_org = string.Empty;
	/// <summary>
	/// Number of characters cut from the end so that the shown part fits size_max.
	/// </summary>
	private int	cut_num = 0;
	private int	cut_num_max = 0;
	private bool	isScroll = false;
	
	/// <summary>
	/// labelTextDisp is assigned only in SetupTextScroll, so this call and the one in Awake return
	/// at once until setup has run.
	/// </summary>
	private void Start()
	{
		ShowupTextScroll();
	}
	
	private void Awake()
	{
		ShowupTextScroll();
	}
	
	/// <summary>
	/// Call after the label text is set: it reads the text, resets every timer and decides whether
	/// scrolling is needed.
	/// </summary>
	public void SetupTextScroll()
	{
		isScroll = false;
		timer_scroll = 0.0f;
		timer_scroll_num = -1;
		timer_wait_start = time_wait_start;
		timer_wait_end = time_wait_end;
		cut_num = cut_num_max = 0;
		text_org = string.Empty;
		
		labelTextDisp = GetComponent<UILabel>();
		if (null == labelTextDisp)	{ return; }
		
		labelTextDisp.UpdateNGUIText();
		text_org = labelTextDisp.text;
		cut_num_max = text_org.Length;
		
		ShowupTextScroll();
	}
	
	public void ShowupTextScroll()
	{
		if (null == labelTextDisp)	{ return; }
		timer_scroll_num = -1;
		
		{
			labelTextDisp.text = text_org;
			isScroll = size_max < labelTextDisp.width;
		}
		
		updateTextScroll();
	}
	
	/// <summary>
	/// Recomputes only when the integer start index changes. It moves cut_num one step at a time,
	/// growing it while the text is too wide and shrinking it while it is narrower, until the width
	/// crosses size_max. For example, 20 characters with start 3 and cut 4 shows 13 characters from
	/// index 3. When no characters are left it resets cut_num to 0, which ends the scroll phase.
	/// </summary>
	private bool updateTextScroll()
	{
		if (null == labelTextDisp)					{ return false; }
		if (!labelTextDisp.isActiveAndEnabled)		{ return false; }
		if (!isScroll)								{ return false; }
		
		bool _flag_over_start = false;
		bool _flag_under_end = false;
		int _cur_num = this.cut_num;
		if (this.timer_scroll_num != (int)this.timer_scroll)
		{
			this.timer_scroll_num = (int)this.timer_scroll;
			for (int _no = 0; _no < this.cut_num_max; ++_no)
			{
				if (_cur_num < 0 || this.cut_num_max - _cur_num - this.timer_scroll_num < 1)
				{
					this.cut_num = 0;
					return false;
				}
				
				{
					labelTextDisp.text
						= text_org.Substring(this.timer_scroll_num, this.cut_num_max - _cur_num - this.timer_scroll_num);
				}
				
				if ( !_flag_under_end && this.size_max < labelTextDisp.width )
				{
					++_cur_num;
					_flag_over_start = true;
					this.cut_num = _cur_num;
				}
				else if ( !_flag_over_start && this.size_max > labelTextDisp.width )
				{
					this.cut_num = _cur_num;
					--_cur_num;
					_flag_under_end = true;
				}
				else
				{
					{
						labelTextDisp.text = text_org.Substring(this.timer_scroll_num, this.cut_num_max - this.cut_num - this.timer_scroll_num);
					}
					return true;
				}
			}
		}
		return false;
	}
	private void Update()
	{
		if (null == this.labelTextDisp)			{ return; }
		// A cut_num of zero means the text now fits, so scrolling stops and the end wait runs
		// before the cycle restarts.
		if (isScroll)
		{
			if (this.timer_wait_start > 0.0f)
			{
				this.timer_wait_start -= Time.deltaTime;
			}
			else if (this.cut_num > 0)
			{
				this.timer_scroll += Time.deltaTime * this.speed;
			}
			else if (this.timer_wait_end > 0.0f)
			{
				this.timer_wait_end -= Time.deltaTime;
			}
			else
			{
				this.timer_scroll = 0.0f;
				this.timer_wait_start = time_wait_start;
				this.timer_wait_end = time_wait_end;
			}
			this.updateTextScroll();
		}
	}
}
