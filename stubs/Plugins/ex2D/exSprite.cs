// Stand-in for ex2D's sprite: it keeps which element of which atlas it shows, with its plane's state.
public class exSprite : exPlane
{
	public exAtlas atlas;
	public int index = -1;

	/// <summary>
	/// Shows the element at index of the atlas. The stand-in's elements carry no size, so resize leaves width and height as they are.
	/// </summary>
	public void SetSprite(exAtlas atlas, int index, bool resize = true)
	{
		this.atlas = atlas;
		this.index = index;
	}

	/// <summary>
	/// Applies the changed state to the mesh; the stand-in draws nothing, so the state itself is all there is.
	/// </summary>
	public void Commit()
	{
	}
}
