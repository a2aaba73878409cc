using UnityEngine;

namespace BioCamSystem {
	/// <summary>
	/// The overlay shown while a hostile camera is blocked: the time left until control returns.
	/// One instance is shared by every BioCamAI through SharedRef.
	/// </summary>
	public class EvilCameraUI : MonoBehaviour {
		[SerializeField]
		private UILabel timeLabel;

		[SerializeField]
		private UIBasicSprite timeFill;

		public Ref<EvilCameraUI> SharedRef { get; set; }

		public void Show(bool show) {
			gameObject.SetActive(show);
		}

		public void Hide() {
			Show(false);
		}

		/// <summary>
		/// The label shows the whole seconds left; the fill shows the part of the total left.
		/// </summary>
		public void SetTime(float timeLeft, float totalTime) {
			timeLeft = Mathf.Max(0f, timeLeft);
			if (timeLabel != null) {
				timeLabel.text = Mathf.CeilToInt(timeLeft).ToString();
			}
			if (timeFill != null) {
				timeFill.fillAmount = totalTime > 0f ? Mathf.Clamp01(timeLeft / totalTime) : 0f;
			}
		}

		private void OnDestroy() {
			// Lets the next camera that needs the overlay spawn a new one.
			if (SharedRef != null && SharedRef.Value == this) {
				SharedRef.Value = null;
			}
		}
	}
}
