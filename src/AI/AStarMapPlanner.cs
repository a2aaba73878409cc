/*
 * Supplies the A* search with neighbors when it runs over planner nodes. Each planner node holds a
 * current and a goal world state, and each neighbor is an action ID cast to a node ID.
 * BuildEffectActionsTable or Initialize must run first so allActions is set, and the build also
 * indexes, once, which actions touch each of the 31 property slots. CountNeighbors fills the
 * shared neighborActions list from that table and sorts it. GetNeighbor then reads from that list
 * by index, so both calls must refer to the same node and run in that order; no per-node search
 * flags are kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AI
{


    public class AStarMapPlanner : AStarMap
    {
        /// <summary>
        /// One list per property slot (31 in all), filled once by BuildEffectActionsTable with the
        /// IDs of actions whose effect flags set that slot.
        /// </summary>
        List<ActionID>[] listEffectActions; // index corresponds to the property effected; includes all actiosn that affect that property.
        /// <summary>
        /// Scratch result of the latest CountNeighbors call, read back by GetNeighbor; cleared at
        /// the start of every count.
        /// </summary>
        List<ActionID> neighborActions;
        /// <summary>
        /// Set after the first build, so later builds only replace allActions and keep the existing
        /// table.
        /// </summary>
        bool effectTableReady;
        /// <summary>
        /// Indexed by ActionID value, and GetAction returns null outside its range; it must be
        /// assigned before any lookup.
        /// </summary>
        List<Action> allActions;

        public AStarMapPlanner()
        {
            listEffectActions = new List<ActionID>[31];
            for (int i = 0; i < 31; i++)
                listEffectActions[i] = new List<ActionID>();

            neighborActions = new List<ActionID>();
            effectTableReady = false;
        }

        public override int CountNeighbors(Actor aiCharacter, AStarNode aStarNode)
        {
            neighborActions.Clear();

            if (aStarNode == null)
            {

                Debug.LogWarning("aStarNode is null");
                return 0;
            }

            AStarNodePlanner plannerNode = (AStarNodePlanner)aStarNode;

            WorldStateProperty currentProperty, goalProperty;

            PROPERTY_KEY key;

            BitArray currentFlags = plannerNode.worldStateCurrent.GetFlags();
            BitArray goalFlags = plannerNode.worldStateGoal.GetFlags();

            // A slot is a candidate only when it is flagged in both states. For each slot where
            // Compare on the two properties returns true, every action that affects that slot and
            // passes its context check against the goal is added.
            for (int i = 0; i < 31; i++)
            {

                if (currentFlags.Get(i) == false || goalFlags.Get(i) == false)
                    continue;

                key = (PROPERTY_KEY)i;

                currentProperty = plannerNode.worldStateCurrent.GetProperty(key);
                goalProperty = plannerNode.worldStateGoal.GetProperty(key);

                if (currentProperty != null && goalProperty != null && currentProperty.Compare(goalProperty))
                {
                    int listCount = listEffectActions[i].Count;
                    for (int j = 0; j < listCount; j++)
                    {
                        ActionID actionID = listEffectActions[i][j];
                        Action action = GetAction(actionID);


                        if (action == null)
                            Debug.Log("Could not get Action instance from ID: " + actionID);
                        else
                        {
                            if (!action.ValidateContextPreconditions(aiCharacter, plannerNode.worldStateGoal))
                                continue;



                            // An action that affects several qualifying slots is added once per
                            // slot, so the list can hold repeats.
                            neighborActions.Add(actionID);
                            // Stops once the list grows past the number of actions; with 5
                            // actions, the sixth entry ends both loops.
                            if (neighborActions.Count > allActions.Count)
                                break;

                        }
                    }
                }

                if (neighborActions.Count > allActions.Count)
                    break;
            }

            // Sorts by descending precedence, so higher-precedence actions come first as
            // neighbors.
            if (neighborActions.Count > 1)
                neighborActions.Sort(CompareActions);
            return neighborActions.Count;
        }

        /// <summary>
        /// Orders by precedence, highest first: precedences 2 and 0.5 give -1, which puts 2 first.
        /// Ties, including unknown IDs, return 0, and List.Sort does not keep their original order.
        /// </summary>
        int CompareActions(ActionID a, ActionID b)
        {
            Action actionA = GetAction(a);
            Action actionB = GetAction(b);

            if (actionA == null || actionB == null)
                return 0;

            float precA = actionA.GetPrecedence();
            float precB = actionB.GetPrecedence();


            if (precA < precB)
                return 1;
            else if (precA > precB)
                return -1;



            return 0;
        }

        public override AStarNodeID GetNeighbor(Actor aiCharacter, AStarNode aStarNode, int neighborIndex, AStarStorage storage)
        {
            // Relies on neighborActions from the preceding CountNeighbors call; neighborIndex must
            // be below the count it returned.
            return ConvertID_ActionToAStarNode(neighborActions[neighborIndex]);
        }

        /// <summary>
        /// The planner keeps no open or closed state per node: setting flags is ignored and every
        /// node reads as Unchecked.
        /// </summary>
        public override void SetFlags(AStarNodeID aStarNodeID, AStarFlags flags, AStarFlags mask)
        {
            
        }

        public override AStarFlags GetFlags(AStarNodeID aStarNodeID)
        {
            return AStarFlags.Unchecked;
        }


        public void BuildEffectActionsTable(List<Action> actions)
        {

            if (actions == null)
            {
                Debug.LogError("actions is null.");
                return;
            }

            // allActions is replaced on every call, even when the table already exists.
            allActions = actions;

            if (effectTableReady)
                return;

            int neighborsCount = actions.Count;
            int j;
            for (int i = 0; i < neighborsCount; i++)
            {
                // Here i is a position in allActions, but the entry stored is action.GetID().
                // Empty slots, such as unregistered actions, are skipped.
                Action action = GetAction((ActionID)i);

                if (action == null)
                    continue;

                WorldState effects = action.GetEffects();

                if (effects == null)
                    continue;

                BitArray effectsFlags = effects.GetFlags();
                if (effectsFlags == null)
                    continue;

                for (j = 0; j < 31; j++)
                {
                    if (effectsFlags.Get(j))
                        listEffectActions[j].Add(action.GetID());
                }

            }

            effectTableReady = true;
        }

        public void Initialize(List<Action> allAIActions)
        {
            allActions = allAIActions;
        }

        public ActionID ConvertID_AStarNodeToAction(AStarNodeID aStarNodeID)
        {
            // Node IDs and action IDs share one numbering, so the casts are direct in both
            // directions.
            return (ActionID)aStarNodeID;
        }

        public AStarNodeID ConvertID_ActionToAStarNode(ActionID actionID)
        {
            return (AStarNodeID)actionID;
        }

        public Action GetAction(ActionID actionID)
        {
            // With 38 entries, IDs 0 through 37 read the list, while 38 or any negative ID gives
            // null.
            return ((int)actionID >= 0 && (int)actionID < allActions.Count) ? allActions[(int)actionID] : null;
        }

        public Action GetAction(AStarNodeID aStarNodeID)
        {
            return GetAction(ConvertID_AStarNodeToAction(aStarNodeID));
        }
    }
}
