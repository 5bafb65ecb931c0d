// Stand-in for ex2D's nine-sliced border sprite: a plane whose width, colour and scale are kept.
public class exSpriteBorder : exPlane
{
	/// <summary>
	/// Applies the changed state to the mesh; the stand-in draws nothing.
	/// </summary>
	public void Commit()
	{
	}
}
