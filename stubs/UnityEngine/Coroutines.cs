// Stand-in for the Unity engine (UnityEngine): coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	/// <summary>Resumes once this many seconds of scaled time have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Resumes after the next fixed step (after FixedUpdate and physics).</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A running routine: a stack of IEnumerators (a yielded IEnumerator runs nested) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		double resumeAt;
		int waitFrame, waitFixed;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner; root = routine;
			stack.Push(routine);
		}

		internal void Stop() { done = true; stack.Clear(); }

		internal bool ReadyInFrame =>
			!(wait is WaitForFixedUpdate) && Time.frameCount > waitFrame &&
			(wait is WaitForSeconds ? Time.timeAsDouble >= resumeAt - 1e-6 :
			 wait is Coroutine c ? c.done : wait is AsyncOperation op ? op.isDone : true);
		internal bool ReadyAfterFixedStep => wait is WaitForFixedUpdate && Engine.fixedSteps > waitFixed;

		/// <summary>Runs the routine to its next yield.</summary>
		internal void Advance() {
			while (!done && stack.Count > 0) {
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.LogException(e); Stop(); return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				wait = y;
				waitFrame = Time.frameCount;
				waitFixed = Engine.fixedSteps;
				if (y is WaitForSeconds w) resumeAt = Time.timeAsDouble + w.seconds;
				return;
			}
			done = true;
		}
	}
}
