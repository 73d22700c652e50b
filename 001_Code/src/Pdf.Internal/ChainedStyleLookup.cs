/*
 * Resolves a style name by checking this level's style sheet first and then asking the parent
 * lookup, so a chain searches from the innermost sheet outward and returns null when no level has
 * the name.
 */
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    class ChainedStyleLookup
    {
        private ChainedStyleLookup _m_parent;
        private AcmStyleSheet _m_styleSheet;

        public ChainedStyleLookup(ChainedStyleLookup pl, AcmStyleSheet sheet)
        {
            _m_parent = pl;
            _m_styleSheet = sheet;
        }

        public AcmStyle this[string name]
        {
            get
            {
                // A level with no sheet only passes the lookup on, so the nearest sheet that holds
                // the name wins.
                if (_m_styleSheet != null)
                {
                    AcmStyle style = _m_styleSheet[name];
                    if (style != null)
                        return style;
                }
                if (_m_parent != null)
                    return _m_parent[name];
                return null;
            }
        }
    }
}
