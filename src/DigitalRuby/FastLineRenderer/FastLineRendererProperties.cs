using System;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
    /// <summary>
    /// Serializable lets Unity store and edit the group in the inspector.
    /// </summary>
    [Serializable]
    public struct LineGroupList
    {
        public string Description;
        public Vector3 Offset;
        public float LineRadius;
        public Color32 LineColor;
        public float GlowWidthMultiplier;
        public float GlowIntensity;
        public bool AddStartCap;
        public bool AddEndCap;
        public FastLineRendererLineJoin LineJoin;
        public bool Continuous;
        public ReorderableList_Vector3 Points;

        /// <summary>
        /// Use this instead of new LineGroupList(), which leaves radius, colour and glow at zero.
        /// Points, Offset and Description stay at their defaults, so Points is null until assigned.
        /// </summary>
        public static LineGroupList Default()
        {
            return new LineGroupList
            {
                LineRadius = 2.0f,
                LineColor = Color.green,
                GlowWidthMultiplier = 0.0f,
                GlowIntensity = 0.4f,
                AddStartCap = true,
                AddEndCap = true,
                LineJoin = FastLineRendererLineJoin.Round,
                Continuous = true
            };
        }
    }

    /// <summary>
    /// Describe a fast line
    /// </summary>
    public class FastLineRendererProperties
    {
        /// <summary>
        /// Start position
        /// </summary>
        public Vector3 Start;

        /// <summary>
        /// End position
        /// </summary>
        public Vector3 End;

        /// <summary>
        /// Radius of the line
        /// </summary>
        public float Radius = 4.0f;

        /// <summary>
        /// Color of the line
        /// </summary>
        public Color32 Color = UnityEngine.Color.white;

        /// <summary>
        /// Glow effect - zero to disable
        /// </summary>
        public float GlowWidthMultiplier = 4.0f;

        /// <summary>
        /// Glow intensity - zero to disable. For glow to work, glow width above must be greater than zero.
        /// </summary>
        public float GlowIntensityMultiplier = 0.5f;

        /// <summary>
        /// The lifetime of the line, z = absolute lifetime in seconds, x = start time of line, y = fade seconds, w = optional angular velocity in radians per second for lifetime where x > 0 and w > 0
        /// </summary>
        public Vector4 LifeTime = LifeTimeInfinite();

        /// <summary>
        /// Line join parameters
        /// </summary>
        public FastLineRendererLineJoin LineJoin = FastLineRendererLineJoin.AdjustPosition;

        /// <summary>
        /// Line segment type
        /// </summary>
        public FastLineRendererLineSegmentType LineType = FastLineRendererLineSegmentType.Full;

        /// <summary>
        /// Specifies that the line will live forever, you still need to set LifeTime.x to the time the line is spawned.
        /// </summary>
        /// <returns>LifeTime value</returns>
        public static Vector4 LifeTimeInfinite() { return new Vector4(0.0f, 0.0f, float.MaxValue, 0.0f); }

        /// <summary>
        /// Velocity of the start and end positions of the line
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// Angular velocity of the points on the line, only valid if Lifetime.x > 0 and Lifetime.w > 0. Alternatively you can use the LifeTime.w property to set this value.
        /// </summary>
        public float AngularVelocity { set { LifeTime.w = value; } }

        /// <summary>
        /// Sets a lifetime that fades
        /// </summary>
        /// <param name="lifeTime">Life time in seconds</param>
        /// <param name="fadeSeconds">Seconds to fade</param>
        public void SetLifeTime(float lifeTime, float fadeSeconds)
        {
            // x stores the spawn time in seconds since level load, so the lifetime runs from this
            // call. For example, a call at 12.5 with lifeTime 3 ends the line at 15.5.
            LifeTime.x = Time.timeSinceLevelLoad;
            // The fade seconds go in y, alongside the lifetime in z.
            LifeTime.y = fadeSeconds;
            LifeTime.z = lifeTime;
        }
        
        public void SetLifeTime(float lifeTime)
        {
            LifeTime.x = Time.timeSinceLevelLoad;
            // A zero fade makes the line disappear at the end of its lifetime without fading.
            LifeTime.y = 0.0f;
            LifeTime.z = lifeTime;
        }
    }
}
