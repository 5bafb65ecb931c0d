// Stand-in for ex2D's nine-sliced border sprite: a plane whose width, colour and scale are kept.
public class exSpriteBorder : exPlane
{
}
