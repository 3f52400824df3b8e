// Stands in for Unity's yield instructions, Coroutine handles and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string name;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>(2);
        internal bool done;
        internal int kind, yFrame, yPhase, yFixed; // kind: 0 next frame, 1 seconds, 2 end of frame, 3 fixed, 4 coroutine, 5 async
        internal double until;
        internal object waitOn;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = World.unscaled + waitTime;
                bool wait = World.unscaled + World.Eps < until;
                if (!wait) until = -1;
                return wait;
            }
        }
        public override void Reset() => until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// This is a plain event, so a handler added after Finish has run is never called. Unity
        /// calls a handler that is registered after the operation has completed at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        /// <summary>
        /// Progress starts at a fixed 0.9 and jumps to 1 in Finish, with no steps in between. Unity
        /// reports loading progress that rises from 0 toward 0.9.
        /// </summary>
        internal AsyncOperation() { progress = 0.9f; }
        internal void Finish()
        {
            isDone = true; progress = 1f;
            try { completed?.Invoke(this); } catch (Exception e) { World.Log(e); }
        }
    }
}
