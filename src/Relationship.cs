/*
 * Pairs each relationship type with a display colour. Infos lists Friend, Enemy and None in enum
 * order, so Infos[(int)type] finds each of them, and Max has no entry.
 */
using UnityEngine;
using System;
public class Relationship
{
    public enum Type
    {
        Friend, Enemy, None, Max,
    }
    public static Relationship[] Infos =
    {
        new Relationship( Type.Friend )     { color = new Color( 0.25f, 0.5f, 1.0f ), },
        new Relationship( Type.Enemy )      { color = new Color( 1.0f, 0.5f, 0.5f ), },
        new Relationship( Type.None )       { color = Color.white, },
    };
    public Relationship ( Type type ) { this.type = type; }

    public Type type = Type.None;
    public Color color { get; set; }
}
