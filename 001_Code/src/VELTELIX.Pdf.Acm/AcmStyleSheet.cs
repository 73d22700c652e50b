using VELTELIX.Base;
using System;
using System.Collections.Generic;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// A named collection of AcmStyle objects that you can apply to individual AcmBlocks and their child AcmBlocks.
    /// </summary>
    public class AcmStyleSheet : BaseObjectCollection<AcmStyle>
    {
        private Dictionary<string, AcmStyle> _m_dict = new Dictionary<string, AcmStyle>();

        /// <summary>
        /// Creates an empty AcmStyleSheet.
        /// </summary>
        public AcmStyleSheet()
            : base(null)
        {

        }

        /// <summary>
        /// Adds a new AcmStyle to this collection.
        /// </summary>
        protected override void OnItemInserted(object item)
        {
            AcmStyle style = (AcmStyle)item;

            if (string.IsNullOrEmpty(style.Name))
                throw new Exception("An AcmStyle object must have a Name before it can be added into a style sheet.");

            _m_dict[style.Name] = style;
            style._m_styleSheet = this;
            
            base.OnItemInserted(item);
        }

        /// <summary>
        /// Removes an AcmStyle from this collection.
        /// </summary>
        protected override void OnItemRemoving(object item)
        {
            AcmStyle style = (AcmStyle)item;
            style._m_styleSheet = null;
            _m_dict.Remove(style.Name);
            base.OnItemRemoving(item);
        }

        /// <summary>
        /// Gets an AcmStyle from this collection.
        /// </summary>
        public AcmStyle this[string name]
        {
            get
            {
                AcmStyle style=null;
                if (_m_dict.TryGetValue(name, out style))
                    return style;
                return null;
            }
        }
    }
}
