using System;

namespace Nostalgia
{
    /// <summary>
    /// Marks a component whose object is placed by the map and must not be moved by hand.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DontMoveAttribute : Attribute
    {
        private readonly bool _DontMove;

        public DontMoveAttribute(bool dontMove)
        {
            _DontMove = dontMove;
        }
    }
}
