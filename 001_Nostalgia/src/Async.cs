/*
 * Base for a long-running job run as an enumerator from Process, whose subclasses fill in
 * progress, isDone, title and info. Discontinue only raises a flag, so Process has to read
 * isDiscontinued itself to stop.
 */
using System.Collections;

namespace Nostalgia
{
    public abstract class Async
    {
        /// <summary>
        /// Set only by subclasses; Discontinue sets its flag whether or not this is true.
        /// </summary>
        protected bool _Discontinuable;

        protected float _Progress;
        protected bool _IsDone;

        private bool _IsDiscontinued;

        protected string _Title;
        protected string _Info;

        public bool discontinuable { get { return _Discontinuable; } }

        public float progress { get { return _Progress; } }
        public bool isDone { get { return _IsDone; } }

        public bool isDiscontinued { get { return _IsDiscontinued; } }
        public void Discontinue()
        {
            _IsDiscontinued = true;
        }

        public string title { get { return _Title; } }
        public string info { get { return _Info; } }

        public abstract IEnumerator Process();
    }
}
