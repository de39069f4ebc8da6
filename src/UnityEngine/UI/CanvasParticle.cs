/*
 * Plain data holder for one UI particle's position, size, motion, shape vertices, lifetime, spin,
 * colours and animation start time.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	public class CanvasParticle {

		public Vector2 ParticlePosition;
		
		public float ParticleSize; 
		public float ParticleRandomSize;
		
		public Vector2 ParticleVelocity;
		
		public Vector2[] ParticleVertices;

		/// <summary>
		/// Start and total lifetime are stored separately, so remaining life can be derived from
		/// them.
		/// </summary>
		public float ParticleStartLife;
		public float ParticleTotalLife;
		
		public float ParicleRotation;
		public float ParticleSpinVel;
		
		public Color ParticleColor;
		public Color ParticleOriginalColor;
		public float ParticleAlpha;

		public float BeginAnimTime;

	}
}
