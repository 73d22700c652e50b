using System.Web.UI;
namespace VELTELIX.Web
{
    public class PageViewCollection : ControlCollection
    {
        internal PageViewCollection(MultiPage owner)
            : base(owner)
        {
        }

        internal void AddPageView(PageView p)
        {
            base.Add(p);
        }

        #region System.Web.UI.ControlCollection methods

        /// <summary>
        /// Adds the specified server control object to the collection.
        /// </summary>
        /// <param name="child">
        /// A compatible ASP.NET server control to add to the collection.
        /// </param>
        public override void Add(System.Web.UI.Control child)
        {
            MultiPage.ValidateChild(child, Owner.Page == null);
            if (!(child is PageView))
            {
                return;
            }
                
            base.Add(child);
        }

        /// <summary>
        /// Adds the specified server control object to the collection
        /// at the specified index location.
        /// </summary>
        /// <param name="index">
        /// From zero...
        /// </param>
        /// <param name="child">
        /// A compatible ASP.NET server control to add to the collection.
        /// </param>
        public override void AddAt(int index, System.Web.UI.Control child)
        {
            MultiPage.ValidateChild(child);

            base.AddAt(index, child);
        }
        #endregion
        
        #region Public properties

        /// <summary>
        /// Indexer property to return PageView in the collection
        /// </summary>
        public PageView this[int index]
        {
            get
            {
                return (PageView)base[index];
            }
        }	
        #endregion
    }

}
