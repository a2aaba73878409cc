using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// Drives an Actor by goals: it registers the goals and actions named in the inspector,
    /// chooses the most relevant goal every frame (the player's only when her perception changed or
    /// her plan is done, no longer valid or no longer relevant), plans for it when it changes, when
    /// the perception changed or when the plan is done or no longer valid, and runs the scheduled
    /// actions every frame.
    /// </summary>
    public class AICharacter : MonoBehaviour
    {
        /// <summary>
        /// Class names in namespace AI.
        /// </summary>
        [SerializeField] private string[] goalNames;
        [SerializeField] private string[] actionNames;

        private Actor actor;
        private GoalManager goalManager;
        private ActionManager actionManager;
        private AStarMapPlanner planner;
        private AStarMachine machine;
        private Goal currentGoal;
        private List<PlanStep> currentPlan;

        public Goal CurrentGoal { get { return currentGoal; } }

        public GameObject GetGoalTarget()
        {
            return currentGoal != null ? currentGoal.GetGoalTarget() : null;
        }

        private void Start()
        {
            actor = GetComponent<Actor>();
            goalManager = new GoalManager(actor);
            actionManager = new ActionManager(actor);

            if (goalNames != null)
            {
                for (int i = 0; i < goalNames.Length; i++)
                {
                    if (!goalManager.RegisterGoal(goalNames[i]))
                        Debug.LogWarning("Goal not registered: " + goalNames[i], this);
                }
            }

            if (actionNames != null)
            {
                for (int i = 0; i < actionNames.Length; i++)
                {
                    if (!actionManager.RegisterAction(actionNames[i]))
                        Debug.LogWarning("Action not registered: " + actionNames[i], this);
                }
            }

            // Every action is registered by now, so the effect table sees all of them.
            planner = new AStarMapPlanner();
            planner.BuildEffectActionsTable(actionManager.AvailableActions);
            machine = new AStarMachine(planner);
        }

        private void Update()
        {
            bool planComplete = actionManager.IsPlanComplete();
            bool planValid = actionManager.IsPlanValid();
            bool stillRelevant = currentGoal == null || currentGoal.IsStillRelevant();

            // The player's goals follow her commands; other actors choose again every frame.
            if (planComplete || !planValid || !stillRelevant || actor.HasPerceptionChanged() || !actor.IsPlayer())
                Replan(planComplete, planValid, stillRelevant, actor.HasPerceptionChanged());

            actionManager.Execute();
        }

        private void Replan(bool planComplete, bool planValid, bool stillRelevant, bool perceptionChanged)
        {
            if (planComplete && currentGoal != null && currentPlan != null && currentPlan.Count > 0)
            {
                // What the finished plan made true.
                WorldState reached = new WorldState();
                for (int i = 0; i < currentPlan.Count; i++)
                    currentPlan[i].action.ApplyEffects(reached, currentPlan[i].worldState);

                if (currentGoal.IsFulfilled(reached))
                    currentGoal.OnCompleted();
            }

            // A goal that is no longer relevant is not resumed.
            Goal goal = goalManager.FindMostRelevantGoal(stillRelevant ? currentGoal : null, true);
            bool sameGoal = goal != null && goal == currentGoal;

            // A reselected goal keeps the plan it is running, unless the perception changed and
            // the goal asks for a new plan.
            if (sameGoal && !planComplete && planValid && stillRelevant && !(perceptionChanged && goal.CreateNewPlanWhenReselected()))
                return;

            actionManager.ClearPlan();

            if (!sameGoal)
            {
                if (currentGoal != null)
                    currentGoal.OnExited();

                currentGoal = goal;

                if (goal != null)
                {
                    goal.OnSelected();
                    if (actor.IsPlayer())
                        SendMessage("HopeHasNewGoal", goal);
                }
            }

            currentPlan = goal != null ? machine.Plan(actor, goal) : null;
            if (currentPlan == null)
                return;

            for (int i = 0; i < currentPlan.Count; i++)
                actionManager.ScheduleAction(currentPlan[i]);

            actor.OnReplan(currentPlan, sameGoal);
        }
    }
}
