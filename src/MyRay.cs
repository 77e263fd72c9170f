/*
 * Pairs a 2D origin with a direction, storing both exactly as passed.
 */
using UnityEngine;

public class MyRay
{
    public Vector2 origin;
    public Vector2 direction;

    public MyRay(Vector2 origin, Vector2 direction)
    {
        this.origin = origin;
        this.direction = direction;
    }
}
