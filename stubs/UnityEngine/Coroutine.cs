// Stand-in for Coroutine and the yield instructions: WaitForSeconds counts scaled game time.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _Routine;
        private int _YieldFrame;
        private float _ResumeTime = -1f;
        private bool _EndOfFrame;
        private Coroutine _WaitFor;
        private AsyncOperation _WaitOp;

        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _Routine = routine;
        }

        internal void Stop() { finished = true; }

        internal bool IsReady(bool endOfFrame)
        {
            if (owner.destroyed)
            {
                finished = true;
                return false;
            }
            if (_EndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (_WaitFor != null)
            {
                return _WaitFor.finished;
            }
            if (_WaitOp != null)
            {
                return _WaitOp.isDone;
            }
            if (_ResumeTime >= 0f)
            {
                return Engine.time >= _ResumeTime;
            }
            return Engine.frameCount > _YieldFrame;
        }

        internal void Step()
        {
            _EndOfFrame = false;
            _WaitFor = null;
            _WaitOp = null;
            _ResumeTime = -1f;
            bool more;
            try
            {
                more = _Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || finished)
            {
                finished = true;
                return;
            }
            _YieldFrame = Engine.frameCount;
            var current = _Routine.Current;
            if (current is WaitForSeconds wfs)
            {
                _ResumeTime = Engine.time + wfs.seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                // This resumes in the engine's end-of-frame pass, after LateUpdate but before
                // objects queued for destruction are destroyed; Unity resumes it after rendering,
                // when those objects are already gone.
                _EndOfFrame = true;
            }
            else if (current is Coroutine co)
            {
                _WaitFor = co;
            }
            else if (current is AsyncOperation op)
            {
                _WaitOp = op;
            }
            else if (current is IEnumerator nested)
            {
                _WaitFor = Engine.StartCoroutine(owner, nested);
            }
        }
    }
}
