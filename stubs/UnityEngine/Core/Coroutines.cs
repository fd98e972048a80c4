// Stand-in for Unity's coroutine and async types (UnityEngine): Coroutine, WaitForSeconds, AsyncOperation and kin.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no progress value, priority or completed event;
    /// isDone is the only way to learn that it finished.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        private bool _allowSceneActivation = true;

        public bool isDone
        {
            get
            {
                if (!_isDone)
                {
                    Poll();
                }
                return _isDone;
            }
            internal set { _isDone = value; }
        }

        // Lets a subclass finish lazily when isDone is read.
        internal virtual void Poll()
        {
        }

        public bool allowSceneActivation
        {
            get { return _allowSceneActivation; }
            set { _allowSceneActivation = value; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
