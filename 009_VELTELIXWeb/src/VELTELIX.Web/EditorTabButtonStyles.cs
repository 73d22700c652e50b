using System.ComponentModel;
using System.Web.UI;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Security.Permissions;
using App.Internal;

namespace VELTELIX.Web {
    /// <summary>
    /// Represents styles property for the Design, HTML and Preview tab buttons of the Editor control.
    /// </summary>
    [TypeConverter( typeof( BorderImagesConverter ) )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public class EditorTabButtonStyles : IComponentProvider , IPartProvider {
        private Editor _ownerEditor;
        private NavigationItemStyles _style;

        internal EditorTabButtonStyles( Editor ownerEditor ) {
            _ownerEditor = ownerEditor;
            _style = new NavigationItemStyles( this );
        }

        /// <summary>
        /// Gets or sets the style (look and feel) to be applied to the button when the associated tabbed document is deselected. 
        /// </summary>
        [Description( "Gets or sets the style to be applied to the Design/HTML/Preview tab button when a tab is unselected." )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [Editor( typeof( StyleEditor ) , typeof( UITypeEditor ) )]
        [RefreshProperties( RefreshProperties.Repaint )]
        [NotifyParentProperty( true )]
        public ElementStyle NormalStyle {
            get {
                return _style.Normal;
            }
            set {
                _style.Normal = value;
            }
        }

        /// <summary>
        /// Gets or sets the style (look and feel) to be applied to the button when the mouse hovers over it.
        /// </summary>
        [Description( "Gets or sets the style to be applied to the Design/HTML/Preview tab button when mouse hovers over a tab." )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [Editor( typeof( StyleEditor ) , typeof( UITypeEditor ) )]
        [RefreshProperties( RefreshProperties.Repaint )]
        [NotifyParentProperty( true )]
        public ElementStyle HoverStyle {
            get {
                return _style.Hover;
            }
            set {
                _style.Hover = value;
            }
        }

        /// <summary>
        /// Gets or sets the style (look and feel) to be applied to the button when the associated tabbed document is selected. 
        /// </summary>
        [Description( "Gets or sets the style to be applied to the Design/HTML/Preview tab button when a tab is selected." )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [Editor( typeof( StyleEditor ) , typeof( UITypeEditor ) )]
        [RefreshProperties( RefreshProperties.Repaint )]
        [NotifyParentProperty( true )]
        public ElementStyle SelectedStyle {
            get {
                return _style.Selected;
            }
            set {
                _style.Selected = value;
            }	
        }

        IComponent IComponentProvider.CreateComponent() {
            return _ownerEditor;
        }

        internal void RefreshStyles() {
            _style.ApplyToControl( false );
            _style.RenderStyles();
        }

        StateNode IPartProvider.GetPart() {
            return ( ( IPartProvider )_style ).GetPart();
        }

        internal void CopyStylesFrom( EditorTabButtonStyles value ) {
            _style.CopyFrom( value._style , false );
        }
    }
}
