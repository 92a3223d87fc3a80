/*
 * Drives behaviour trees through a BehaviorTreeController. Each test builds a tree from scripted
 * Leaf actions, sets it as the controller's Tree, and steps frames until the root has reported
 * enough completions through OnCompleteEvent. The cases cover sequences, the selector kinds,
 * parallel policies, limiting and waiting decorators, conditions, termination on disable, and the
 * Scheduler's order.
 */
using System.Collections.Generic;
using Talvavan.BehaviorTree;
using UnityEngine;
using Xunit;

public class BehaviorTreeTests : TestBase
{
	// A leaf that ends with its result after the given number of updates; kRunning never ends.
	private class Leaf : Action
	{
		/// <summary>
		/// The status the leaf ends with; kRunning means Update never sets Status.
		/// </summary>
		private readonly eStatus mResult;
		/// <summary>
		/// The number of updates to run; Enter reloads it into mLeft, so a re-entered leaf waits
		/// the full count again.
		/// </summary>
		private readonly int mFrames;
		private int mLeft;
		/// <summary>
		/// Counts Enter calls, so tests can tell whether and how often a child was started.
		/// </summary>
		public int Entered;

		public Leaf(string name, eStatus result, int frames = 1)
		{
			Name = name;
			mResult = result;
			mFrames = frames;
		}

		public override void Enter()
		{
			base.Enter();
			++Entered;
			mLeft = mFrames;
		}

		public override void Update()
		{
			// The kRunning check comes first, so a running leaf never counts down; otherwise
			// frames = 5 ends on the fifth Update after Enter.
			if (mResult != eStatus.kRunning && --mLeft <= 0)
				Status = mResult;
		}
	}

	/// <summary>
	/// A bare EventListener whose Status the tests read and which they end through the controller.
	/// </summary>
	private class Signal : EventListener
	{
	}

	private readonly BehaviorTreeController mController;

	public BehaviorTreeTests()
	{
		mController = Make<BehaviorTreeController>("AI");
	}

	// Runs the tree until its root has ended the given number of times; returns the results.
	private List<eStatus> Run(Behavior root, int results = 1, int maxFrames = 50)
	{
		var ended = new List<eStatus>();
		// Records every completion of the root; the loop gives up after maxFrames, so an empty
		// list means the root never ended.
		root.OnCompleteEvent.Add((b, status) => ended.Add(status));
		mController.Tree = root;
		for (int i = 0; i < maxFrames && ended.Count < results; ++i)
			StandIn.Frame(FrameSeconds);
		return ended;
	}

	private static Leaf Ok(string name = "ok") { return new Leaf(name, eStatus.kSuccess); }

	private static Leaf Fail(string name = "fail") { return new Leaf(name, eStatus.kFailure); }

	[Fact]
	public void SequencesSucceedWhenAllSucceedAndStopAtTheFirstFailure()
	{
		Leaf after = Ok("after");
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Sequence("all", mController, false, Ok("a"), Ok("b"))));
		Assert.Equal(new[] { eStatus.kFailure }, Run(new Sequence("stop", mController, false, Ok(), Fail(), after)));
		// The sequence ends at Fail(), so the child after it is never entered.
		Assert.Equal(0, after.Entered);

		// A child given twice is logged once and skipped; the children after it still run.
		Leaf twice = Ok("twice"), last = Ok("last");
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Sequence("duplicate", mController, false, twice, twice, last)));
		Assert.Single(StandIn.Log, line => line.Contains("Behavior already added!"));
		Assert.Equal(1, twice.Entered);
		Assert.Equal(1, last.Entered);

		Leaf looped = Ok("looped");
		// A looping sequence restarts its children instead of ending, so no result comes within
		// ten frames while the child is entered repeatedly.
		List<eStatus> loop = Run(new Sequence("loop", mController, true, looped), 1, 10);
		Assert.Empty(loop);
		Assert.True(looped.Entered > 3);
	}

	[Fact]
	public void SelectorsSucceedAtTheFirstSuccessAndFailWhenAllFail()
	{
		Leaf after = Ok("after");
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Selector("first", mController, Fail(), Ok(), after)));
		Assert.Equal(0, after.Entered);
		Assert.Equal(new[] { eStatus.kFailure }, Run(new PrioritySelector("none", mController, Fail("a"), Fail("b"))));

		Leaf a = Ok("a"), b = Fail("b");
		// Each of the six runs enters exactly one child, both children get picked, and the
		// successes match a's entries.
		List<eStatus> random = Run(new RandomSelector("random", mController, a, b), 6);
		Assert.Equal(6, a.Entered + b.Entered);
		Assert.True(a.Entered > 0 && b.Entered > 0);
		Assert.Equal(a.Entered, random.FindAll(s => s == eStatus.kSuccess).Count);

		Leaf rare = Ok("rare"), common = Fail("common");
		// With weights 0.0001 against 10, the rare branch is not picked in three runs, so every
		// result is the common branch's failure.
		var weighted = new ProbabilitySelector("weighted", mController,
			new ProbabilityBehavior("rare", 0.0001f, mController, rare),
			new ProbabilityBehavior("common", 10.0f, mController, common));
		Assert.Equal(new[] { eStatus.kFailure, eStatus.kFailure, eStatus.kFailure }, Run(weighted, 3));
		Assert.Equal(0, rare.Entered);
	}

	[Fact]
	public void ParallelsFollowTheirFailureAndCompletionPolicies()
	{
		Leaf slow = new Leaf("slow", eStatus.kSuccess, 5);
		// kOneFail ends at the first failure and leaves the unfinished slow child kInvalid.
		Assert.Equal(new[] { eStatus.kFailure }, Run(new Parallel("oneFail", mController, Parallel.eFailurePolicy.kOneFail, Parallel.eCompletionPolicy.kAllComplete, slow, Fail())));
		Assert.Equal(eStatus.kInvalid, slow.Status);
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Parallel("oneDone", mController, Parallel.eFailurePolicy.kAllFail, Parallel.eCompletionPolicy.kOneComplete, new Leaf("forever", eStatus.kRunning), Ok())));
		// Under kOneComplete one success suffices even beside a never-ending child, but all
		// children failing gives failure; under kAllComplete one failure among successes fails the
		// whole.
		Assert.Equal(new[] { eStatus.kFailure }, Run(new Parallel("noneDone", mController, Parallel.eFailurePolicy.kAllFail, Parallel.eCompletionPolicy.kOneComplete, Fail("a"), Fail("b"))));
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Parallel("allDone", mController, Parallel.eFailurePolicy.kAllFail, Parallel.eCompletionPolicy.kAllComplete, Ok("a"), new Leaf("b", eStatus.kSuccess, 3))));
		Assert.Equal(new[] { eStatus.kFailure }, Run(new Parallel("mixed", mController, Parallel.eFailurePolicy.kAllFail, Parallel.eCompletionPolicy.kAllComplete, Ok("a"), Ok("b"), Fail())));
	}

	[Fact]
	public void DecoratorsLimitDelayAndPassOnTheirChildsResult()
	{
		Leaf forever = new Leaf("forever", eStatus.kRunning);
		// The limit ends the never-ending child after 0.45 s, reports success and leaves the child
		// kInvalid.
		List<eStatus> limited = Run(new LimitExecution("limit", 0.45f, mController, forever));
		Assert.Equal(new[] { eStatus.kSuccess }, limited);
		Assert.Equal(eStatus.kInvalid, forever.Status);
		Assert.Equal(0.6f, Time.time, 3);

		Leaf delayed = Ok("delayed");
		float start = Time.time;
		// Wait runs its child, and passes on the child's result, only after the delay.
		Assert.Equal(new[] { eStatus.kFailure }, Run(new Wait("wait", 0.35f, mController, Fail("late"))));
		Assert.True(Time.time - start > 0.35f);
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Sequence("waitThen", mController, false, new Wait("w", 0.2f, mController, Ok()), delayed)));
		Assert.Equal(1, delayed.Entered);

		Assert.Equal(new[] { eStatus.kFailure }, Run(new ProbabilityBehavior("weight", 1.0f, mController, Fail())));
	}

	[Fact]
	public void ConditionsReadVariablesDelegatesAndListeners()
	{
		var flag = new BoolVariable { Value = true };
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Condition("flag", flag)));
		Assert.Equal(new[] { eStatus.kFailure }, Run(new Condition("inverted", flag, eStatus.kFailure)));
		flag.Value = false;
		Assert.Equal(new[] { eStatus.kSuccess }, Run(new Condition("falseInverted", () => flag.Value, eStatus.kFailure)));

		var signal = new Signal();
		// A listener condition keeps running until the listener ends; ending it with kSuccess
		// yields the status given to the condition, here kFailure.
		Assert.Empty(Run(new Condition("wait", signal, mController, eStatus.kFailure), 1, 5));
		Assert.Equal(eStatus.kRunning, signal.Status);
		var ended = new List<eStatus>();
		var root = new Condition("waitAgain", signal, mController, eStatus.kFailure);
		root.OnCompleteEvent.Add((b, s) => ended.Add(s));
		mController.Tree = root;
		mController.Reset();
		StandIn.Frame(FrameSeconds);
		mController.Terminate(signal, eStatus.kSuccess);
		Assert.Equal(new[] { eStatus.kFailure }, ended);
	}

	[Fact]
	public void DisablingTheControllerForceTerminatesTheRunningTree()
	{
		Leaf forever = new Leaf("forever", eStatus.kRunning);
		Assert.Empty(Run(new Sequence("s", mController, false, forever), 1, 3));
		// Disabling force-ends the running leaf as kInvalid; on re-enable the tree starts over,
		// entering the leaf a second time.
		mController.enabled = false;
		Assert.Equal(eStatus.kInvalid, forever.Status);
		mController.enabled = true;
		StandIn.Frame(FrameSeconds);
		Assert.Equal(2, forever.Entered);
	}

	[Fact]
	public void SchedulerTakesFrontItemsNewestFirstThenBackItemsInOrder()
	{
		// AddFront items come out newest first, ahead of AddBack items in insertion order; an
		// empty scheduler returns null.
		var scheduler = new Scheduler<string>(7);
		scheduler.AddBack("a");
		scheduler.AddBack("b");
		scheduler.AddBack("c");
		scheduler.AddFront("x");
		Assert.Equal(4, scheduler.Count);
		Assert.Equal("x", scheduler.RemoveFront());
		Assert.Equal("a", scheduler.RemoveFront());
		Assert.Equal("b", scheduler.RemoveFront());
		scheduler.AddFront("y");
		Assert.Equal("y", scheduler.RemoveFront());
		Assert.Equal("c", scheduler.RemoveFront());
		Assert.Null(scheduler.RemoveFront());
	}
}
