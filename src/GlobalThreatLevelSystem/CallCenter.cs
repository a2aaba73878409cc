using System.Collections.Generic;

namespace GlobalThreatLevelSystem
{
    /// <summary>
    /// The radio calls in progress to the global threat level: guards calling for help and
    /// cameras raising the alarm. Only a few callers get through at once; a call that ends with
    /// success raises the threat level.
    /// </summary>
    public class CallCenter
    {
        private readonly GlobalThreatLevelManager manager;
        private readonly int maxSimultaneousCalls;
        private readonly List<object> callers = new List<object>();

        public CallCenter(GlobalThreatLevelManager manager, int maxSimultaneousCalls)
        {
            this.manager = manager;
            this.maxSimultaneousCalls = maxSimultaneousCalls;
        }

        public bool CanTakeCall()
        {
            return callers.Count < maxSimultaneousCalls;
        }

        public int GetCurrentCallerCount()
        {
            return callers.Count;
        }

        public void StartCall(object caller)
        {
            if (!callers.Contains(caller))
            {
                callers.Add(caller);
            }
        }

        /// <summary>
        /// Ends the caller's call, if it has one, without any effect on the threat level.
        /// </summary>
        public void EndCall(object caller)
        {
            callers.Remove(caller);
        }

        /// <summary>
        /// Ends the caller's call; a successful call that got through raises the threat level by
        /// threatLevelRaise steps, counted from the default (a camera counts from the current
        /// level).
        /// </summary>
        public void EndCall(object caller, int threatLevelRaise, bool success, ThreatContext context = ThreatContext.GENERIC)
        {
            bool wasCalling = callers.Remove(caller);
            if (wasCalling && success && threatLevelRaise > 0)
            {
                if (context == ThreatContext.CAMERA)
                {
                    threatLevelRaise += manager.CompareCurrentThreatLevelToDefault();
                }
                manager.SetThreatLevelRelativeToDefault(threatLevelRaise, false);
            }
        }
    }
}
