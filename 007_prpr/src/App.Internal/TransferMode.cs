/*
 * Lists three transfer kinds, Copy, Move and Link, implicitly numbered 0 to 2.
 */
using VELTELIX.WebEngine;

namespace App.Internal
{
    internal enum TransferMode
    {
        Copy,
        Move,
        Link
    }
}
