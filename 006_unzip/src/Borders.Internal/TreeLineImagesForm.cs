/*
 * A modal dialog lets the user see every tree line image on a grid, replace any image by URL, pick
 * an application-relative image folder, and reset images to their defaults. ShowEditor copies the
 * folder, per-kind URLs, size limits and display mode from a TreeViewLineImages object into a new
 * form, then shows it through the editor service. Only when the dialog returns OK are the URLs,
 * mode and folder written back. The paint handler lays out ImageSlot cells and measures caption
 * widths, and it stores the shared cellSize that layout sizing, hit-testing and the mouse handlers
 * read. Left-clicking a cell opens a text editor through a drop-down service, and right-clicking
 * opens a reset menu.
 */
#pragma warning disable 1591


using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using VELTELIX.Web;
namespace Borders.Internal
{
	/// <summary>
	/// Summary description for TreeLineUI.
	/// </summary>
	internal class TreeLineImagesForm : System.Windows.Forms.Form
	{
		[DllImport("user32.dll")] public static extern int GetSystemMetrics(int index);
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.ImageList imgError;
		private System.Windows.Forms.Button btnFolder;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.ContextMenu mnuImages;
		private System.Windows.Forms.MenuItem mnuSingleItem;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton cbAllImages;
		private System.Windows.Forms.RadioButton cbPlusMinusOnly;
		private System.Windows.Forms.Panel panImages;
		private System.Windows.Forms.PictureBox pbImages;
		private System.Windows.Forms.MenuItem mnuAllItems;
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Cast to ComponentHolder wherever the folder override or root path is read or set, so it
		/// must be that type and must be assigned before SetImageFolder or btnFolder_Click runs.
		/// </summary>
		private DesignContext context;
		private EditorServices editorServices;
		/// <summary>
		/// Folder chosen by the user; it is written back to lineImages on OK. When set through the
		/// folder button it starts with ~ and uses forward slashes.
		/// </summary>
		private String imageFolder;
		/// <summary>
		/// Default URLs indexed by ImageKind, fetched lazily by GetImageUrl and set back to null on
		/// a mode change, because the fetch takes the plus/minus mode as input.
		/// </summary>
		private String[] defaultUrls;
		/// <summary>
		/// Slot under the mouse pointer, outlined in the highlight colour; selectedSlot is outlined
		/// in black while its image is being edited or its context menu is open.
		/// </summary>
		private ImageSlot hoverSlot;
		private ImageSlot selectedSlot;
		private const int Spacing = 2;
		/// <summary>
		/// Widest caption in pixels for slots in logical columns below 11 (tree) and 11 or above
		/// (top level); these only grow during painting and are reset to 0 on a mode change.
		/// </summary>
		private int treeCaptionWidth = 0;
		private int topLevelCaptionWidth = 0;
		/// <summary>
		/// Forced drawing size taken from lineImages and capped at 100; 0 means each image is drawn
		/// at its natural size.
		/// </summary>
		private int imageWidth = 0;
		private int imageHeight = 0;	  
		/// <summary>
		/// Grid cell size from GetCellSize; HitTest and the mouse handlers divide by it, so it must
		/// be computed (by a paint or a mode change) before mouse input is mapped to cells.
		/// </summary>
		private Size cellSize ; // Cell size

		/// <summary>
		/// Values double as indices into imageUrls and defaultUrls, and Count sizes those arrays;
		/// GetCellSize in plus/minus mode loads only the kinds before VerticalLine, namely
		/// Collapsed, Expanded and Leaf.
		/// </summary>
		enum ImageKind
		{
			Collapsed, Default = Collapsed,
			Expanded,
			Leaf,
			VerticalLine,
			LastLeaf,
			LeafAlt,
			CollapsedChild,
			ExpandedChild,
			LastCollapsedChild,
			LastExpandedChild,
			SingleRoot,
			CollapsedSingleRoot,
			ExpandedSingleRoot,
			FirstRootWithoutChildren,
			CollapsedFirstTopLevel,
			ExpandedFirstTopLevel,
			Count
		}
		/// <summary>
		/// Places one ImageKind at a logical grid column and row; a null Description draws the
		/// image with no caption, as done for the connecting vertical lines.
		/// </summary>
		private class ImageSlot
		{
			public int Column;
			public int Row;
			public ImageKind Kind;
			public String Description;

			public ImageSlot(int column, int row, ImageKind kind, String description)
			{
				this.Column = column;
				this.Row = row;
				this.Kind = kind;
				this.Description = description;
			}
		}

		/// <summary>
		/// User overrides indexed by ImageKind; a null or empty entry makes GetImageUrl fall back
		/// to the default.
		/// </summary>
		private String[] imageUrls = new String[(int)ImageKind.Count];
		private Pen highlightPen = new Pen(Color.Red, 1);
		private ImageSlot[] plusMinusSlots = 
			{			
				new ImageSlot(1, 1, ImageKind.Collapsed, "Collapsed item"),
				new ImageSlot(1, 2, ImageKind.Expanded, "Expanded item"),
				new ImageSlot(2, 3, ImageKind.Leaf, "Leaf node")
			};
		/// <summary>
		/// Two sample trees: columns 1 to 4 show nested nodes, columns 11 and 12 show top-level
		/// nodes and are shifted right by GetDisplayColumn; a kind can occupy several cells
		/// (LastLeaf appears five times), and editing one of them changes every cell of that kind.
		/// </summary>
		private ImageSlot[] allSlots = 
			{
				new ImageSlot(1, 1, ImageKind.ExpandedSingleRoot, "Expanded root node"), 
				new ImageSlot(2, 2, ImageKind.ExpandedChild, "Expanded child node"), 
				new ImageSlot(2, 3, ImageKind.VerticalLine, null), 
				new ImageSlot(3, 3, ImageKind.CollapsedChild, "Collapsed child node"), 
				new ImageSlot(2, 4, ImageKind.VerticalLine, null), 
				new ImageSlot(3, 4, ImageKind.LastExpandedChild, "Last expanded child node"), 
				new ImageSlot(2, 5, ImageKind.VerticalLine, null), 
				new ImageSlot(4, 5, ImageKind.LastLeaf, "Last node"), 
				new ImageSlot(2, 6, ImageKind.LastCollapsedChild, "Last collapsed child node"), 
				new ImageSlot(1, 8, ImageKind.CollapsedSingleRoot, "Collapsed root node"), 
				new ImageSlot(1, 10, ImageKind.SingleRoot, "Single root node"), 
				new ImageSlot(11, 1, ImageKind.CollapsedFirstTopLevel, "Collapsed first top level node"), 
				new ImageSlot(11, 2, ImageKind.LastLeaf, "Last node"), 
				new ImageSlot(11, 4, ImageKind.ExpandedFirstTopLevel, "Expanded first top level node"), 
				new ImageSlot(11, 5, ImageKind.VerticalLine, null), 
				new ImageSlot(12, 5, ImageKind.LastLeaf, "last node"), 
				new ImageSlot(11, 6, ImageKind.LastLeaf, "Last node"), 
				new ImageSlot(11, 8, ImageKind.FirstRootWithoutChildren, "First top level node"), 
				new ImageSlot(11, 9, ImageKind.LeafAlt, "leaft node"), 
				new ImageSlot(11, 10, ImageKind.LastLeaf, "Last node")
			};
			 
		public TreeLineImagesForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TreeLineImagesForm));

			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.imgError = new System.Windows.Forms.ImageList(components);
			this.btnFolder = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.mnuImages = new System.Windows.Forms.ContextMenu();
			this.mnuSingleItem = new System.Windows.Forms.MenuItem();
			this.mnuAllItems = new System.Windows.Forms.MenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblFolder = new System.Windows.Forms.Label();
			this.panImages = new System.Windows.Forms.Panel();
			this.pbImages = new System.Windows.Forms.PictureBox();
			this.cbPlusMinusOnly = new System.Windows.Forms.RadioButton();
			this.cbAllImages = new System.Windows.Forms.RadioButton();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox1.SuspendLayout();
			this.panImages.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(184, 460);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(272, 460);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(404, 32);
			this.label1.TabIndex = 3;
			this.label1.Text = "Click on any image to replace the default image, or click \"Browse Folder\" to sele"+
				"ct a folder containing all images. Right click any image to reset to default.";
			// 
			// lblInfo
			// 
			this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblInfo.Location = new System.Drawing.Point(8, 352);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(404, 48);
			this.lblInfo.TabIndex = 8;
			this.lblInfo.Text = "Information about the image.";
			// 
			// imgError
			// 
			this.imgError.ImageSize = new System.Drawing.Size(16, 16);
			this.imgError.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgError.ImageStream")));
			this.imgError.TransparentColor = System.Drawing.Color.White;
			// 
			// btnFolder
			// 
			this.btnFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFolder.Location = new System.Drawing.Point(292, 408);
			this.btnFolder.Name = "btnFolder";
			this.btnFolder.Size = new System.Drawing.Size(120, 23);
			this.btnFolder.TabIndex = 10;
			this.btnFolder.Text = "Browse &Folder";
			this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHelp.Location = new System.Drawing.Point(360, 460);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 11;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// mnuImages
			// 
			this.mnuImages.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
						this.mnuSingleItem,
						this.mnuAllItems});
			// 
			// mnuSingleItem
			// 
			this.mnuSingleItem.Index = 0;
			this.mnuSingleItem.Text = "Reset the image to default";
			this.mnuSingleItem.Click += new System.EventHandler(this.mnuSingleItem_Click);
			// 
			// mnuAllItems
			// 
			this.mnuAllItems.Index = 1;
			this.mnuAllItems.Text = "Reset all images to default";
			this.mnuAllItems.Click += new System.EventHandler(this.mnuAllItems_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(
				new System.Windows.Forms.Control[] {
						this.lblFolder,
						this.panImages,
						this.cbPlusMinusOnly,
						this.cbAllImages,
						this.btnFolder,
						this.lblInfo,
						this.label1});
			this.groupBox1.Location = new System.Drawing.Point(12, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(428, 444);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Images";
			// 
			// lblFolder
			// 
			this.lblFolder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFolder.Location = new System.Drawing.Point(8, 408);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.Size = new System.Drawing.Size(276, 23);
			this.lblFolder.TabIndex = 14;
			// 
			// panImages
			// 
			this.panImages.AutoScroll = true;
			this.panImages.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panImages.Controls.AddRange(
				new System.Windows.Forms.Control[] {
						this.pbImages});
			this.panImages.Location = new System.Drawing.Point(12, 100);
			this.panImages.Name = "panImages";
			this.panImages.Size = new System.Drawing.Size(400, 240);
			this.panImages.TabIndex = 13;
			// 
			// pbImages
			// 
			this.pbImages.BackColor = System.Drawing.SystemColors.Window;
			this.pbImages.Location = new System.Drawing.Point(0, 0);
			this.pbImages.Name = "pbImages";
			this.pbImages.Size = new System.Drawing.Size(404, 220);
			this.pbImages.TabIndex = 1;
			this.pbImages.TabStop = false;
			this.pbImages.Paint += new System.Windows.Forms.PaintEventHandler(this.pbImages_Paint);
			this.pbImages.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbImages_MouseMove);
			this.pbImages.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbImages_MouseDown);
			// 
			// cbPlusMinusOnly
			// 
			this.cbPlusMinusOnly.Location = new System.Drawing.Point(16, 72);
			this.cbPlusMinusOnly.Name = "cbPlusMinusOnly";
			this.cbPlusMinusOnly.Size = new System.Drawing.Size(396, 24);
			this.cbPlusMinusOnly.TabIndex = 12;
			this.cbPlusMinusOnly.Text = "Display plus, minus and leaf node images only.";
			this.cbPlusMinusOnly.CheckedChanged += new System.EventHandler(this.cbPlusMinusOnly_CheckedChanged);
			// 
			// cbAllImages
			// 
			this.cbAllImages.Location = new System.Drawing.Point(16, 56);
			this.cbAllImages.Name = "cbAllImages";
			this.cbAllImages.Size = new System.Drawing.Size(396, 16);
			this.cbAllImages.TabIndex = 11;
			this.cbAllImages.Text = "Display all images, including plus, minus and various line images.";
			this.cbAllImages.CheckedChanged += new System.EventHandler(this.cbPlusMinusOnly_CheckedChanged);
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.Description = "Please select the folder that contains all the tree line images with pre-defined"+
				" file names.";
			this.folderBrowserDialog1.ShowNewFolderButton = false;
			// 
			// TreeLineUI
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(454, 496);
			this.ControlBox = false;
			this.Controls.AddRange(
				new System.Windows.Forms.Control[] {
						this.groupBox1,
						this.btnHelp,
						this.btnCancel,
						this.btnOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TreeLineUI";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Tree Line Images";
			this.Load += new System.EventHandler(this.TreeLineUI_Load);
			this.Activated += new System.EventHandler(this.TreeLineUI_Activated);
			this.groupBox1.ResumeLayout(false);
			this.panImages.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns true only when the user confirms with OK; on cancel lineImages is left
		/// untouched. In both cases the folder override on the context is cleared before the form
		/// is disposed.
		/// </summary>
		public static bool ShowEditor(DesignContext context, EditorServices services, IWindowsFormsEditorService editorService, TreeViewLineImages lineImages) 
		{
			using (TreeLineImagesForm form = new TreeLineImagesForm())
			{
				// Initialize context
				form.editorServices = services;
				// Must be assigned before SetImageFolder, which casts context to ComponentHolder.
				form.context = context;
				
				// Copy image array
				form.SetImageFolder(lineImages.ImageFolder);
				String[] urls = lineImages.ImageUrls;
				if (urls != null)
				{
					for (int i = 0; i < urls.Length; i++)
					{
						// Incoming entries past ImageKind.Count are dropped, and a shorter array
						// leaves the remaining kinds null, meaning default.
						if (i < form.imageUrls.Length)
						{
							form.imageUrls[i] = urls[i];
						}
					}
				}

				// Initialize image size
				int size = lineImages.ImageWidth; 
				// Clamped to 100, and a value of zero or below leaves the field at 0; for example
				// 150 becomes 100 and -5 is ignored.
				if (size > 100) size = 100;
				if (size > 0) form.imageWidth = size;
				
				size = lineImages.ImageHeight; 
				if (size > 100) size = 100;
				if (size > 0) form.imageHeight = size;


				// Initialize check boxes
				if (lineImages.PlusMinusOnly)
				{
					// Changing Checked raises CheckedChanged, which resets the cached defaults and
					// caption widths and computes cellSize before the dialog appears.
					form.cbPlusMinusOnly.Checked = true;
				}
				else
				{
					form.cbAllImages.Checked = true;
				}


				if (editorService.ShowDialog(form) == System.Windows.Forms.DialogResult.OK)
				{
					// Copy back changes
					lineImages.ImageUrls = form.imageUrls;
					lineImages.PlusMinusOnly = form.cbPlusMinusOnly.Checked;
					lineImages.ImageFolder = form.imageFolder;

					// Runs after imageFolder has been copied to lineImages, so the chosen folder
					// survives while the context override is cleared.
					form.SetImageFolder(null);
					return true;
				}
				
				// Image folder always wipes out its content
				form.SetImageFolder(null);
			}
			return false;
		}


		/// <summary>
		/// Uses the user's URL for the kind if it is non-empty; otherwise it uses the default list
		/// for the current mode, fetched once and reused until the mode changes.
		/// </summary>
		private String GetImageUrl(ImageKind kind)
		{
			String url = imageUrls[(int)kind];	// Does the user replace it?
			if (!StringUtility.IsNonEmpty(url))
			{
				if (defaultUrls == null)	// Haven't fetched the default image paths?
				{
					// Remember these and fetch the default image paths
					defaultUrls = App.Internal.DesignerServices.LineImages.ProperUrlForType(cbPlusMinusOnly.Checked);
				}
				url = defaultUrls[(int)kind];
			}
			return url;
		}

		/// <summary>
		/// Loads an image.
		/// </summary>
		/// <param name="path">The image path or name of the image in the Resources.</param>
		public static System.Drawing.Image LoadImage(String path, EditorServices services, DesignContext context)
		{
			// Resolves the path as localized text, then treats a name without a dot as a resource
			// name and anything else as a style-resolved URL read with WebClient; any exception
			// while resolving, opening or decoding returns null rather than throwing.
			Stream stream = null;
			try
			{
				path = App.Internal.DesignerServices.StringResolver.GetLocalizedText(path, false);
				if (path != null && path.IndexOf(".") < 0)
				{
					// No dot in the file name, use resource name
					stream = App.Internal.DesignerServices.StringResolver.OpenResource(path);
				}
				else
				{
					path = services.GetStyleName(path, context);
					stream = (new WebClient ()).OpenRead(path);
				}
				// Copying into a new Bitmap detaches the result from the stream, which GDI+ needs
				// open for an image loaded with FromStream, so the finally block can close it.
				using (System.Drawing.Image streamImage = System.Drawing.Image.FromStream(stream))
					return new System.Drawing.Bitmap(streamImage);
			}
			catch
			{
				return null;
			}
			finally
			{
				if (stream!=null)
					stream.Close();
			}
		}

		private System.Drawing.Image LoadImage(ImageKind kind)
		{
			return LoadImage(GetImageUrl(kind), editorServices, context);
		}

		/// <summary>
		/// Centres the first icon of imgError in the cell; for example, a 19x20 cell with a 16x16
		/// icon gives an offset of (1, 2).
		/// </summary>
		private void DrawErrorImage(System.Drawing.Graphics graphics, int x, int y, int width, int height)
		{
			// Draw the error sign
			graphics.DrawImage(imgError.Images[0], x + (width - imgError.ImageSize.Width) / 2, 
				y + (height - imgError.ImageSize.Height) / 2);
		}

		/// <summary>
		/// Moves logical columns 11 and above so the top-level sample starts after the widest tree
		/// caption. With cellWidth 19 and treeCaptionWidth 150, captionColumns is ceil(150/19) = 8,
		/// so column 11 maps to 4+8+1-1 = 12 and column 12 maps to 13. While treeCaptionWidth is 0,
		/// columns are unchanged.
		/// </summary>
		private int GetDisplayColumn(int column)
		{
			int cellWidth = cellSize.Width;
			if (column >= 11 && treeCaptionWidth > 0)
			{
				int captionColumns = (treeCaptionWidth + cellWidth - 1) / cellWidth;
				column = 4 + captionColumns + 1 + (column - 12);	
			}
			return column;
		}

		private void pbImages_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Draw the background
			e.Graphics.FillRectangle(new SolidBrush(pbImages.BackColor), pbImages.ClientRectangle);
			
			// Draw grid
			Pen gridPen = new Pen(Color.Gainsboro, 1);
			gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			// Recomputed on every paint, which reloads every image, so a changed URL or folder
			// changes the grid on the next repaint.
			cellSize = GetCellSize();
			int cellWidth = cellSize.Width;
			int cellHeight = cellSize.Height;
			Size clientSize = pbImages.ClientSize;
			
			for (int x = cellWidth; x < clientSize.Width; x += cellWidth)
			{
				e.Graphics.DrawLine(gridPen, new Point(x, 0), new Point(x, clientSize.Height));
			}
			for (int y = cellHeight; y < clientSize.Height; y += cellHeight)
			{
				e.Graphics.DrawLine(gridPen, new Point(0, y), new Point(clientSize.Width, y));
			}

			// Draw the images
			ImageSlot[] slots = (cbPlusMinusOnly.Checked) ? plusMinusSlots : allSlots;
			// Only display columns 0 to 19 and the rows that fit whole in the picture box are
			// scanned, so a slot mapped outside that range is not drawn.
			for (int col = 0; col < 20; col ++)
			{
				for (int row = 0; row < clientSize.Height / cellHeight; row ++)
				{
					for (int index = 0; index < slots.Length; index ++)
					{ 
						ImageSlot slot = slots[index];
						if (GetDisplayColumn(slot.Column) == col && slot.Row == row)
						{
							// Draw image
							Image image = null;
							try
							{
								// A null result from LoadImage throws on image.Width, and the
								// catch draws the error sign in the cell instead.
								image = LoadImage(slot.Kind);
								int left = col * cellWidth;
								int top = row * cellHeight;
								int width = image.Width;
								// A forced size overrides the natural size, and the image is
								// centred in the cell; for example, width 16 in a 19-pixel cell
								// starts at left + 1.
								if (imageWidth > 0) width = imageWidth;
								int height = image.Height;
								if (imageHeight > 0) height = imageHeight;

								e.Graphics.DrawImage(image, left + (cellWidth - width) / 2, top + (cellHeight - height) / 2, width, height);
							}
							catch
							{
								DrawErrorImage(e.Graphics, col * cellWidth, row * cellHeight, cellWidth, cellHeight);
							}
							finally
							{
								if (image != null)
									image.Dispose();
							}

							// Draw caption
							if (slot.Description != null)
							{
								// Measure width of the widest caption
								StringFormat format = new StringFormat();
								format.Alignment = StringAlignment.Near;
								format.LineAlignment = StringAlignment.Center;
								
								// Tree captions feed the column shift in GetDisplayColumn, and
								// top-level captions feed the extra width in UpdateImageBoxSize.
								if (slot.Column < 11)
								{
									SizeF captionSize = e.Graphics.MeasureString(slot.Description, Font, 1000, format);

									if (captionSize.Width > treeCaptionWidth) treeCaptionWidth = (int)captionSize.Width;
								}
								else
								{
									SizeF captionSize = e.Graphics.MeasureString(slot.Description, Font, 1000, format);
									
									if (captionSize.Width > topLevelCaptionWidth) topLevelCaptionWidth = (int)captionSize.Width;
								}

								// The caption goes in a 200-pixel box starting at the cell to the
								// right of the image, vertically centred on the row.
								e.Graphics.DrawString(slot.Description, Font, Brushes.Black, 
									new RectangleF(col * cellWidth + cellWidth, row * cellHeight, 200, cellHeight), format);
							}
						}
					}
					// Outlines are drawn after the slot loop, so they sit on top of the image for
					// that cell.
					if (hoverSlot != null && GetDisplayColumn(hoverSlot.Column) == col && hoverSlot.Row == row)
					{
						Pen hoverPen = new Pen(SystemColors.Highlight, 1);
						e.Graphics.DrawRectangle(hoverPen, col * cellWidth, row * cellHeight, cellWidth, cellHeight);												 
					}

					if (selectedSlot != null && GetDisplayColumn(selectedSlot.Column) == col && selectedSlot.Row == row)
					{
						Pen selectPen = new Pen(Brushes.Black, 1);
						e.Graphics.DrawRectangle(selectPen, col * cellWidth, row * cellHeight, cellWidth, cellHeight);												 
					}

				
				}
			}
		}

		/// <summary>
		/// Sizes pbImages to fit the caption-derived columns plus four more, and 11 rows, but never
		/// smaller than the panel's client area, so the auto-scrolling panel scrolls only when
		/// needed. For example, cellWidth 19 with captions of 150 and 170 pixels gives (8+9+4)*19 =
		/// 399; if that exceeds the panel width, 50 pixels of margin are added.
		/// </summary>
		private void UpdateImageBoxSize()
		{
			// Overall cell size
			cellSize = GetCellSize();
			int cellWidth = cellSize.Width;
			
			// Columns taken by the tree line images at the beginning
			int imageColumns = (treeCaptionWidth + cellWidth - 1) / cellWidth;
			
			// Columns takend by the widest caption after the tree line images
			int captionColumns = (topLevelCaptionWidth + cellWidth - 1) / cellWidth;
			
			// Overall width
			int width = (imageColumns + captionColumns + 4) * cellWidth;
			
			// Overall height
			int height = cellSize.Height * 11;

			if (width > panImages.ClientSize.Width)
			{
				width += 50;
			}

			width = Math.Max(panImages.ClientSize.Width, width);
			height = Math.Max(panImages.ClientSize.Height, height);

			if (width != pbImages.Width) pbImages.Width = width;
			if (height != pbImages.Height) pbImages.Height = height;
			pbImages.Invalidate();
		}

		/// <summary>
		/// Both radio buttons share this handler, so it runs for the button being checked and for
		/// the one being unchecked. Refresh paints synchronously first, so the caption widths are
		/// measured again before UpdateImageBoxSize reads them.
		/// </summary>
		private void cbPlusMinusOnly_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reset default URL
			defaultUrls = null;

			// Reset widths of captions
			treeCaptionWidth = 0;
			topLevelCaptionWidth = 0;
			
			cellSize = GetCellSize();
			pbImages.Refresh();

			UpdateImageBoxSize();
		}

		/// <summary>
		/// Maps a point in picture-box coordinates to a cell using the cellSize from the last
		/// paint, and returns the first slot of the current layout whose display column and row
		/// match, or null for an empty cell.
		/// </summary>
		private ImageSlot HitTest(Point point)
		{
			int cellWidth = cellSize.Width;
			int cellHeight = cellSize.Height;
			Size clientSize = pbImages.ClientSize;

			ImageSlot[] slots = (cbPlusMinusOnly.Checked) ? plusMinusSlots : allSlots;
			int column = point.X / cellWidth;
			int row = point.Y / cellHeight;
			
			foreach (ImageSlot slot in slots)
			{
				if (GetDisplayColumn(slot.Column) == column && slot.Row == row)
				{
					return slot;
				}
			}
			return null;
		}
		private void pbImages_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			if (e.Button == MouseButtons.Left)
			{
				ImageSlot slot = HitTest(point);
				if (slot != null)
				{ 
					int cellWidth = cellSize.Width;
					int cellHeight = cellSize.Height;
					// Anchors the drop-down at the top-left of the cell to the right of the
					// clicked one; for example, x = 45 with width 19 gives column 2 and x = 57,
					// converted to screen coordinates.
					point.X = (point.X / cellWidth + 1) * cellWidth;
					point.Y = (point.Y / cellHeight + 0) * cellHeight;
					point = pbImages.PointToScreen(point);
					
					// Fire up image picker
					DropDownEditorService service = new DropDownEditorService(this, point);
					
					selectedSlot = slot;
					pbImages.Invalidate();
					// Starts from the stored override rather than the default, so a kind that was
					// never edited opens with an empty value.
					String url = imageUrls[(int)slot.Kind];
					bool changed = App.Internal.DesignerServices.StringResolver.EditText
						(context, service, ref url);
					selectedSlot = null;
					pbImages.Invalidate();
					if (changed)
					{
						// Stored per kind, so every cell showing this kind picks up the new URL.
						imageUrls[(int)slot.Kind] = url;
						
						// Recalculate cell height since the image size could be changed
						cellSize = GetCellSize();
						pbImages.Invalidate();
					}

					// Returning here stops a handled left click from reaching the right-button
					// branch.
					return;
				}
			}
			
			if (e.Button == MouseButtons.Right)
			{
				ImageSlot rightSlot = HitTest(point);
				if (rightSlot != null)
				{
					// Records the slot so the reset menu items know which kind to clear.
					selectedSlot = rightSlot;
					pbImages.Invalidate();
					
					// Show context menu
					mnuImages.Show(pbImages, point);							
				}
			}
		}

		private void pbImages_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Repaints only when the slot under the pointer changes; leaving all slots keeps the
			// last text in the info label.
			ImageSlot slot = HitTest(new Point(e.X, e.Y));
			if (slot!=hoverSlot)
			{
				hoverSlot = slot;
				if (slot!=null)
				{
					String url = GetImageUrl(slot.Kind);
					lblInfo.Text = String.Format("Image:{0}\r\n\r\n{1}", url,
						GetImageDescription(slot.Kind));
				}
				pbImages.Invalidate();
			}

		}
		
		private void ClearHoverSlot(object sender, System.EventArgs e)
		{
			// Drops the hover outline and repaints only if one was shown.
			if (hoverSlot!=null)
			{
				hoverSlot = null;
				pbImages.Invalidate();
			}
		}

		private void mnuSingleItem_Click(object sender, System.EventArgs e)
		{
			// Nulling the override makes GetImageUrl fall back to the default; cellSize is
			// recomputed because the default image may be a different size.
			if (selectedSlot != null)
			{
				// Wipe out the customized URL, so the default URL will be used
				imageUrls[(int)selectedSlot.Kind] = null;
				selectedSlot = null;
				cellSize = GetCellSize();
				pbImages.Invalidate();
			}
		}

		private void TreeLineUI_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Returns the help text for the kind shown in the info label, or an empty string for a
		/// value with no case, such as Count.
		/// </summary>
		private String GetImageDescription(ImageKind kind)
		{
			switch (kind)
			{				
				case ImageKind.Collapsed:
					return "This image is used when a node is collapsed.";
				case ImageKind.Expanded:
					return "This image is used when a node is expanded.";
				case ImageKind.Leaf:
					return "This image is used for leaf node.";
				case ImageKind.SingleRoot:
					return "This image is used for a single root node.";
				case ImageKind.VerticalLine:
					return "This image is used to make up the vertical lines.";
				case ImageKind.LastLeaf:
					return "This image is used for the last leaf node.";
				case ImageKind.LeafAlt:
					return "This image is used for leaf node.";
				case ImageKind.CollapsedChild:
					return "This image is used for collapsed child node.";
				case ImageKind.ExpandedChild:
					return "This image is used for expanded child node.";
				case ImageKind.LastCollapsedChild:
					return "This image is used for the last collapsed child node.";
				case ImageKind.LastExpandedChild:
					return "This image is used for the last expanded child node.";
				case ImageKind.FirstRootWithoutChildren:
					return "This image is used for the first root node that has no child nodes.";
				case ImageKind.CollapsedFirstTopLevel:
					return "This image is used for collapsed first top level node.";
				case ImageKind.ExpandedFirstTopLevel:
					return "This image is used for expanded first top level node.";
				case ImageKind.CollapsedSingleRoot:
					return "This image is used for collapsed single root node.";
				case ImageKind.ExpandedSingleRoot:
					return "This image is used for expanded single root node.";
			}
			return String.Empty;
		}

		/// <summary>
		/// Keeps imageFolder, the label and the ComponentHolder override in step; a null or empty
		/// folder clears all three.
		/// </summary>
		private void SetImageFolder(String folder)
		{
			imageFolder = folder;
			if (StringUtility.IsNonEmpty(folder))
			{
				// Show folder
				lblFolder.Text = folder;
				((ComponentHolder)context).ImageDirectoryOverride = folder;
				((ComponentHolder)context).ExtraPath = "ImageFolder";
			}
			else
			{
				// Clear the image
				lblFolder.Text = String.Empty;
				((ComponentHolder)context).ImageDirectoryOverride = null;
				((ComponentHolder)context).ExtraPath = null;
			}
		}

		/// <summary>
		/// Clears the folder and every override; cellSize is not recomputed here, but the next
		/// paint recomputes it.
		/// </summary>
		private void mnuAllItems_Click(object sender, System.EventArgs e)
		{
			// Clear the image folder
			SetImageFolder(null);				

			// Clear customized image file name
			for (int i = 0; i < imageUrls.Length; i ++)
			{
				imageUrls[i] = null;
			}
			
			// Clear customized image URLs
			selectedSlot = null;
			pbImages.Invalidate();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			HelpLauncher.ShowHelpTopic(this, "VELTELIX.Web.TreeView.LineImages.html", Text);
		}

		/// <summary>
		/// Starts browsing at the resolved root and converts the choice to an application-relative
		/// path. Only a result starting with ~ is accepted, with backslashes turned into slashes
		/// (~\img becomes ~/img). Anything else, including an empty result, shows an error and
		/// leaves the folder unchanged.
		/// </summary>
		private void btnFolder_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.SelectedPath = ((ComponentHolder)context).ResolvedRootPath ;

			if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
			{
				// Convert the selected path to a virtual path regarding the application root directory
				String path = App.Internal.PathHelper.MakeAppRelative(folderBrowserDialog1.SelectedPath, ((ComponentHolder)context).ResolvedRootPath);
				if (StringUtility.IsNonEmpty(path))
				{
					if (path.StartsWith("~"))
					{
						path = path.Replace('\\', '/');
						SetImageFolder(path);
						// Recomputed because images in the new folder may be a different size.
						cellSize = GetCellSize();
						return;
					}
				}
				
				MessageBox.Show(this, "The image folder must be a path under your application's root directory.",
					"Browse Image Folder", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Starts at 19x20, grows to the forced image size, and then grows to the largest image of
		/// the kinds used in the current mode. Images that fail to load are skipped by the empty
		/// catch; for example, 16x16 images plus one 24x22 image give 24x22.
		/// </summary>
		private Size GetCellSize()
		{
			Size size = new Size(19, 20);
			if (imageWidth > size.Width) size.Width = imageWidth;
			if (imageHeight > size.Height) size.Height = imageHeight;
			
			Image image = null;
			
			ImageKind last = ImageKind.Count;
			if (cbPlusMinusOnly.Checked) last = ImageKind.VerticalLine;
			
			for (ImageKind kind = ImageKind.Collapsed ; kind < last; kind ++)
			{
				try
				{
					image = LoadImage(kind);
					if (image != null)
					{						
						Size imageSize = image.Size;
						if (imageSize.Height > size.Height) size.Height = imageSize.Height;
						if (imageSize.Width > size.Width) size.Width = imageSize.Width;
					}
						
					image.Dispose();
				}
				catch
				{
				}
			}
			
			return size;
		}

		/// <summary>
		/// Uses the same refresh-then-resize order as a mode change, so the size is based on
		/// caption widths measured by the synchronous paint.
		/// </summary>
		private void TreeLineUI_Activated(object sender, System.EventArgs e)
		{
			pbImages.Refresh();
			UpdateImageBoxSize();
		}

		/// <summary>
		/// Gives the text editor a place to show drop-down controls and dialogs: drop-downs open in
		/// a borderless form at a fixed screen point, and dialogs are owned by the given form.
		/// </summary>
		public class DropDownEditorService : IWindowsFormsEditorService
		{
			public DropDownEditorService(Form owner, Point location)
			{
				this.owner = owner;
				this.location = location;
			}

			/// <summary>
			/// Wraps the control in a bordered panel and then pumps messages until the form is
			/// hidden, either by CloseDropDown or by losing activation; it returns only then, so
			/// the caller can read the edited value right after the call.
			/// </summary>
			public void DropDownControl(System.Windows.Forms.Control control)
			{
				Form formTemp = new Form();
				formTemp.FormBorderStyle = FormBorderStyle.None;
				formTemp.ShowInTaskbar = false;
				formTemp.Icon = null;

				Panel panTemp= new Panel();
				panTemp.BorderStyle = BorderStyle.FixedSingle;
				panTemp.Dock = DockStyle.Fill;
				formTemp.Controls.Add(panTemp);
                // The difference between the panel's size and its client size is the border, so
                // the form is the control's size plus that border.
                formTemp.Size = new Size(
                    control.Width + panTemp.Width - panTemp.ClientSize.Width,
                    control.Height + panTemp.Height - panTemp.ClientSize.Height);
				
				formTemp.Location = location;

				// Manual start position makes the form open at the assigned Location rather than
				// at a system-chosen place.
				formTemp.StartPosition = FormStartPosition.Manual;
				
				control.Location = new Point(0, 0);
				
				formTemp.Deactivate += new EventHandler(this.OnDropDownDeactivate);
				
				this.dropDownForm = formTemp;

				formTemp.Visible = true;
				panTemp.Controls.Add(control);

				// Imitate modal form
				while (formTemp.Visible)
				{
					Application.DoEvents();
				}
			}

			public void CloseDropDown()
			{
				// Hiding the form ends the message loop in DropDownControl.
				this.dropDownForm.Hide();
			}

			public DialogResult ShowDialog(Form dialog)
			{
				return dialog.ShowDialog(this.owner);
			}

			private void OnDropDownDeactivate(object sender, System.EventArgs e)
			{
				CloseDropDown();
			}

			private Form owner;
			private Point location;
			private Form dropDownForm;
		}

	}
}
