/*
 * Gizmo component that stores one of six axis directions and a distance, which defaults to 1. The
 * Direction property lets code read or change the chosen direction.
 */
using System;
using UnityEngine;

public class ZS_OnDrawGizmos_Direction : ZS_OnDrawGizmos
{
    [SerializeField]
    private EDirection  direction;
    [SerializeField]
    private float       distance = 1.0f;

    public ZS_OnDrawGizmos_Direction.EDirection Direction
    {
        get
        {
            return this.direction;
        }
        set
        {
            this.direction = value;
        }
    }

    [Serializable]
    public enum EDirection
    {
        Forward,
        Right,
        Back,
        Left,
        Up,
        Down,
    }
}
