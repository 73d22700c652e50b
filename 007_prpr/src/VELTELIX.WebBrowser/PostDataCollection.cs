namespace VELTELIX.WebBrowser
{
    using System.Collections.ObjectModel;
    using App.Internal;

    /// <summary>
    /// The post data items of a request.
    /// </summary>
    public class PostDataCollection : Collection<PostDataItem>
    {
        private NetworkRequest request;
        private bool modified;

        internal PostDataCollection(NetworkRequest request) { this.request = request; }

        /// <summary>
        /// True once the items were changed after the engine sent them (the changed list goes back to it).
        /// </summary>
        internal bool Modified { get { return modified; } set { modified = value; } }

        protected override void InsertItem(int index, PostDataItem item) { Modify(); base.InsertItem(index, item); }

        protected override void SetItem(int index, PostDataItem item) { Modify(); base.SetItem(index, item); }

        protected override void RemoveItem(int index) { Modify(); base.RemoveItem(index); }

        protected override void ClearItems() { Modify(); base.ClearItems(); }

        private void Modify()
        {
            if (request != null && request.IsReadOnly) throw new System.NotSupportedException("This Request object can not be modified.");
            modified = true;
        }
    }
}
