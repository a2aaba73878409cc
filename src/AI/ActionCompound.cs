/*
 * Groups a chain of sub-actions, linked through next, under one action, so list cleanup and
 * parallel checks cover the whole chain.
 */
using System;
using UnityEngine;

namespace AI
{
    using UnityEngine.Scripting;

    [Preserve]
    internal class ActionCompound : Action
    {
        Action subActions;

        public ActionCompound()
            : base()
        {

        }

        public Action SubActions
        {
            get { return subActions; }
            set { subActions = value; }
        }

        /// <summary>
        /// Frees the sub-action chain before the base walks this action's own next chain.
        /// </summary>
        public override void DeleteList()
        {
            if (SubActions != null)
                SubActions.DeleteList();

            base.DeleteList();
        }

        /// <summary>
        /// Returns true only if every sub-action accepts other; an empty chain returns true.
        /// </summary>
        public override bool CanDoBoth(Action other)
        {
            bool canDoBoth = true;
            Action action = SubActions;
            while (action != null)
            {
                if (!action.CanDoBoth(other))
                {
                    canDoBoth = false;
                    break;
                }

                action = action.next;
           }

            return canDoBoth;
        }
    }
}
