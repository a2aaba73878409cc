/*
 * Runs each instance through the cycle Outside, Entering, Inside, Leaving and back to Outside
 * around the spawn point it is currently using. BeginEntering and BeginLeaving check the current
 * state, record the point and throw on an invalid transition. CompleteEnter and CompleteExit set
 * the final state without checking it, clear the point and then tell the plan. ExitLevelNow drops
 * straight to Outside from any state, clears the plan and despawns the object if it has a Spawnee.
 */
using UnityEngine;

public class SpawnPointTraverser : MonoBehaviour
{
    public enum State
    {
        Outside,
        Entering,
        Inside,
        Leaving
    }
    
    // The plan being followed.
    private SpawnPointPlan plan;

    // Point that is being interacted with.
    private SpawnPoint interactingPoint;

    // Current state.
    private State status;

    public SpawnPointPlan Plan
    {
        get { return plan; }
        set { plan = value; }
    }

    public SpawnPoint InteractingPoint
    {
        get { return interactingPoint; }
        set { interactingPoint = value; }
    }

    public State Status
    {
        get { return status; }
    }

    public void BeginEntering(SpawnPoint point)
    {
        // Entering may start from Outside, or again from Entering; a repeat call with the same
        // point changes nothing.
        if (status == State.Leaving || status == State.Inside)
        {
            throw new System.Exception(string.Format("Invalid transition from {0} to {1}.",
                status, State.Entering));
        }

        // Once entering has begun, the point is fixed until CompleteEnter clears it.
        if (status == State.Entering && interactingPoint != point)
        {
            throw new System.Exception("Interaction point changed.");
        }

        interactingPoint = point;
        status = State.Entering;
    }

    // Alias for CompleteEnter(interactingPoint).
    public void CompleteEnter()
    {
        CompleteEnter(interactingPoint);
    }

    public void CompleteEnter(SpawnPoint enteredPoint)
    {
        // The point is cleared before the plan is told, so the plan receives the point only
        // through the argument.
        status = State.Inside;
        interactingPoint = null;
        plan.EnteredLevel(enteredPoint);
    }

    public void BeginLeaving(SpawnPoint point)
    {
        if (status == State.Entering || status == State.Outside)
        {
            throw new System.Exception(string.Format("Invalid transition from {0} to {1}.",
                status, State.Leaving));
        }

        if (status == State.Leaving && interactingPoint != point)
        {
            throw new System.Exception("Interaction point changed.");
        }

        interactingPoint = point;
        status = State.Leaving;
    }

    public void CompleteExit()
    {
        status = State.Outside;
        // The point is copied before it is cleared, so ExitedLevel still receives the point that
        // was left.
        SpawnPoint exitedPoint = interactingPoint;
        interactingPoint = null;
        plan.ExitedLevel(exitedPoint);
    }
    
    public void ExitLevelNow()
    {
        status = State.Outside;
        interactingPoint = null;
        plan.Clear();

        Spawnee spawnee = GetComponent<Spawnee>();
        if (spawnee != null)
        {
            spawnee.Despawn();
        }
    }

    
}
