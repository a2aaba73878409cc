/*
 * Marks an object as a drone data point and keeps a static list, Faces, of the instances that are
 * enabled. Enabling adds the instance once, and disabling removes it. When the list becomes empty,
 * it is trimmed. On Awake, the name is replaced by a localized string when a localization id is
 * set and found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drone
{
	public class DroneDataPoint : MonoBehaviour, IDroneDataPoint
	{
		static readonly List<IDroneDataPoint> _faces = new List<IDroneDataPoint>();

		public static IList<IDroneDataPoint> Faces { get { return _faces; } }

		[SerializeField]
		private string _name;
		[LocId, SerializeField]
		private string _nameLoc;

		private Collider _collider;

		public string Name { get { return _name; } }
		public Transform Transform { get { return transform; } }

		public Bounds Bounds
		{
			// Without a collider, returns a 0.01-unit cube centred on the object's position.
			get { return _collider != null ? _collider.bounds : new Bounds(transform.position, new Vector3(0.01f, 0.01f, 0.01f)); }
		}

		void Awake()
		{
			Localize();

			_collider = GetComponent<Collider>();
		}

		void Localize()
		{
			string localizedString;
			if (!string.IsNullOrEmpty(_nameLoc) && HardcodedLocalizedTextManager.getLocalizedString(_nameLoc, out localizedString))
			{
				_name = localizedString;
			}
		}

		void OnEnable()
		{
			if (!_faces.Contains(this))
			{
				_faces.Add(this);
			}
		}

		void OnDisable()
		{
			_faces.Remove(this);

			if (_faces.Count == 0)
			{
				_faces.TrimExcess();
			}
		}
	}
}
