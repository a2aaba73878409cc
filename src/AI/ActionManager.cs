/*
 * Runs a character's plan. Registered actions sit in a fixed table indexed by ActionID, and
 * scheduled plan steps wait in a pending list kept in descending priority order. Each Execute pass
 * first lets the highest-priority interruptible step, at or above the running priority, replace
 * all active steps. It then moves every pending step that can run alongside the active ones, and
 * finally executes the active steps and retires completed ones. activePriority, set by RunActive
 * and CheckInterrupts, links one pass to the next.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace AI
{
    using UnityEngine.Scripting;

    [Preserve]
    public class ActionManager
    {
        Actor characterOwnerContext;
        List<PlanStep> pending;
        List<PlanStep> active;
        List<Action> availableActions;
        float activePriority;

        public ActionManager(Actor ownerContext)
        {
            pending = new List<PlanStep>();
            active = new List<PlanStep>();
            // Starts with 38 slots, all null, so RegisterAction can place each action at the index
            // of its ID.
            availableActions = new List<Action>(38);
            for (int i = 0; i < 38; i++)
                availableActions.Add(null);
            characterOwnerContext = ownerContext;
        }

        public List<Action> AvailableActions { get { return availableActions; } }


        public void ScheduleAction(PlanStep action)
        {
            // Scans from the back for the last step whose priority is at or above the new one,
            // then inserts after it. With pending priorities 3, 2, 2, a new 2 stops at the last 2
            // and gives 3, 2, 2, 2, so equal priorities stay in arrival order. A new 4 runs past
            // the start and goes to index 0.
            int i = pending.Count - 1;
            for (; i >= 0; i--)
            {
                if (action.action.GetPriority() <= pending[i].action.GetPriority())
                    break;
            }
            pending.Insert(i + 1, action);
        }

        protected void RunActive()
        {
            PlanStep planStep;
            float lowestPriority = 0;
            for (int i = 0; i < active.Count; i++)
            {
                planStep = active.ElementAt(i);
                planStep.action.Execute(characterOwnerContext, planStep.worldState);
                if (planStep.action.IsComplete(characterOwnerContext, planStep.worldState))
                {
                    // The step is removed before Deactivate, and i steps back so the step that
                    // shifts into this index is not skipped.
                    active.Remove(planStep);
                    i--;
                    planStep.action.Deactivate(characterOwnerContext, planStep.worldState);
                }
                else
                    lowestPriority = planStep.action.GetPriority();
            }

            // Ends as the priority of the last still-running step in list order, or 0 when none
            // remain, so with nothing active any pending step of priority 0 or above passes the
            // interrupt check.
            activePriority = lowestPriority;
        }

        protected void CheckInterrupts()
        {
            float priority;
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                PlanStep planStep = pending[i];
                priority = planStep.action.GetPriority();

                // Pending is in descending priority, so the first step below activePriority ends
                // the search.
                if (priority < activePriority)
                    break;

                if (planStep.action.CanInterrupt(characterOwnerContext))
                {


                    // The interrupting step stops every active step, takes their place alone and
                    // sets the new running priority. The loop exits right after, so the cached
                    // count is never used past the removal.
                    int activeCount = active.Count;
                    for (int j = 0; j < activeCount; j++)
                    {
                        PlanStep activeAction = active[j];
                        activeAction.action.Deactivate(characterOwnerContext, activeAction.worldState);
                    }

                    active.Clear();
                    pending.RemoveAt(i);
                    active.Add(planStep);
                    planStep.action.Activate(characterOwnerContext, planStep.worldState);
                    activePriority = priority;

                    break;
                }

            }
        }



        protected void AddAllToActive()
        {
            int count = pending.Count;

            for (int i = 0; i < count; i++)
            {
                PlanStep planStep = pending.ElementAt(i);
                // A step joins only if it and every active step accept each other through
                // CanDoBoth in both directions. With nothing active the first pending step always
                // joins, and later steps are then checked against it.
                bool allowParallel = true;



                int localCount = active.Count;
                for (int j = 0; j < localCount; j++)
                {
                    PlanStep activeAction = active[j];
                    if (!activeAction.action.CanDoBoth(planStep.action) ||
                        !planStep.action.CanDoBoth(activeAction.action))
                    {
                        allowParallel = false;
                        break;
                    }
                }

                if (allowParallel && pending.Remove(planStep))
                {
                    active.Add(planStep);
                    //snuck in count--
                    count--;
                    // Both count and i drop because Remove shifted the next pending step into this
                    // index.
                    i--;

                    planStep.action.Activate(characterOwnerContext, planStep.worldState);
                }
            }
        }

        public virtual void Execute()
        {
            // Interrupts come first so a replacing step is already active when parallel steps are
            // checked against it. RunActive comes last so newly activated steps execute in the
            // same pass.
            CheckInterrupts();
            AddAllToActive();
            RunActive();
        }


        public bool RegisterAction(string actionName)
        {
            Action ai = CreateInstance(actionName);
            if (ai != null)
            {

                // The ID picks the slot: an ID past the table or a slot already taken makes
                // registration fail, and Initialize runs only for the instance that is kept.
                int actionID = (int)ai.GetID();
                if (actionID < availableActions.Count)
                {
                    if (availableActions[actionID] == null)
                    {
                        availableActions[actionID] = ai;
                        ai.Initialize();

                        return true;
                    }
                }

            }

            return false;
        }

        Action CreateInstance(string actionName)
        {
            if (actionName == null)
                return null;

            // Looks up the class by name in the AI namespace of the Assembly-CSharp assembly. An
            // unknown name, an abstract class or a type that is not an Action yields null.
            Type type = Type.GetType("AI." + actionName + ",Assembly-CSharp");
            if (type == null)
                return null;

            if (type.IsAbstract)
                return null;

            return Activator.CreateInstance(type) as Action;
        }

        /// <summary>
        /// Only active steps are checked, so an empty active list counts as valid.
        /// </summary>
        public bool IsPlanValid()
        {
            bool valid = true;
            int remainingCount = active.Count;
            for (int i = 0; i < remainingCount; i++)
            {
                PlanStep planStep = active[i];
                if (!planStep.action.IsValid(characterOwnerContext))
                {
                    valid = false;
                    break;
                }
            }

            return valid;

        }

        public bool IsPlanComplete()
        {
            bool complete = (pending.Count == 0 && active.Count == 0);
            return complete;
        }

        /// <summary>
        /// Pending steps were never activated, so they are dropped without Deactivate.
        /// </summary>
        public void ClearPlan()
        {
            for (int i = 0; i < active.Count; i++)
            {
                PlanStep action = active[i];
                action.action.Deactivate(characterOwnerContext, action.worldState);
            }

            active.Clear();
            pending.Clear();
        }

        public List<string> ActiveActionsToStrings()
        {
            List<string> activeActionStrings = new List<string>();

            if (active != null)
            {

                for (int i = 0; i < active.Count; i++)
                {
                    PlanStep planStep = active[i];
                    Type type = planStep.action.GetType();
                    activeActionStrings.Add(type.ToString());
                }

            }


            return activeActionStrings;

        }
    }
}
