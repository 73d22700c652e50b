using System.ComponentModel;
using System.Web.UI;
using System.Windows.Forms;

namespace App.Internal
{
	/// <summary>
	/// A control that stores a feature value in its view state.
	/// </summary>
	[ToolboxItem(false)]
	public class FeatureControl : VELTELIX.Web.Control
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FeatureControl()
			: base(typeof(IStyledRenderer))
		{
		}
		public string GetFeature()
		{
			return (string)ViewState["f"];
		}
		public void SetFeature(string value)
		{
			ViewState["f"] = value;
		}
	}
}
