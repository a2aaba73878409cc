/*
 * Marks an object that must carry a Collider with one Category value for collision checks.
 */
using UnityEngine;

namespace TorbeRen
{
	[RequireComponent(typeof(Collider))]
	public class ColliderCategory : Singleton<ColliderCategory> {
		public enum Category{
			//コア衝突判定
			StopCircleSpawn,
			//豚衝突判定
			Hog
		}
		public ColliderCategory.Category category;
	}
}
