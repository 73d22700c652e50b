using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELTELIX.Web;
using System.Collections;
using Control = System.Web.UI.Control;

namespace App.Internal
{
	/// <summary>
	/// Provides various control search utility methods.
	/// </summary>
	public class ControlSearch
	{
		/// <summary>
		/// Searches the control and its children for the first HtmlForm control.
		/// </summary>
		public static System.Web.UI.HtmlControls.HtmlForm FindForm(Control View)
		{
			HtmlForm FM = View as HtmlForm;
			if(FM != null) return FM;

			foreach(Control Child in View.Controls)
			{
				FM = FindForm(Child);
				if(FM != null) return FM;
			}

			return null;
		}

		private static void FindControlsOfType(Control current, Hashtable ht, Type type, bool forceNameAsKey)
		{
			if(! (current is LiteralControl) && (!forceNameAsKey || current.UniqueID != null) && (type == null || type.IsAssignableFrom(current.GetType())))
			{
				if(current.UniqueID != null)
					ht[current.UniqueID] = current;
				else
					ht[current] = current;
			}

			if(current.HasControls())
			{
				foreach(Control child in current.Controls)
				{
					FindControlsOfType(child, ht, type, forceNameAsKey);
				}
			}
		}

		/// <summary>
		/// Recursively finds all the child controls that are instances of a certain type 
		/// starting from a base control.
		/// </summary>
		public static Control[] FindControlsOfType(Control type_ctrl, Type type, bool forceNameAsKey)
		{
			Hashtable ht = new Hashtable();
			FindControlsOfType(type_ctrl, ht, type, forceNameAsKey);
			Control[] arr = new Control[ht.Count];
			ht.Values.CopyTo(arr, 0);
			return arr;
		}

		/// <summary>
		/// Recursively finds all the child controls that are instances of a certain type 
		/// starting from a base control.
		/// </summary>
		public static Control[] FindControlsOfType(Control type_ctrl, Type type)
		{
			return FindControlsOfType(type_ctrl, type, true);
		}

		/// <summary>
		/// Finds the control with the given ID and type, searching outward
		/// through the naming containers.
		/// </summary>
		public static Control FindControlByIdAndType(Control View, string ctrlID, Type type)
		{
			Control foundCtrl = null;
			while(View != null)
			{
				foundCtrl = View.FindControl(ctrlID);
				if(foundCtrl != null && type.IsAssignableFrom(foundCtrl.GetType())) return foundCtrl;
				Control parentCtrl = View.NamingContainer;
				if(parentCtrl == null) return null;
				if(View != parentCtrl) View = parentCtrl;
			}
			return null;
		}

		/// <summary>
		/// Replaces the control ID stored at the given position with that control's client ID.
		/// </summary>
		public static void ResolveClientId(Control View, SerializableStateBag VK, int pos)
		{
			string ctrlName = SerializableStateBag.GetString(VK, pos);
			if(StringHelpers.IsNonEmpty(ctrlName))
			{
				Control foundCtrl = View.FindControl(ctrlName);
				Control currCtrl = View.NamingContainer;
				while(foundCtrl == null && currCtrl != null)
				{
					foundCtrl = currCtrl.FindControl(ctrlName);
					currCtrl = currCtrl.NamingContainer;
				}
				if(foundCtrl != null)
				{
					VK[pos] = foundCtrl.ClientID;
				}
			}
		}
	}
}
