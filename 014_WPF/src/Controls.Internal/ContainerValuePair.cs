/*
 * Holds a fixed container and value together and compares pairs by content: two pairs are equal
 * when both parts match under the default equality comparers. The hash code mixes the same two
 * parts, so equal pairs hash alike and can act as dictionary or set keys.
 */
using System;
using System.Collections.Generic;

namespace Controls.Internal
{
    internal sealed class ContainerValuePair<TContainer, TValue>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TContainer _container;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TValue _value;

        public TContainer Container
        {
            get { return this._container; }
        }

        public TValue Value
        {
            get { return this._value; }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public ContainerValuePair(TContainer container, TValue value)
        {
            this._container = container;
            this._value = value;
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ContainerValuePair<TContainer, TValue> obj = value as ContainerValuePair<TContainer, TValue>;
            // The same instance returns at once; a null argument or one of another type leaves obj
            // null, so the check below returns false.
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj != null
                && EqualityComparer<TContainer>.Default.Equals(this._container, obj._container)
                && EqualityComparer<TValue>.Default.Equals(this._value, obj._value);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Unchecked lets the multiply-and-add wrap on overflow instead of throwing, and the
            // default comparers handle null parts.
            return unchecked((24719700 * -1521134295 + EqualityComparer<TContainer>.Default.GetHashCode(this._container)) * -1521134295
                + EqualityComparer<TValue>.Default.GetHashCode(this._value));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces, and a null part prints as empty text, giving "{
            // container = a, value =  }".
            return string.Format(null, "{{ container = {0}, value = {1} }}", new object[]
            {
                this._container != null ? this._container.ToString() : null,
                this._value != null ? this._value.ToString() : null
            });
        }
    }
}
