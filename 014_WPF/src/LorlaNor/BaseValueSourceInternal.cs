/*
 * A short-backed enum with values 0 through 11, declared out of order; the value 11 is named
 * Local.
 */
namespace LorlaNor {
    internal enum BaseValueSourceInternal : short {
        Source1 = 1,
        Source8 = 8,
        Source2 = 2,
        Local = 11,
        Source9 = 9,
        Source10 = 10,
        Source5 = 5,
        Source7 = 7,
        Source6 = 6,
        Source3 = 3,
        Source4 = 4,
        Source0 = 0
    }
}
