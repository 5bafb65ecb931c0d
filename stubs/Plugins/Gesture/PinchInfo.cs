// Part of the touch-gesture plug-in stand-in: the data of a pinch event, the change in the distance
// between the two fingers in pixels since the last event (positive when they move apart).
public class PinchInfo
{
	public float magnitude;

	public PinchInfo(float magnitude)
	{
		this.magnitude = magnitude;
	}
}
