/*
 * Internal exception that carries only a message string for ClipperLib code.
 */
namespace Nostalgia.ClipperLib
{
    #region Used-by-Clipper

    internal class ClipperException : System.Exception
    {
        public ClipperException(string description) : base(description)
        {
        }
    }

    #endregion
}
