/*
 * Stores a point as a distance d plus two angles in degrees: v is measured from the +Y axis, and h
 * is measured in the XZ plane from +X toward +Z. The Vector3 constructor converts into this form,
 * Direction and GetPos convert back, and Lerp blends two values.
 */
using UnityEngine;

[System.Serializable ()]
public class Polar : System.ICloneable
{
    public float d;
    public float v;
    public float h;

    public Polar ()
    {
    }

    public Polar ( float d_, float v_, float h_ )
    {
        d = d_;
        v = v_;
        h = h_;
    }

    public Polar ( Vector3 pos )
    {
        d = pos.magnitude;
        v = Mathf.Atan2(Mathf.Sqrt(pos.x * pos.x + pos.z * pos.z), pos.y) * Mathf.Rad2Deg;
        h = Mathf.Atan2(pos.z, pos.x) * Mathf.Rad2Deg;
    }

    public object Clone ()
    {
        Polar p = new Polar ();
        p.d = d;
        p.h = h;
        p.v = v;
        return p;
    }
    public Vector3 GetPos ()
    {
        return Direction * d;
    }

    public static Polar Lerp ( Polar a, Polar b, float rate )
    {
        // Angles are blended with LerpAngle, which takes the shorter way around, so blending h
        // from 350 to 10 at rate 0.5 gives 360, the same as 0, rather than 180.
        return new Polar ( Mathf.Lerp ( a.d, b.d, rate ), Mathf.LerpAngle ( a.v, b.v, rate ), Mathf.LerpAngle ( a.h, b.h, rate ) );
    }

    public Vector3 Direction
    {
        get
        {
            return new Vector3 ( Mathf.Sin ( Mathf.Deg2Rad * v ) * Mathf.Cos ( Mathf.Deg2Rad * h ),
                Mathf.Cos ( Mathf.Deg2Rad * v ),
                Mathf.Sin ( Mathf.Deg2Rad * v ) * Mathf.Sin ( Mathf.Deg2Rad * h ) );
        }
    }
}
