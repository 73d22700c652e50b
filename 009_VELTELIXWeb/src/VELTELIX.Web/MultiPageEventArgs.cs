/*
 * Carries one PageView as event data, set once by an assembly-internal constructor and exposed
 * read-only through Page; a null view is stored and returned unchanged.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;

namespace VELTELIX.Web
{
    #region MultiPage
        public class MultiPageEventArgs : EventArgs
        {
            private VELTELIX.Web.PageView _pageView;

            internal MultiPageEventArgs(VELTELIX.Web.PageView pageview)
            {
                _pageView = pageview;
            }

            /// <summary>
            /// Returns the stored PageView, not an ASP.NET Page, despite the property's name.
            /// </summary>
            public VELTELIX.Web.PageView Page
            {
                get
                {
                    return this._pageView;
                }
            }
        }
    #endregion
}
