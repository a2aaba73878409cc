/*
 * Makes an actor look toward a disturbance for a timed span, choosing the span and the style from
 * what the disturbance object is. Activate inspects the GameObject held in the goal's
 * DisturbanceExists property (patrol point, captive, unconscious guard, awareness level,
 * distraction, or the player's captor) and sets lookAtTime and the low-awareness flag. Each frame,
 * Execute steers the head and heading toward that same object, while IsComplete advances the
 * shared timer against lookAtTime. Deactivate stops the look, ends the special mode that matches
 * the object, and clears the investigation target.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace AI
{
	[Preserve]
	public class LookAtAction : Action
	{
		/// <summary>
		/// Set in Activate when the disturbance has Low awareness; IsComplete then also waits on
		/// the actor's low-awareness check.
		/// </summary>
		private bool basedOnLowAwarenessVisibility;
		/// <summary>
		/// Seconds elapsed since Activate; it is reset on Activate and whenever the look time runs
		/// out.
		/// </summary>
		private float timer;
		/// <summary>
		/// Duration in seconds chosen in Activate; the constructor leaves it unset, so it only
		/// holds a meaningful value after Activate.
		/// </summary>
		private float lookAtTime;

		public LookAtAction() : base()
		{
			id = ActionID.LookAtDisturbance;
			priority = 1;
			canInterrupt = false;
			
			timer = 0.0f;
		}

		public override bool IsValid(Actor context)
		{
			return true;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Satisfies DisturbanceExists with a Variable reference back to the same key.
			effects.SetProperty(PROPERTY_KEY.DisturbanceExists, PROPERTY_TYPE.Variable, PROPERTY_KEY.DisturbanceExists);
		}

		public override void ApplyPreconditions(Actor context, WorldState worldStateGoal)
		{
			base.ApplyPreconditions(context, worldStateGoal);

			WorldStateProperty disturbanceProperty = worldStateGoal.GetProperty(PROPERTY_KEY.DisturbanceExists);
			if (disturbanceProperty != null)
			{
				//use the contextual object here, because it's not live and in the world
				if (disturbanceProperty.contextualData != null)
				{
					PatrolPoint pp = disturbanceProperty.contextualData.GetComponent<PatrolPoint>();
					if (pp != null)
					{
						// A sentry already standing on one of its assigned patrol points looks
						// from where it is; every other actor gets a move to the patrol point
						// added as a precondition.
						if (!(context.AssignedPatrolIsSentry() && context.OnAnyAssignedPatrolPoint()))
						{
							//add precondition for moving to target
							worldStateGoal.SetProperty(PROPERTY_KEY.AtTargetPosition, PROPERTY_TYPE.Variable, disturbanceProperty.contextualData);
						}
					}
				}
			}
			else
			{
				Debug.LogError(string.Format("[LookAtAction] Property {0} not found in world state goal.", PROPERTY_KEY.DisturbanceExists.ToString()));
			}
		}

		public override bool IsComplete(Actor context, WorldState goal)
		{
			// The timer advances by frame time, so with lookAtTime 2.0 at 60 fps it passes the
			// limit on about the 121st call.
			timer += Time.deltaTime;

			bool isComplete = false;
			if (timer > lookAtTime)
			{
				timer = 0.0f;
				isComplete = true;
			}

			// When the timer has elapsed for a low-awareness look, the actor decides. If it
			// answers false, the timer has already been reset to zero, so another full lookAtTime
			// must pass before the next check.
			if (isComplete && basedOnLowAwarenessVisibility)
			{
				WorldStateProperty disturbanceProperty = goal.GetProperty(PROPERTY_KEY.DisturbanceExists);
				if (disturbanceProperty != null)
				{
					if (disturbanceProperty.contextualData != null)
					{
						isComplete = context.IsLookAtOnLowAwarenessComplete(disturbanceProperty.contextualData);
					}
					else
					{
						Debug.LogError("No contextualData on LookAt action.");
						isComplete = false;
					}
				}
				else
				{
					Debug.LogError("No property of DisturbanceExists found on LookAt action.");
					isComplete = false;
				}
			}

			return isComplete;
		}

		public override void Activate(Actor context, WorldState goal)
		{
			// Reset here so a reused action instance starts counting from zero.
			timer = 0.0f;

			if (context != null)
			{
				basedOnLowAwarenessVisibility = false;

				// Only the medium-or-higher awareness branch changes this scale, and the scale
				// only affects the random duration.
				float lookAtTimeScale = 1.0f;
 
				WorldStateProperty disturbanceProperty = goal.GetProperty(PROPERTY_KEY.DisturbanceExists);
				bool shouldRandomLook = true;
				if (disturbanceProperty != null)
				{
					GameObject go = disturbanceProperty.contextualData;
					if (go != null)
					{
						if (!context.IsPlayer())
						{
							//don't need to do awareness calculations for the player
							PatrolPoint pp = go.GetComponent<PatrolPoint>();
							if (pp != null)
							{
								lookAtTime = context.BeginLookAtPatrolPoint(pp);
								shouldRandomLook = false;
							}
							else if (context.AwarenessMgr != null)
							{
								AwarenessLevel awareness = context.AwarenessMgr.GetObjectAwarenessLevel(go);
								Actor objectActor = go.GetComponent<Actor>();

								// The captive and unconscious-guard checks come before the
								// awareness tests, so those cases get their own timed look
								// whatever the awareness level is.
								if ( objectActor != null && objectActor == context.Captive )
								{
									shouldRandomLook = false;
									lookAtTime = context.BeginLookAtWithCaptive();
								}
								else if ( objectActor != null && !objectActor.IsPlayer() && objectActor.IsUnconscious() )
								{
									shouldRandomLook = false;
									lookAtTime = context.BeginLookAtUnconsciousGuard();
								}
                            	else if(awareness == AwarenessLevel.Low)
								{
                                    basedOnLowAwarenessVisibility = true;
                                    context.LookAtLowPriorityEnter();
									shouldRandomLook = false;

									// A fixed 2 seconds passes before the low-awareness completion
									// check begins.
									lookAtTime = 2.0f;
								}
								else if(awareness >= AwarenessLevel.Med)
								{
									// Shortens the random look: with GetMaxLookAtTime at 5, the
									// span falls between 0.4 and 2.0 seconds.
									lookAtTimeScale = 0.4f;
									context.LookAtMediumPriorityEnter();

									//For medium and above we just want a normal random look around
									shouldRandomLook = true;
								}
								else
								{
									// For awareness that is neither Low nor Medium-or-above, a
									// Distraction supplies its own duration; any other object
									// falls back to a random look.
									Distraction d = go.GetComponent<Distraction>();                                   
									if (d != null)
									{
										shouldRandomLook = false;
										lookAtTime = d.GetLookAtTime();
									}
									else
									{
										shouldRandomLook = true;
									}

								}
							}
							else
							{
								shouldRandomLook = true;
							}
						}
						else
						{
							//player handled differently for now
							if (context.Captor != null)
							{
								shouldRandomLook = false;
								// A captured player looks for a fixed 3 seconds; Execute aims the
								// look at the captor's vision reference.
								lookAtTime = 3.0f;
							}
							else
							{
								shouldRandomLook = true;
							}
						}
					}
					else
					{
						shouldRandomLook = true;
					}
				}
				else
				{
					shouldRandomLook = true;
				}


				if (shouldRandomLook)
				{
					//if we don't have a time set for lookAtTime, then do a standard calculate
					lookAtTime = Random.Range(1.0f, context.GetMaxLookAtTime()) * lookAtTimeScale;
				}
			}
		}

		public override void Execute(Actor context, WorldState goal)
		{
			WorldStateProperty disturbanceProperty = goal.GetProperty(PROPERTY_KEY.DisturbanceExists);
			if (disturbanceProperty != null)
			{
				GameObject go = disturbanceProperty.contextualData;
				if (go != null)
				{
					if (!context.IsPlayer())
					{
						Actor soundTarget = go.GetComponent<Actor>();
						if (soundTarget != null)
						{
							// Actors are tracked through their vision reference, and the body only
							// turns when a turn animation will play.
							context.LookAt(soundTarget.VisionReference.gameObject, true);

							// The height difference is dropped so the requested heading stays
							// horizontal.
							Vector3 disturbancePosition = soundTarget.transform.position - context.transform.position;
							disturbancePosition.y = 0.0f;
							context.SetRequestedHeadingIfWillPlayTurn(disturbancePosition);
						}
						else
						{
							PatrolPoint pp = go.GetComponent<PatrolPoint>();
							if (pp != null)
							{
								context.UpdateLookAtPatrolPoint(pp);
							}
							else
							{
								if ( go.GetComponent<Distraction>() != null )
								{
									Vector3 disturbancePosition = go.transform.position - context.transform.position;
									disturbancePosition.y = 0.0f;
									// Unlike the actor case, a distraction forces a heading change
									// toward it.
									context.SetRequestedHeading(disturbancePosition, true);
									context.LookAt( go, false);
								}
								else
								{	
									// An object with no Actor, PatrolPoint or Distraction gets a
									// generic look around.
									context.LookAround();
								}

								
							}
						}
					}
					else
					{
						//player handled differently for now
						if (context.Captor != null)
						{
							context.LookAt(context.Captor.VisionReference.gameObject, false);
						}
						else
						{
							context.LookAround();
						}
					}
				}
				else
				{
					//disturbance doesn't exist
					context.LookAround();
				}
			}
		}

		public override void Deactivate(Actor context, WorldState goal)
		{
			// Stopped before the mode-specific end calls, so the look target is released whatever
			// the object is.
			context.StopLookAt();

			WorldStateProperty disturbanceProperty = goal.GetProperty(PROPERTY_KEY.DisturbanceExists);
			if (disturbanceProperty != null && disturbanceProperty.contextualData != null)
			{
				PatrolPoint pp = disturbanceProperty.contextualData.GetComponent<PatrolPoint>();
				if (pp != null)
				{
					context.EndLookAtPatrolPoint(pp);
				}
				else
				{
					Distraction distraction = disturbanceProperty.contextualData.GetComponent<Distraction>();
					if (distraction != null)
					{
						context.OnDistracted(distraction);
					}
					else
					{
						Actor objectActor = disturbanceProperty.contextualData.GetComponent<Actor>();
						// Uses the same captive and unconscious-guard tests as Activate, so these
						// End calls mirror the Begin calls made there.
						if (objectActor != null && objectActor == context.Captive)
						{
							context.EndLookAtWithCaptive();
						}
						else if (objectActor != null && !objectActor.IsPlayer() && objectActor.IsUnconscious())
						{
							context.EndLookAtUnconsciousGuard();
						}
					}
				}

				// Cleared for every disturbance object, patrol points included.
				context.ClearInvestigationTarget(disturbanceProperty.contextualData);
			}
		}
	}
}
