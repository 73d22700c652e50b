/*
 * Empty abstract base that only derived types can construct.
 */
using VELTELIX.Base;

namespace Host.Internal
{
    internal abstract class MessageBase
    {
        protected MessageBase()
        {
        }
    }
}
