/*
 * Pairs the Callback control type with the "_fx_Callback" hidden field name.
 */
namespace App.Internal
{
	internal class CallbackHandlerInfo : CallbackTypeInfo
	{
		public CallbackHandlerInfo():
			base(typeof(VELTELIX.Web.Callback), "_fx_Callback")
		{
		}
	}
}
