/*
 * Rotates a 2D vector about the origin by an angle in degrees, through the standard rotation
 * matrix.
 */
using System;
using UnityEngine;

namespace Syreza
{
    /// <summary>Vector helpers.</summary>
    public static class Vector2Extensions
    {
        /// <summary>The vector turned counter-clockwise by the given degrees.</summary>
        public static Vector2 Rotate(this Vector2 vector, float degrees)
        {
            double radians = degrees * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            // For 90 degrees cos is 0 and sin is 1, so (1, 0) becomes about (0, 1).
            return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
        }
    }
}
