/*
 * Text arriving through Send replaces Value and sets valueChanged, and on postback
 * RaisePostDataChangedEvent raises Changed only if that flag is set.
 */
using System;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;

namespace VELTELIX.Web
{
    partial class EditableLabel : App.Internal.IMessageSink
    {

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (valueChanged)
            {
                if (EventChanged != null)
                    EventChanged(this, EventArgs.Empty);
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Returning true has ASP.NET call RaisePostDataChangedEvent on each postback, so
            // valueChanged alone decides.
            return true;
        }

        void App.Internal.IMessageSink.Send(string text)
        {
            if (Value != text)
            {
                Value = text;

                valueChanged = true;
            }
        }
    }
}
