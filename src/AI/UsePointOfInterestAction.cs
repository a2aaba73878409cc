/*
 * Runs a generic timed point of interest use, with or without an animation. Each update adds to
 * TimeUsingPoi on the actor and decides completion from the POI's Duration and from whether its
 * animation loops or has finished playing. Completion records a successful hiding spot
 * investigation where relevant. End releases the POI, clears animation parameters and zeroes the
 * timer.
 */
using UnityEngine;

namespace AI {
    [UnityEngine.Scripting.Preserve]
    public class UsePointOfInterestAction : UseSmartObjectAction {
        
        public UsePointOfInterestAction() {
            id = ActionID.UsePointOfInterest;
        }

        protected override Component GetComponentOfInterest(GameObject contextualData) {
            return contextualData.GetComponent<PointOfInterest>();
        }
        
        protected override bool ShouldAlignAnimation(Actor context, UseSmartObjectActionData data) {
            PointOfInterest poi = data.Component as PointOfInterest;
            // Aligns only if the actor has an animation for the POI's animation id.
            return context.HasAnimation(poi.GetAnimationId());
        }

        protected override void BeginSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            base.BeginSmartObjectInteraction(context, data);
            PointOfInterest smartObject = data.Component as PointOfInterest;
            context.RequestPOIUse(smartObject);
            context.BeginPOIInteraction(smartObject);
        }

        protected override void UpdateSmartObjectInteraction(Actor context, UseSmartObjectActionData data) {
            PointOfInterest smartObject = data.Component as PointOfInterest;
            context.UpdatePointOfInterestOnUse(smartObject);
            IAnimationPlaybackData animData = context.GetPlaybackData(smartObject.GetAnimationId());
            bool usesAnimation = animData != null;
            bool isPlayingAnim = usesAnimation && context.IsPlayingAnimation(animData, false);
            bool isEndingAnim = usesAnimation && context.IsEndingAnimation(animData);
            
            // StartedAnimation stays true once set, so later frames remember that the animation
            // began even after it stops.
            if (usesAnimation && isPlayingAnim) {
                data.StartedAnimation = true;
            }
            bool finish;
            // The comparison uses the time before this frame's delta is added below, so with
            // Duration 2 a use at 1.98 s continues for one more frame.
            if(context.TimeUsingPoi < smartObject.Duration) {
                if (usesAnimation && !animData.Loops && data.StartedAnimation) {
                    bool justPlayAnimOnce = isEndingAnim || !isPlayingAnim;
                    // Before the duration ends, a non-looping animation that has started and is
                    // ending or stopped has its parameters cleared, so it plays only once.
                    if (justPlayAnimOnce) {
                        context.ClearPoiAnimationParameters(smartObject);
                    }
                }
                finish = false;
            } else if (!usesAnimation) {
                finish = true;
            } else {
                // After the duration, a looping animation finishes at once, while a non-looping
                // one waits until it has started and then stopped or begun ending.
                if (animData.Loops) {
                    //animation will loop, go!
                    finish = true;
                } else {
                    if (data.StartedAnimation) {
                        //if animation has ended, or has stopped play, move on!
                        finish = !isPlayingAnim || isEndingAnim;
                    } else {
                        finish = false;
                    }
                }
            }
            context.TimeUsingPoi += Time.deltaTime;
            if (finish) {//continue
                data.State = Actor.SmartObjectUseState.Completed;
            }
        }
        
        protected override void CompleteUseSmartObject(Actor context, UseSmartObjectActionData data) {
            PointOfInterest smartObject = data.Component as PointOfInterest;
            // Hiding spots record a successful investigation here, before the actor's POI use
            // completes.
            if (smartObject.IsHidingSpot) {
                context.SuccessfullyInvestigatedHidingSpot(data.Component as PointOfInterest);
            }
            context.CompleteUsePOI();
            base.CompleteUseSmartObject(context, data);
        }
        
        protected override void EndUsingSmartObject(Actor context, UseSmartObjectActionData data) {
            PointOfInterest smartObject = data.Component as PointOfInterest;
            context.RequestPOIUse(null);
            if (smartObject.IsHidingSpot) {
                context.EndInvestigateHidingSpot(smartObject);
            }
            context.ClearPoiAnimationParameters(smartObject);
            context.TimeUsingPoi = 0f;
            base.EndUsingSmartObject(context, data);
        }

    }

}
