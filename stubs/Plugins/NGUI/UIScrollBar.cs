// Part of the NGUI stand-in: a bar that shows and sets how far a scroll view is scrolled.
public class UIScrollBar : UIProgressBar
{
}
