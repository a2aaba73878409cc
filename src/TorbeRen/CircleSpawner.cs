/*
 * Builds a row of Circle instances at start. They are spaced evenly along the parent's local z
 * axis, ahead of a wrap point. Each one gets the particle source, the particle parent, the wrap
 * point, the speed and the spawn length.
 */
using UnityEngine;
using ParticlePlayground;

namespace TorbeRen
{
	//発射機構に関するスクリプト
	public class CircleSpawner : Singleton<CircleSpawner>
	{
		//単発に使うのではなく、生成される円の半径と同じに設定すると良い
		const float spawnLength = 100f;
		//円の数
		public int number = 12;
		//円の移動速度,この差が大きい時に面白く見えるかも
		public float speed = 16f;
		//パーティクルの生成元
		[SerializeField] ParticlePlayground.PlaygroundParticlesC playgroundParticlesC;
		//パーティクルのスポーン位置の親
		[SerializeField] Transform _particleSpawnParent;
		//生成する円
		[SerializeField] Circle _circle;
		//円を生成するの親
		[SerializeField] Transform _circleSpawnParent;
		//生成位置の原点
		[SerializeField] Transform _circleSpawnWrapPoint;

		void Start()
		{
			Transform parent = _circleSpawnParent != null ? _circleSpawnParent : this.transform;
			// The wrap point is turned into the parent's local space so its z can be offset in the
			// same space the circles' localPosition uses.
			Vector3 wrapPoint = parent.InverseTransformPoint (_circleSpawnWrapPoint.position);
			for (int i = 0; i < number; i++) {
				Circle neoCircle = Instantiate (_circle);
				neoCircle.transform.parent = parent;
				// With number 12 and spawnLength 100 the step is about 8.33, so circles sit from
				// wrapPoint.z + 8.33 to wrapPoint.z + 100; i + 1 keeps the first one off the wrap
				// point.
				float posOffset = wrapPoint.z + (spawnLength / number) * (i + 1);
				neoCircle.transform.localPosition = new Vector3 (0f, 0f, posOffset);
				neoCircle.Initialize (playgroundParticlesC, _particleSpawnParent, _circleSpawnWrapPoint, speed, spawnLength);
			}
		}
	}
}
