using System.Collections;

namespace Controls.Internal
{
    /// <summary>An enumerator over no items.</summary>
    internal sealed class EmptyEnumerator : IEnumerator
    {
        internal static readonly IEnumerator Instance = new EmptyEnumerator();

        EmptyEnumerator() { }

        public object Current { get { throw new System.InvalidOperationException(); } }

        public bool MoveNext() { return false; }

        public void Reset() { }
    }
}
