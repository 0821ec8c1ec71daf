// Stand-in for Unity's engine: coroutines and yield instructions, run by Player in game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int yieldFrame;
		float until;
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal static List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (mb.go != null && !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, method = method };
			c.stack.Push(routine);
			mb.coroutines.Add(c);
			running.Add(c);
			c.Step();
			return c;
		}

		internal void Stop()
		{
			if (done) return;
			done = true;
			owner.coroutines.Remove(this);
			running.Remove(this);
		}

		void Finish()
		{
			Stop();
			foreach (var w in waiters.ToArray()) if (!w.done) w.Step();
		}

		internal bool Ready()
		{
			if (done || stack.Count == 0) return false;
			if (Time.frameCount <= yieldFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= until - 1e-4f;
			if (wait is Coroutine c) return c.done;
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Finish(); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator e) { stack.Push(e); continue; }
				wait = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) until = Time.time + ws.seconds;
				if (y is Coroutine c) { if (c.done) continue; c.waiters.Add(this); }
				return;
			}
		}

		internal static void RunAll()
		{
			foreach (var c in running.ToArray())
				if (c.Ready() && (c.owner.go == null || c.owner.go.activeInHierarchy)) c.Step();
		}
	}
}
