/*
 * Empty control whose INamingContainer marker gives its child controls a separate ID scope.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
 

namespace App.Internal
{
    [ToolboxItem (false)]
    public class NamingContainerControl : Control, INamingContainer { }
}
