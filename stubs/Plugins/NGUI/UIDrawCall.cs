// Part of the NGUI stand-in: a batch of widgets drawn by one panel. Nothing is drawn, so no widget holds one.
public class UIDrawCall
{
	public UIPanel panel;
}
