// Stand-in for Particle Playground's particle system: keeps its particle count and mask; no particle is drawn (render only).
using UnityEngine;

namespace ParticlePlayground
{
	public class PlaygroundParticlesC : MonoBehaviour
	{
		public int particleCount;
		public int particleMask;
	}
}
