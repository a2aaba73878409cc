using UnityEngine;
using UnityEngine.UI;

namespace MireillePathUI
{
    /// <summary>
    /// One title and answer of the profile found, zapping in. The longest one ends the text scrub
    /// sound when it is done.
    /// </summary>
    public class ResultField : MonoBehaviour
    {
        public bool longestField;

        [SerializeField]
        private Text titleText = null;
        [SerializeField]
        private Text answerText = null;

        public void OnStart(string title, string answer, MireillePathUIAudioPlayer audioPlayer)
        {
            titleText.text = title;
            answerText.text = answer;

            ZappingUguiText zapping = answerText.GetComponent<ZappingUguiText>();
            if (zapping != null)
            {
                zapping.Show(() =>
                {
                    if (longestField)
                    {
                        audioPlayer.ReleaseEpicTextScrubLoop();
                    }
                });
            }
        }
    }
}
