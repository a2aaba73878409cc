/*
 * Shows its GameObject only while TerminusManager's current phase is one of the listed phases,
 * checking at Awake and again on each phase change event until the object is destroyed.
 */
using UnityEngine;

namespace TorbeRen
{
    public class HaystackPhaseEnable : MonoBehaviour
    {

        [SerializeField]
        private int[] _activePhases;

        // Use this for initialization
        void Awake()
        {
            TerminusManager.OnChangePhase += SetStateForPhase;

            if (Singleton<TerminusManager>.Instance != null)
                SetStateForPhase(Singleton<TerminusManager>.Instance.CurrentPhase);
        }

        void OnDestroy()
        {
            TerminusManager.OnChangePhase -= SetStateForPhase;
        }

        private void SetStateForPhase(int newPhase)
        {
            bool enableGO = false;
            // The increment clause does the comparison and the loop stops at the first match; an
            // empty list keeps the object inactive in every phase.
            for(int i = 0; i < _activePhases.Length && !enableGO; enableGO |= (newPhase == _activePhases[i++])){}
            gameObject.SetActive(enableGO);
        }
    }
}
