/*
 * Builds eight LookupTable objects for each CodeTables instance, each pairing one shared static
 * uint array with three integer arguments.
 */
namespace Host.Internal
{
    internal partial class CodeTables : ModelBase
    {
        /// <summary>
        /// These arrays are static, so every instance passes the same array references to its
        /// tables.
        /// </summary>
        private static readonly uint[] Table0Data;
        private static readonly uint[] Table2Data;
        private static readonly uint[] Table1Data;
        private static readonly uint[] Table3Data;
        private static readonly uint[] Table5Data;
        private static readonly uint[] Table4Data;
        private static readonly uint[] Table6Data;
        private static readonly uint[] Table7Data;

        public CodeTables()
        {
            Table0 = new LookupTable(20, 128, 4, Table0Data);
            Table1 = new LookupTable(21, 128, 4, Table1Data);
            // Each TableN gets TableNData despite the fields' declaration order.
            Table2 = new LookupTable(0, 1, 4, Table2Data);
            Table3 = new LookupTable(4, 129, 5, Table3Data);
            Table4 = new LookupTable(4, 129, 5, Table4Data);
            Table5 = new LookupTable(5, 129, 5, Table5Data);
            Table6 = new LookupTable(1, 129, 5, Table6Data);
            Table7 = new LookupTable(4, 1, 5, Table7Data);
        }
    }
}
