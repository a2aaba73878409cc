/*
 * Drives one answer slot of a scanner-style UI. OnStart configures it once, after Awake has cached
 * the Button. A click asks the Scanner to start its hide animation, and the Button's interactable
 * flag locks the slot against repeat clicks. OnFrameFadeInCoroutine zooms the frame corners in,
 * then takes one of two branches chosen by canFill: it reveals the answer and reports the fill to
 * the Manager, or it flashes a no-data cross and unlocks the slot. Both branches end in
 * OnFrameFadeOutCoroutine, which retracts the corners and calls the scanner's
 * OnScannerShowAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MireillePathUI
{
    /// <summary>
    /// The attribute keeps a Button on this object, which Awake caches and OnStart and OnClickField
    /// depend on.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class InputFieldObject : MonoBehaviour
    {
        [SerializeField] Text titleField = default;
        [SerializeField] Text inputField = default;
        [SerializeField] RectTransform frame = default;
        [SerializeField] Image selectionHighlight = default;
        [SerializeField] RectTransform imageInput_bg = default;
        [SerializeField] RectTransform corner_bg = default;
        [SerializeField] RectTransform noData = default;

        /// <summary>
        /// Each corner tweens between the frame centre (local zero) and its own initPosition.
        /// </summary>
        [SerializeField] FrameCorner corner1 = default;
        [SerializeField] FrameCorner corner2 = default;
        [SerializeField] FrameCorner corner3 = default;
        [SerializeField] FrameCorner corner4 = default;
        [SerializeField] Image correct = default;
        [SerializeField] Image noDataCross = default;

        // 出力される解答
        string answer;
        // 回答出力状態
        bool canFill;

        /// <summary>
        /// Stays null until OnStart runs; while it is null, OnClickField ignores clicks.
        /// </summary>
        Scanner mireillePathScanner;
        Button button;
        MireillePathUIAudioPlayer audioPlayer;
        /// <summary>
        /// Passed to Manager.OnFillCountUp when the answer is revealed.
        /// </summary>
        int index = default;

        public Vector3 FramePosition => frame.transform.position;

        /// <summary>
        /// With fade false this only shows or hides the correct image; the fade animation starts
        /// only when fade is true and the slot is fillable.
        /// </summary>
        public void SetCanFillState(bool isAbleToFill, bool fade)
        {
            canFill = isAbleToFill;
            correct.gameObject.SetActive(canFill);

            if (fade && canFill)
            {
                // 出力可能になったらキラキラアニメーション開始
                var fadeAnimation = correct.GetComponent<UguiFadeAnimation>();
                fadeAnimation.StartFade();
            }
        }

        private void Awake()
        {
            button = GetComponent<Button>();
        }

        /// <summary>
        /// The canFill parameter shadows the field and is routed through SetCanFillState. When
        /// isFilledAtFirst is true, the answer is shown at once and the button is disabled, so the
        /// slot never reacts to clicks.
        /// </summary>
        public void OnStart(string tit, string ans, int inputFieldWidth, bool isFilledAtFirst, bool canFill, Scanner scanner, MireillePathUIAudioPlayer mireillePathAudioPlayer, int index)
        {
            titleField.text = tit;
            titleField.color = Singleton<Manager>.Instance.TextColor;
            var rectTransrorm = imageInput_bg.GetComponent<RectTransform>();
            var originalSize = rectTransrorm.sizeDelta;
            // Only the width changes. For example, an original size of (100, 40) with
            // inputFieldWidth 240 becomes (240, 40).
            rectTransrorm.sizeDelta = new Vector2(inputFieldWidth, originalSize.y);

            answer = ans;
            SetCanFillState(canFill, false);
            correct.material = Singleton<Manager>.Instance.AppMaterial;
            inputField.color = Singleton<Manager>.Instance.TextColor;
            mireillePathScanner = scanner;

            if (isFilledAtFirst)
            {
                inputField.text = answer;
                button.interactable = false;
            }

            // All frame decoration and no-data visuals start hidden, so the fade-in sequence
            // begins from a blank state.
            corner_bg.gameObject.SetActive(false);
            corner1.gameObject.SetActive(false);
            corner2.gameObject.SetActive(false);
            corner3.gameObject.SetActive(false);
            corner4.gameObject.SetActive(false);
            noData.gameObject.SetActive(false);
            noDataCross.gameObject.SetActive(false);

            audioPlayer = mireillePathAudioPlayer;
            this.index = index;

            // Sizes the hover highlight to the input background's current width and height.
            Rect rect = new Rect(selectionHighlight.rectTransform.rect);
            rect.width = imageInput_bg.rect.width;
            rect.height = imageInput_bg.rect.height;
            selectionHighlight.rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
        }

        public void OnHoverField(bool hover)
        {
            selectionHighlight.enabled = hover;
        }

        public void OnClickField()
        {
            // The interactable flag serves as a lock: it is off while a reveal is in progress and
            // after a successful fill.
            if (mireillePathScanner != null && button.interactable)
            {
                audioPlayer.PlayClickSfx();
                // The slot is locked only if the scanner accepts the request; a refused attempt
                // leaves it clickable.
                if (mireillePathScanner.AttemptStartScannerHideAnimation(this))
                {
                    button.interactable = false;
                }
            }
        }

        public IEnumerator OnFrameFadeInCoroutine()
        {
            audioPlayer.PlayHackBoxZoomSfx();
            // In gamepad mode the corners are skipped, but the corner background still appears
            // after the delay.
            if (!InGameOptions.Instance.GamepadMode)
            {
                // フレームコーナー表示
                FrameCornerAnimationIn(corner1);
                FrameCornerAnimationIn(corner2);
                FrameCornerAnimationIn(corner3);
                FrameCornerAnimationIn(corner4);
            }
            // The 0.3 s wait outlasts the corners' 0.2 s tween.
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.3f));

            corner_bg.gameObject.SetActive(true);

            if (canFill)
            {
                // テキスト表示
                inputField.text = answer;
                // The fill is reported once for each reveal that reaches this branch, identified
                // by the index set in OnStart.
                Singleton<Manager>.Instance.OnFillCountUp(index);

                audioPlayer.PlaySingleTextScrub();
                // The callback releases the text scrub loop when the text animation completes.
                inputField.GetComponent<ZappingUguiText>().Show(() => audioPlayer.ReleaseTextScrubLoop());

                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(1.2f));
                StartCoroutine(OnFrameFadeOutCoroutine());
            }
            else
            {
                // NDEの場合
                audioPlayer.PlayNoDataOnSfx();
                // The cross blinks on and off three times in 0.03 s steps, then stays on for 0.4
                // s.
                noDataCross.gameObject.SetActive(true);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.03f));
                noDataCross.gameObject.SetActive(false);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.03f));
                noDataCross.gameObject.SetActive(true);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.03f));
                noDataCross.gameObject.SetActive(false);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.03f));
                noDataCross.gameObject.SetActive(true);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.03f));
                noDataCross.gameObject.SetActive(false);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.03f));
                noDataCross.gameObject.SetActive(true);
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.4f));
                // The fade-out is started without waiting for it, so the cross is hidden and the
                // off sound plays while the corners retract.
                StartCoroutine(OnFrameFadeOutCoroutine());

                noDataCross.gameObject.SetActive(false);
                // Once the off sound is triggered, the slot is unlocked so the player can pick
                // again; the fill branch leaves it locked.
                audioPlayer.PlayNoDataOffSfx();

                // 他の入力欄を選択できるようにする
                button.interactable = true;
            }
        }

        // 薄くなって、ズームが戻る
        IEnumerator OnFrameFadeOutCoroutine()
        {
            // The corners move back to the centre, and each tween's completion handler hides its
            // corner.
            FrameCornerAnimationOut(corner1);
            FrameCornerAnimationOut(corner2);
            FrameCornerAnimationOut(corner3);
            FrameCornerAnimationOut(corner4);

            corner_bg.gameObject.SetActive(false);

            // The scanner is shown again only after this 0.2 s wait, which matches the corners'
            // retract time.
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(0.2f));
            mireillePathScanner.OnScannerShowAnimation();
        }

        void FrameCornerAnimationIn(FrameCorner target)
        {
            target.gameObject.SetActive(true);
            // Each corner starts at the centre and moves outward to its initPosition over 0.2 s,
            // unaffected by the time scale.
            target.transform.localPosition = Vector3.zero;
            iTween.MoveTo(target.gameObject, iTween.Hash("x", target.initPosition.x, "y", target.initPosition.y,
            "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
        }

        void FrameCornerAnimationOut(FrameCorner target)
        {
            // When the tween completes, iTween sends OnFrameCornerAnimationComplete to this
            // object, passing the corner as its parameter.
            iTween.MoveTo(target.gameObject, iTween.Hash("x", 0, "y", 0,
            "islocal", true, "time", 0.2f, "oncomplete", "OnFrameCornerAnimationComplete",
            "oncompletetarget", gameObject, "oncompleteparams", target,
            "easetype", iTween.EaseType.easeInQuad, "ignoretimescale", true));
        }

        void OnFrameCornerAnimationComplete(FrameCorner target)
        {
            // Restores the rest position before hiding the corner; FrameCornerAnimationIn resets
            // it to zero again before the next tween.
            target.transform.localPosition = new Vector3(target.initPosition.x, target.initPosition.y, 0);
            target.gameObject.SetActive(false);
        }
    }
}
