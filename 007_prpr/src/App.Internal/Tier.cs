/*
 * Declares eleven ordered tiers, Tier0 through Tier10, numbered implicitly from 0 to 10.
 */
using VELTELIX.Base;

namespace App.Internal {
    internal enum Tier {
        Tier0, 

        Tier1, 

        Tier2, 

        Tier3, 

        Tier4, 

        Tier5, 

        Tier6, 

        Tier7, 

        Tier8, 

        Tier9, 
        Tier10
    }
}
