/*
 * Checks that work added or removed with the urgent flag sets Changed and that urgent work comes
 * out of GetNextWork before routine work.
 */
using UnityEngine;
using Xunit;

public class WorkSchedulerTests
{
	public WorkSchedulerTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void UrgentWorkGoesFirstAndMarksTheScheduleChanged()
	{
		GameObject routine = new GameObject("Routine");
		GameObject urgent = new GameObject("Urgent");
		WorkScheduler scheduler = new WorkScheduler();

		scheduler.AddWork(routine);
		Assert.False(scheduler.Changed);
		scheduler.AddWork(urgent, true);
		Assert.True(scheduler.Changed);
		Assert.Same(urgent, scheduler.GetNextWork());

		// Cleared here so the next assertion shows the removal itself sets Changed.
		scheduler.Changed = false;
		scheduler.RemoveWork(urgent, true);
		Assert.True(scheduler.Changed);
		Assert.Same(routine, scheduler.GetNextWork());
	}
}
