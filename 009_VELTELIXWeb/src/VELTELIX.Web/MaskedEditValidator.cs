 /*
  * A validator that passes only when its target MaskedEdit reports itself valid, both on the
  * server and in the browser. On the server, EvaluateIsValid finds the target in the naming
  * container. On uplevel browsers, OnPreRender registers a client function once per page, and
  * AddAttributesToRender points the validator's evaluationfunction expando at that function.
  * Inside a callback control or UpdatePanel, Render also writes the script inline, so that content
  * refreshed in part still defines the function. ControlPropertiesValid throws when the target
  * exists but is not a MaskedEdit.
  */
 using System;
 using System.ComponentModel;
 using System.Drawing;
 using System.Drawing.Design;
 using System.Web.UI;

 using App.Internal;
 
 namespace VELTELIX.Web{
 	/// <include file='CommonDoc.xml' path='CommonDoc/Class[@name="MaskedEditValidator"]/*' />
	[ToolboxData("<{0}:MaskedEditValidator runat=\"server\"></{0}:MaskedEditValidator>")]
 	[Description("Used to validate the input of the associated MaskedEdit control.")]
 	[ToolboxBitmap(typeof(VELTELIX.Web.MaskedEditValidator),"MaskedEditValidator.bmp")]
 	public class MaskedEditValidator:System.Web.UI.WebControls.BaseValidator{
		/// <summary>
		/// Fills the designer's ControlToValidate drop-down with the IDs of the MaskedEdit controls
		/// found under the validator's naming container, and returns null when there is no design
		/// context.
		/// </summary>
		private class ControlToValidateConverter:System.Web.UI.WebControls.ValidatedControlConverter{
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				if(context!=null && context.Container!=null && context.Instance is MaskedEditValidator)
				{
					MaskedEditValidator validator=(MaskedEditValidator)context.Instance;
					System.Web.UI.Control[] controls=ControlSearch.FindControlsOfType(validator.NamingContainer,typeof(MaskedEdit));
					if(controls!=null)
					{
						string[] ids=new string[controls.Length];
						for(int i=0;i<ids.Length;i++)
						{
							ids[i]=controls[i].ID;
						}
						return new StandardValuesCollection(ids);
					}
				}
				return null;
			}
		}
		
 		/// <summary>
 		/// The client function counts as valid when eo_GetObject is undefined or the target object
 		/// is not found, so only the control's own isValid result can fail the input.
 		/// </summary>
 		private const string ValidationScript="\r\n<script type=\"text/javascript\">\r\n//<![CDATA[\r\nfunction eo_MaskedEdit_IsValid(val)\r\n{\r\n\tif (typeof(eo_GetObject) == \"undefined\")\r\n\t\treturn true;\r\n\t\r\n\tvar maskedEdit = eo_GetObject(val.controltovalidate);\r\n\tif (!maskedEdit)\r\n\t\treturn true;\r\n\r\n\treturn maskedEdit.isValid();\r\n}\r\n//]]>\r\n</script>";
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicProperty[@name="ControlToValidate"]/*' />
		[DefaultValue(null)]
		[TypeConverter(typeof(ControlToValidateConverter))]
		[Description("Gets or sets the MaskedEdit control to validate.")]
		public new string ControlToValidate{
			get {
				return  base.ControlToValidate ;
			}
			set {
				 base.ControlToValidate = value;
			}
		}
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="EvaluateIsValid"]/*' />
		protected override bool EvaluateIsValid(){
			
			string controlId=ControlToValidate;
			
			System.Web.UI.Control control=this.NamingContainer.FindControl(controlId);
			// A missing target, or one that is not a MaskedEdit, counts as valid; only a
			// MaskedEdit whose IsValid is false fails.
			return !(control is MaskedEdit) || ((MaskedEdit)control).IsValid;
		}
		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="OnPreRender"]/*' />
		protected override void OnPreRender (EventArgs e)
		{
			base.OnPreRender (e);			
			if(RenderUplevel){
				// A fixed type and key make every validator on the page share one script block.
				this.Page.ClientScript.RegisterClientScriptBlock(typeof (MaskedEditValidator), "eo_MaskedEdit_Validate", ValidationScript);
			}
		}
 		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="AddAttributesToRender"]/*' />
 		protected override void AddAttributesToRender (System.Web.UI.HtmlTextWriter writer){
 			
			base.AddAttributesToRender (writer);
			
			if(RenderUplevel){
				// Names the function from ValidationScript, which OnPreRender registers.
				this.Page.ClientScript.RegisterExpandoAttribute(this.ClientID,"evaluationfunction","eo_MaskedEdit_IsValid",true);
			}
		}
 		
 		/// <summary>
 		/// Walks up from this control through Parent. Returns true at the first ICallbackControl,
 		/// or at any control whose type or base type is named System.Web.UI.UpdatePanel, matched by
 		/// name. The base-type walk stops at Control.
 		/// </summary>
 		private bool IsInsideCallbackPanel(){
 			for(System.Web.UI.Control control=this;control!=null;control=control.Parent){
				if(control is ICallbackControl){
					return true;
				}
				if(control!=null){
				    for(Type type=control.GetType();type!=null;type=type.BaseType){
						if(type.FullName=="System.Web.UI.UpdatePanel"){
							return true;
						}
						if(type==typeof(System.Web.UI.Control)){
							break;
						}
					}
				}
			}
			
			return false;
 		}
 		
		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="Render"]/*' />
 		protected override void Render (System.Web.UI.HtmlTextWriter writer){
			 
			if(IsInsideCallbackPanel()){
 				// Written before the validator's own markup, so the function is defined when the
 				// refreshed panel's content arrives.
 				writer.Write(ValidationScript);
			}
			
			base.Render (writer);
 		}

		/// <include file='CommonDoc.xml' path='CommonDoc/PublicMethod[@name="ControlPropertiesValid"]/*' />
		protected override bool ControlPropertiesValid (){
			
			string controlId=ControlToValidate;

			// An empty or unresolved ID is left to the base checks.
			if(!StringHelpers.IsNonEmpty(controlId)){
				return base.ControlPropertiesValid();
			}
			
			
			System.Web.UI.Control control=this.NamingContainer.FindControl(controlId);
			
			if(control==null){
				return base.ControlPropertiesValid();
			}
			
			if(control is MaskedEdit){
				return true;
			}
			
			// Raised for a control that exists but has the wrong type, which rejects the setup
			// outright.
			throw new Exception(string.Format("ControlToValidate on '{0}' must points to an VELTELIX.Web.MaskedEdit control.",control.ID));
		}
		
	}
}
