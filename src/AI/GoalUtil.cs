/*
 * Static checks shared by goals: whether an owner may pursue goals despite being deprioritized,
 * and whether its awareness of an object meets a given level.
 */
namespace AI {
	public class GoalUtil {
		public GoalUtil() {
		}

		public static bool GetIsPrioritized( Actor contextOwner ) { 
			return ( !contextOwner.Deprioritized || CharacterSpawner.SingleExtraDeprioritizedGuard == contextOwner );
		}

        public static bool AwareOfTarget( Actor contextOwner, UnityEngine.GameObject target, AwarenessLevel minAwareness ) {
            return ( contextOwner.AwarenessMgr.GetObjectAwarenessLevel( target ) >= minAwareness );
        }
    }
}
