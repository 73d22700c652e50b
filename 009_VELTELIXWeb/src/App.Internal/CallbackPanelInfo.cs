/*
 * Pairs the CallbackPanel control type with the same "_fx_Callback" hidden field name.
 */
namespace App.Internal
{
	internal class CallbackPanelInfo : CallbackTypeInfo
	{
		public CallbackPanelInfo():
			base(typeof(VELTELIX.Web.CallbackPanel), "_fx_Callback")
		{
		}
	}
}
