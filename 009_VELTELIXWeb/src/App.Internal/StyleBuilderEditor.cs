/*
 * Lets a CSS string or ElementStyle value be edited from a property grid in a style builder dialog
 * that is found by reflection in an already loaded designer assembly. The static constructor
 * resolves that dialog's non-public types, methods and fields once. invokeBuilderMethod is set
 * only when every required member is found, and GetEditStyle and EditValue treat it as the sign
 * that the dialog can be used. EditValue creates the builder and its form, stores the form, its
 * pages and the edited component in static fields, and shows the dialog modally. While the dialog
 * is open, each page the user selects gets bindings that route its color or URL picker buttons to
 * ColorBuilder and UrlBuilder.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Web.UI.Design;
using VELTELIX.Web;
using Control = System.Windows.Forms.Control;


namespace App.Internal
{
	/// <summary>
	/// Used only through static members; the instance constructor does nothing. Every handler reads
	/// the static state that EditValue stored last.
	/// </summary>
	internal class StyleBuilderEditor
	{
		/// <summary>
		/// The builder type and the members below it are filled in by the static constructor and
		/// stay null if the lookup stops before reaching them.
		/// </summary>
		static System.Type styleBuilderType;

		static FieldInfo styleBuilderSiteField;

		static MethodInfo initPagesMethod;

		static MethodInfo getPagesMethod;

		static MethodInfo createFormMethod;

		static System.Type styleBuilderFormType;

		static MethodInfo formInitializeMethod;

		static MethodInfo getStyleObjectMethod;

		static FieldInfo pageSelectorField;

		static FieldInfo activePageIndexField;

		/// <summary>
		/// Optional: its lookup result is not checked, and EditValue hooks the help button only
		/// when it was found.
		/// </summary>
		static FieldInfo helpButtonField;

		static System.Type builderPageType;

		static MethodInfo setDirtyMethod;

		static System.Type pageSiteType;

		static FieldInfo pageSitePageField;

		static System.Type cssAttributeType;

		/// <summary>
		/// Setter of a CSS attribute's Dirty property. Setting it to true flags the attribute so
		/// the page treats the changed value as edited.
		/// </summary>
		static MethodInfo setAttributeDirtyMethod;

		static System.Type colorComboBoxType;

		static PropertyInfo colorProperty;

		static System.Type fontPageType;

		static MethodInfo fontUpdateColorPreviewMethod;

		static FieldInfo fontColorPickerButtonField;

		static FieldInfo fontColorComboField;

		static FieldInfo fontColorAttributeField;

		static System.Type backgroundPageType;

		static MethodInfo backgroundUpdateColorPreviewMethod;

		static FieldInfo backgroundColorPickerButtonField;

		static FieldInfo backgroundColorComboField;

		static FieldInfo backgroundColorAttributeField;

		static MethodInfo backgroundUpdateImagePreviewMethod;

		static FieldInfo backgroundImagePickerButtonField;

		static FieldInfo backgroundImageEditField;

		static FieldInfo backgroundImageAttributeField;

		static System.Type edgesPageType;

		static MethodInfo edgesUpdateColorPreviewMethod;

		static FieldInfo edgesColorPickerButtonField;

		static FieldInfo edgesColorComboField;

		static FieldInfo edgesSelectionComboField;

		static MethodInfo edgesSaveColorMethod;

		static System.Type listsPageType;

		static MethodInfo listsUpdateImagePreviewMethod;

		static FieldInfo listsImagePickerField;

		static FieldInfo listsImageEditField;

		static FieldInfo listsImageAttributeField;

		static System.Type otherPageType;

		static FieldInfo otherUrlPickerButtonField;

		static FieldInfo otherBehaviorEditField;

		static FieldInfo otherBehaviorAttributeField;

		/// <summary>
		/// Assigned only after every checked lookup has succeeded, so a non-null value means the
		/// whole reflected member set is present.
		/// </summary>
		static MethodInfo invokeBuilderMethod;

		/// <summary>
		/// The form currently shown by EditValue. OnPageSelected reads its active page index.
		/// </summary>
		private static Form builderForm;

		/// <summary>
		/// Page-site objects returned by GetPages, indexed the same way as the form's active page
		/// index.
		/// </summary>
		private static Array pages;

		/// <summary>
		/// Component passed to ColorBuilder and UrlBuilder. The picker bindings do nothing while it
		/// is null.
		/// </summary>
		private static IComponent component;

		/// <summary>
		/// One flag per page index, so a page that is selected many times gets its buttons bound
		/// only once.
		/// </summary>
		private static bool[] pagesHooked;

		public StyleBuilderEditor()
		{
		}

		/// <summary>
		/// Scans the assemblies already loaded in the current domain. An assembly that is not
		/// loaded yet is not found, and the editor then stays unavailable.
		/// </summary>
		static StyleBuilderEditor()
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				string strDesignerNamespacePrefix = null;
				AssemblyName assemblyName = assembly.GetName();
				// The name is lowered so the comparison ignores case. Either recognised assembly
				// name gives the namespace prefix used for every type lookup below; the first name
				// also requires major version 1.
				string lowerName = assemblyName.Name.ToLower();

				if (lowerName == "microsoft.visualstudio" &&
					assemblyName.Version.Major == 1)
					strDesignerNamespacePrefix = "Microsoft.VisualStudio.";
				else if (lowerName == "microsoft.visualstudio.web")
					strDesignerNamespacePrefix = "Microsoft.VisualStudio.Web.";

				if (strDesignerNamespacePrefix != null)
				{
					// Any failed lookup breaks out of the whole assembly loop, not just this
					// assembly, so invokeBuilderMethod stays null and no later assembly is tried.
					if ((styleBuilderType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.StyleBuilder")) == null)
						break;
					if ((createFormMethod = styleBuilderType.GetMethod("CreateStyleBuilderForm", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((initPagesMethod = styleBuilderType.GetMethod("InitPages", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((getPagesMethod = styleBuilderType.GetMethod("GetPages", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((styleBuilderSiteField = styleBuilderType.GetField("site", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((styleBuilderFormType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.StyleBuilderForm")) == null)
						break;
					if ((formInitializeMethod = styleBuilderFormType.GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((getStyleObjectMethod = styleBuilderFormType.GetMethod("GetStyleObject")) == null)
						break;
					if ((pageSelectorField = styleBuilderFormType.GetField("pageSelector", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((activePageIndexField = styleBuilderFormType.GetField("activePageIndex", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					helpButtonField = styleBuilderFormType.GetField("helpButton", BindingFlags.NonPublic | BindingFlags.Instance);

					if ((pageSiteType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.StyleBuilderPageSite")) == null)
						break;
					if ((pageSitePageField = pageSiteType.GetField("page", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((builderPageType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.StyleBuilderPage")) == null)
						break;
					if ((setDirtyMethod = builderPageType.GetMethod("SetDirty", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;

					if ((cssAttributeType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.CSSAttribute")) == null)
						break;
					if ((setAttributeDirtyMethod = cssAttributeType.GetProperty("Dirty").GetSetMethod()) == null)
						break;

					if ((colorComboBoxType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.Controls.ColorComboBox")) == null)
						break;
					if ((colorProperty = colorComboBoxType.GetProperty("Color")) == null)
						break;

					if ((fontPageType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.Pages.FontStylePage")) == null)
						break;
					if ((fontUpdateColorPreviewMethod = fontPageType.GetMethod("UpdateColorPreview", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((fontColorPickerButtonField = fontPageType.GetField("colorPickerButton", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((fontColorComboField = fontPageType.GetField("colorCombo", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((fontColorAttributeField = fontPageType.GetField("colorAttribute", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;

					if ((backgroundPageType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.Pages.BackgroundStylePage")) == null)
						break;
					if ((backgroundUpdateColorPreviewMethod = backgroundPageType.GetMethod("UpdateBackColorPreview", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((backgroundColorPickerButtonField = backgroundPageType.GetField("colorPickerButton", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((backgroundColorComboField = backgroundPageType.GetField("backColorCombo", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((backgroundColorAttributeField = backgroundPageType.GetField("backColorAttribute", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((backgroundUpdateImagePreviewMethod = backgroundPageType.GetMethod("UpdateImagePreview", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((backgroundImagePickerButtonField = backgroundPageType.GetField("imageUrlPickerButton", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((backgroundImageEditField = backgroundPageType.GetField("imageUrlEdit", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((backgroundImageAttributeField = backgroundPageType.GetField("imageAttribute", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;

					if ((edgesPageType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.Pages.EdgesStylePage")) == null)
						break;
					if ((edgesSaveColorMethod = edgesPageType.GetMethod("SaveBorderColorUI", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((edgesUpdateColorPreviewMethod = edgesPageType.GetMethod("UpdateBorderColorPreview", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((edgesColorPickerButtonField = edgesPageType.GetField("colorPickerButton", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((edgesColorComboField = edgesPageType.GetField("borderColorCombo", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((edgesSelectionComboField = edgesPageType.GetField("borderSelectionCombo", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;

					if ((listsPageType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.Pages.ListsStylePage")) == null)
						break;
					if ((listsUpdateImagePreviewMethod = listsPageType.GetMethod("UpdateBulletImagePreview", BindingFlags.NonPublic | BindingFlags.Instance
										)) == null)
						break;
					if ((listsImagePickerField = listsPageType.GetField("customImagePicker", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((listsImageEditField = listsPageType.GetField("customImageEdit", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((listsImageAttributeField = listsPageType.GetField("bulletImageAttribute", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;

					if ((otherPageType = assembly.GetType(strDesignerNamespacePrefix + "StyleDesigner.Pages.OtherStylePage")) == null)
						break;
					if ((otherUrlPickerButtonField = otherPageType.GetField("urlPickerButton", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((otherBehaviorEditField = otherPageType.GetField("behaviorEdit", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;
					if ((otherBehaviorAttributeField = otherPageType.GetField("behaviorAttribute", BindingFlags.NonPublic | BindingFlags.Instance)) == null)
						break;

					invokeBuilderMethod = styleBuilderType.GetMethod("InvokeBuilder");

					// Stops after the first recognised assembly has been processed, whether or not
					// every lookup succeeded.
					break;
				}
			}
		}

		[DllImport("user32.dll")]
		static extern IntPtr GetActiveWindow();
	
		/// <summary>
		/// Returns Modal only when the reflected dialog is fully available. None tells the property
		/// grid to offer no editor button.
		/// </summary>
		public static UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (invokeBuilderMethod != null)
				return UITypeEditorEditStyle.Modal;
			return UITypeEditorEditStyle.None;
		}

		/// <summary>
		/// Accepts an ElementStyle, or a null or string value when the instance being edited is an
		/// ElementStyle; any other value is returned unchanged. After OK it returns a new value of
		/// the same kind holding the dialog's CSS text, otherwise the original value.
		/// </summary>
		public static object EditValue(ITypeDescriptorContext context, object value)
		{
			if (invokeBuilderMethod == null)
				return value;

			// get property value

			string strCSS = null;
			// Remembers the input kind, so an ElementStyle comes back as a new ElementStyle and a
			// string comes back as a string.
			bool isElementStyle = false;
			if ((value is ElementStyle))
			{
				strCSS = ((ElementStyle)value).CssText;
				isElementStyle = true;
			}
			else if (((context.Instance) is ElementStyle) &&
				((value == null) ||
				(value is string)))
				strCSS = ((string)value);
			else
				return value;

			// edit in style builder

			object builder = Activator.CreateInstance(styleBuilderType);
			// The form is also kept in a local variable, so the finally block disposes this
			// dialog's form even if the static field is replaced.
			Form form = builderForm = (Form)createFormMethod.Invoke(builder, null);
			try
			{
				// Pages must exist before Initialize runs. Initialize receives the builder's site,
				// its page list and the starting CSS text, plus fixed values for the remaining
				// arguments.
				initPagesMethod.Invoke(builder, new object[]{-1});
				formInitializeMethod.Invoke(builderForm, new object[]{styleBuilderSiteField.GetValue(builder), getPagesMethod.Invoke(builder, null), strCSS, 0, null, 1, null});

				// TreeView

				System.Windows.Forms.TreeView pageSelector = (System.Windows.Forms.TreeView)pageSelectorField.GetValue(builderForm);
				// Page selection is where the bindings are attached, because each page's controls
				// are read from its page site only once that page is selected.
				pageSelector.AfterSelect += new TreeViewEventHandler(OnPageSelected);

				// Help button

				if (helpButtonField != null)
				{
					Button helpButton = (Button)helpButtonField.GetValue(builderForm);
					helpButton.Click += new EventHandler(OnHelpClick);
				}

				// Define image and behavior picking URL style

				pages = (Array)getPagesMethod.Invoke(builder, null);
				// Fresh flags for each dialog, since a new builder has new page objects whose
				// buttons are not yet bound.
				pagesHooked = new bool[10];

				// The component is taken from the edited instance itself, then through
				// ITypeResolver, and finally from the designer's root control if both give null.
				if (context.Instance is IComponent)
					component = (IComponent)(context.Instance);
				else if (context.Instance is ITypeResolver)
					component = (IComponent)((ITypeResolver)(context.Instance)).Resolve(typeof(IComponent));

				if (component == null)
					component = DesignerServices.PropertyFilterHost.GetRootControl();

				// Blocks until the dialog closes. The page-selection and button handlers run
				// during this call.
				if (builderForm.ShowDialog(null) == DialogResult.OK)
				{
					// The style object's string form is the resulting CSS text.
					strCSS = getStyleObjectMethod.Invoke(builderForm, null).ToString();
					if (isElementStyle)
					{
						ElementStyle style = new ElementStyle();
						style.CssText = strCSS;
						value = style;
					}
					else value = strCSS;
				}
			}
			finally
			{
				if (form != null)
					((IDisposable)form).Dispose();
			}
			return value;
		}

		/// <summary>
		/// Uses the form's own active page index rather than the selected tree node. It returns
		/// without binding when the index is out of range, the page site holds no page yet, or the
		/// page was already bound.
		/// </summary>
		static void OnPageSelected(object sender, TreeViewEventArgs e)
		{
			int pageIndex = (int)activePageIndexField.GetValue(builderForm);
			if (pageIndex < 0 || pageIndex >= pages.Length)
				return;

			object page = pageSitePageField.GetValue(pages.GetValue(pageIndex));
			if (page == null)
				return;
			if (pagesHooked[pageIndex] == true)
				return;
			pagesHooked[pageIndex] = true;

			// Exact type equality picks the binding, so a page of any other type, including a
			// subclass, gets no binding.
			Type pageType = page.GetType();
			if (pageType == fontPageType)
				new ColorPickerBinding(page, fontColorPickerButtonField, fontColorComboField, fontColorAttributeField, fontUpdateColorPreviewMethod);
			else if (pageType == backgroundPageType)
			{
				new ColorPickerBinding(page, backgroundColorPickerButtonField, backgroundColorComboField, backgroundColorAttributeField, backgroundUpdateColorPreviewMethod);
				new UrlPickerBinding(page, backgroundImagePickerButtonField, backgroundImageEditField, backgroundImageAttributeField, backgroundUpdateImagePreviewMethod, "Select Background Image", "Image Files(*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png|All Files(*.*)|*.*|");
			}
			else if (pageType == edgesPageType)
				new ColorComboBinding(page);
			else if (pageType == listsPageType)
				new UrlPickerBinding(page, listsImagePickerField, listsImageEditField, listsImageAttributeField, listsUpdateImagePreviewMethod, "Select Background Image", "Image Files(*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png|All Files(*.*)|*.*|");
			else if (pageType == otherPageType)
				new UrlPickerBinding(page, otherUrlPickerButtonField, otherBehaviorEditField, otherBehaviorAttributeField, null, "Select Behavior", "Behavior Files(*.htc)|*.htc|All Files(*.*)|*.*|");
		}

		/// <summary>
		/// Opens a fixed help page through HelpLauncher instead of the dialog's own help action.
		/// </summary>
		static void OnHelpClick(object sender, EventArgs e)
		{
			HelpLauncher.OpenPath(@"http://msdn.microsoft.com/library/default.asp?url=/library/en-us/vsintro7/html/vxurfstylebuilder.asp");
		}

		/// <summary>
		/// Binds a page's color picker button to ColorBuilder. It reads the page's button, color
		/// combo and attribute once when created, then handles every later click.
		/// </summary>
		private class ColorPickerBinding
		{
			protected object target;

			protected object colorCombo;

			protected object attribute;

			protected MethodInfo callback;

			public ColorPickerBinding(object page, FieldInfo buttonField, FieldInfo comboField, FieldInfo attributeField, MethodInfo updateMethod)
			{
				target = page;
				callback = updateMethod;
				Button button = (Button)buttonField.GetValue(page);
				colorCombo = comboField.GetValue(page);
				
				// The edges binding passes no attribute field, so the attribute stays null for it.
				if (attributeField != null)
					attribute = attributeField.GetValue(page);
				button.Click += OnClick;
			}

			/// <summary>
			/// Builds a hidden owner control for the color dialog and passes in the combo's current
			/// color text. A null result leaves everything unchanged. Otherwise the combo is set
			/// first, then the attribute and page are marked dirty, and finally the page's preview
			/// method runs, so the preview reads the new color.
			/// </summary>
			public virtual void OnClick(object sender, EventArgs e)
			{
				if (component == null)
					return;
				Control owner = new Control();
				// Forces creation of the control's window handle so the dialog has a real owner
				// window.
				owner.CreateControl();
				string strText = (string)colorProperty.GetGetMethod().Invoke(colorCombo, null);
				strText = ColorBuilder.BuildColor(component, owner, strText);
				if (strText != null)
				{
					colorProperty.GetSetMethod().Invoke(colorCombo, new object[]{strText});
					setAttributeDirtyMethod.Invoke(attribute, new object[]{true});
					setDirtyMethod.Invoke(target, null);
					callback.Invoke(target, null);
				}
				owner.Dispose();
			}
		}

		/// <summary>
		/// Edges variant: the color belongs to whichever border side is selected in the page's
		/// selection combo, so saving and previewing both take that side's index.
		/// </summary>
		private class ColorComboBinding : ColorPickerBinding
		{
			private System.Windows.Forms.ComboBox borderSelectionCombo;

			public ColorComboBinding(object page)
				: base(page, edgesColorPickerButtonField, edgesColorComboField, null, edgesUpdateColorPreviewMethod)
			{
				borderSelectionCombo = (System.Windows.Forms.ComboBox)edgesSelectionComboField.GetValue(page);
			}

			public override void OnClick(object sender, EventArgs e)
			{
				if (component == null)
					return;
				Control owner = new Control();
				owner.CreateControl();
				string strText = (string)colorProperty.GetGetMethod().Invoke(colorCombo, null);
				strText = ColorBuilder.BuildColor(component, owner, strText);
				if (strText != null)
				{
					colorProperty.GetSetMethod().Invoke(colorCombo, new object[]{strText});
					// With index 2 selected, for example, the combo's new color is saved for side
					// 2 and the preview method is called with 2.
					int selectedIndex = borderSelectionCombo.SelectedIndex;
					edgesSaveColorMethod.Invoke(target, new object[]{selectedIndex});
					setDirtyMethod.Invoke(target, null);
					callback.Invoke(target, new object[]{selectedIndex});
				}
				owner.Dispose();
			}
		}

		/// <summary>
		/// Binds a page's URL picker button to UrlBuilder, editing the text box that holds the URL
		/// and marking the matching attribute dirty.
		/// </summary>
		private class UrlPickerBinding
		{
			private object target;

			private TextBox urlEdit;

			private object attribute;

			private MethodInfo callback;

			private string dialogCaption;

			private string dialogFilter;

			public UrlPickerBinding(object page, FieldInfo buttonField, FieldInfo editField, FieldInfo attributeField, MethodInfo updateMethod, string caption, string filter)
			{
				target = page;
				callback = updateMethod;
				dialogCaption = caption;
				dialogFilter = filter;
				Button button = (Button)buttonField.GetValue(page);
				urlEdit = (TextBox)editField.GetValue(page);
				attribute = attributeField.GetValue(page);
				button.Click += OnClick;
			}

			/// <summary>
			/// Starts the URL dialog from the text box's current value, using this binding's
			/// caption and filter. A null result means nothing changes. A new URL is written back,
			/// then the attribute and page are marked dirty, and the preview refreshes only when a
			/// callback was given.
			/// </summary>
			public void OnClick(object sender, EventArgs e)
			{
				if (component == null)
					return;
				Control owner = new Control();
				owner.CreateControl();
				string strText = urlEdit.Text;
				strText = UrlBuilder.BuildUrl(component, owner, strText, dialogCaption, dialogFilter);
				if (strText != null)
				{
					urlEdit.Text = strText;
					setAttributeDirtyMethod.Invoke(attribute, new object[]{true});
					setDirtyMethod.Invoke(target, null);
					if (callback != null)
						callback.Invoke(target, null);
				}
				owner.Dispose();
			}
		}
	}
}
