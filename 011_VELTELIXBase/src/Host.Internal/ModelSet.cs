/*
 * Builds a fixed set of eight CodeModel instances, each from one shared static uint table plus
 * three integer settings.
 */
namespace Host.Internal
{
    internal partial class ModelSet : ModelBase
    {
        /// <summary>
        /// Every ModelSet instance shares these tables, and each table goes to exactly one model in
        /// the constructor.
        /// </summary>
        static readonly uint[] firstTable;
        static readonly uint[] thirdTable;
        static readonly uint[] secondTable;
        static readonly uint[] fourthTable;
        static readonly uint[] sixthTable;
        static readonly uint[] seventhTable;
        static readonly uint[] fifthTable;
        static readonly uint[] eighthTable;

        public ModelSet()
        {
            // Each model takes its like-named table; only the third and eighth pass 1 instead of
            // 192 as the second argument.
            this.firstModel = new CodeModel(30, 192, 6, firstTable);
            this.secondModel = new CodeModel(31, 192, 6, secondTable);
            this.thirdModel = new CodeModel(30, 1, 6, thirdTable);
            this.fourthModel = new CodeModel(4, 192, 6, fourthTable);
            this.fifthModel = new CodeModel(4, 192, 6, fifthTable);
            this.sixthModel = new CodeModel(5, 192, 6, sixthTable);
            this.seventhModel = new CodeModel(1, 192, 6, seventhTable);
            this.eighthModel = new CodeModel(4, 1, 6, eighthTable);
        }
    }
}
