/*
 * Tests the behaviour-tree nodes: composites, decorators, and the tree's timed update. Each test
 * builds small trees from scripted leaves and ticks them with one shared actor. Script leaves
 * count their ticks, so the tests can check which children were reached as well as what each node
 * returned.
 */
using System.Collections.Generic;
using DorsaLor.AI;
using Xunit;

public class AITests
{
	/// <summary>
	/// One object serves as both the actor and its own context, and has no tracer, which is all
	/// these nodes are given.
	/// </summary>
	private class Actor : IActor, IContext
	{
		public IContext Context { get { return this; } }
		public Tracer Tracer { get { return null; } }
	}

	/// <summary>A leaf that answers the given results in turn and counts its ticks and starts.</summary>
	private class Script : Node
	{
		private Queue<Result> m_Results;
		public int m_Ticks, m_Starts;

		public Script(params Result[] results) { m_Results = new Queue<Result>(results); }

		protected override void OnStart(IActor actor) { m_Starts++; }

		protected override void OnTick(IActor actor)
		{
			m_Ticks++;
			// The last result is peeked rather than dequeued, so it repeats on every later tick;
			// for example, (Running, Success) answers Running, Success, Success, and so on.
			SetResult(m_Results.Count > 1 ? m_Results.Dequeue() : m_Results.Peek());
		}
	}

	private static readonly Actor s_Actor = new Actor();

	[Fact]
	public void CompositesResumeARunningChildAndRestartAfterTheyFinish()
	{
		Script failing = new Script(Result.Failure);
		Script slow = new Script(Result.Running, Result.Success);
		Selector selector = new Selector();
		selector.Add(failing).Add(slow);

		// The failing child is not asked again while the running one is resumed.
		Assert.Equal(Result.Running, selector.Tick(s_Actor));
		Assert.Equal(Result.Success, selector.Tick(s_Actor));
		Assert.Equal(1, failing.m_Ticks);
		// Finished, the selector starts over from its first child.
		selector.Tick(s_Actor);
		Assert.Equal(2, failing.m_Ticks);

		Script after = new Script(Result.Success);
		Sequence sequence = new Sequence();
		sequence.Add(new Success()).Add(new Failure()).Add(after);
		// The sequence stops at the first Failure, so its third child is never ticked.
		Assert.Equal(Result.Failure, sequence.Tick(s_Actor));
		Assert.Equal(0, after.m_Ticks);

		// The first child that finishes ends a parallel node with its result.
		SimpleParallel parallel = new SimpleParallel();
		parallel.Add(new Script(Result.Running)).Add(new Failure()).Add(after);
		Assert.Equal(Result.Failure, parallel.Tick(s_Actor));
		Assert.Equal(0, after.m_Ticks);
		// A composite with no children keeps running.
		Assert.Equal(Result.Running, new Sequence().Tick(s_Actor));
	}

	[Fact]
	public void DecoratorsTurnTheirChildsResultAndFailWithoutAChild()
	{
		Inverter inverter = new Inverter();
		inverter.Set(new Script(Result.Running, Result.Success, Result.Failure));
		Assert.Equal(Result.Running, inverter.Tick(s_Actor));
		Assert.Equal(Result.Failure, inverter.Tick(s_Actor));
		Assert.Equal(Result.Success, inverter.Tick(s_Actor));

		RepeatUntilFail untilFail = new RepeatUntilFail();
		untilFail.Set(new Script(Result.Success, Result.Failure));
		// The child's Success is answered as Running while the repeat goes on; on the next tick
		// the child's Failure ends it, and the decorator answers Success.
		Assert.Equal(Result.Running, untilFail.Tick(s_Actor));
		Assert.Equal(Result.Success, untilFail.Tick(s_Actor));

		Succeeder succeeder = new Succeeder();
		succeeder.Set(new Failure());
		Assert.Equal(Result.Success, succeeder.Tick(s_Actor));

		Repeater repeater = new Repeater();
		repeater.Set(new Failure());
		Assert.Equal(Result.Running, repeater.Tick(s_Actor));
		// A RepeatUntilSuccess that was never given a child through Set fails on its first tick.
		Assert.Equal(Result.Failure, new RepeatUntilSuccess().Tick(s_Actor));
	}

	[Fact]
	public void TreeTicksItsRootAtMostEveryFifthOfASecondAndStopsWhenTheRootFinishes()
	{
		Script root = new Script(Result.Running, Result.Success);
		BehaviourTree tree = new BehaviourTree(root);

		// The first two updates tick the root once, and it answers Running. The third update ticks
		// it again; it answers Success, and Update gives false. The final one-second update ticks
		// nothing, as the root count stays at two.
		Assert.True(tree.Update(0.05f, s_Actor));
		Assert.True(tree.Update(0.1f, s_Actor));
		Assert.Equal(1, root.m_Ticks);
		Assert.False(tree.Update(0.1f, s_Actor));
		Assert.False(tree.Update(1f, s_Actor));
		Assert.Equal(2, root.m_Ticks);
		Assert.False(tree.IsRunning);
	}
}
