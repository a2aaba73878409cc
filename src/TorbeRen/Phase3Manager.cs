using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// Phase 3: for the time allotted, a satellite passes over each location whose orb was picked
    /// in phase 2, one after the other, each shown while it is over it. At the end the terminus
    /// cinematic loads.
    /// </summary>
    public class Phase3Manager : MonoBehaviour
    {
        public const string CinematicRoom = "m50_terminus_cin_derringer_master";

        /// <summary>
        /// The satellite over one location.
        /// </summary>
        public class Satellite
        {
            public readonly LocationOnGlobe Location;

            public Satellite(LocationOnGlobe location)
            {
                Location = location;
            }
        }

        private static Phase3Manager instance = null;

        [SerializeField]
        private LocationOnGlobe[] locations = new LocationOnGlobe[0];
        [SerializeField]
        private float allottedTime = 180f;

        private Satellite[] satellites = new Satellite[0];
        private float elapsedTime;
        private bool running;

        public static Phase3Manager Instance
        {
            get { return instance; }
        }

        public float ElapsedTime
        {
            get { return elapsedTime; }
        }

        public float AllottedTime
        {
            get { return allottedTime; }
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void Begin()
        {
            System.Collections.Generic.List<Satellite> available = new System.Collections.Generic.List<Satellite>();
            for (int i = 0; i < locations.Length; ++i)
            {
                if (locations[i].Available)
                {
                    available.Add(new Satellite(locations[i]));
                    locations[i].Show();
                }
                else
                {
                    locations[i].Hide();
                }
            }
            satellites = available.ToArray();
            elapsedTime = 0f;
            running = true;
        }

        /// <summary>
        /// The satellite of the time elapsed; null when there is none or the phase is not running.
        /// </summary>
        public Satellite CurrentSatellite()
        {
            if (!running || satellites.Length == 0)
            {
                return null;
            }
            int index = Mathf.Min(Mathf.FloorToInt(elapsedTime / allottedTime * satellites.Length), satellites.Length - 1);
            return satellites[index];
        }

        void Update()
        {
            if (!running)
            {
                return;
            }

            elapsedTime += Time.deltaTime;
            if (elapsedTime >= allottedTime)
            {
                Finish();
            }
        }

        public void Finish()
        {
            if (!running)
            {
                return;
            }

            running = false;
            elapsedTime = allottedTime;
            WorldStateSaveData.LoadRoomWithStandardFade(CinematicRoom);
        }
    }
}
