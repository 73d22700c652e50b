/*
 * Two-state switch with Off as 0 and On as 1.
 */
using VELTELIX.Base;

namespace App.Internal {
    internal enum ToggleState {
        Off = 0, 
        On = 1
    }
}
