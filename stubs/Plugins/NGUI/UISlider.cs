// Part of the NGUI stand-in: a progress bar the player sets by dragging its thumb.
public class UISlider : UIProgressBar
{
}
