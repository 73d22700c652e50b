/*
 * Names four rendering modes, numbered 0 to 3, with Default as zero.
 */
using VELTELIX.WebEngine;
using VELTELIX.WebBrowser;
using App.Internal;
using VELTELIX.Base;

namespace App.Internal
{
    internal enum RenderMode
    {
        Default = 0,
        Software = 1,
        Accelerated = 2,
        Hybrid = 3,
    }
}
