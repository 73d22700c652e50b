/*
 * Lists connection states; Connecting implicitly takes 1, between None and Connected.
 */
using VELTELIX.Base;

namespace App.Internal
{
    internal enum ConnectionState
    {
        None = 0,
        Connecting,
        Connected = 2,
        Sending = 3,
        Receiving = 4,
        Closed = 5,
    }
}
