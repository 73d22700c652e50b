/*
 * Hosts one UIElement as both the logical and visual child of an adorner, so that it covers the
 * adorned element starting VerticalOffset pixels down. The Content setter detaches the old child
 * before attaching the new one. LogicalChildren, VisualChildrenCount and GetVisualChild all report
 * that single child or nothing. MeasureOverride sizes the child to the adorned element's
 * RenderSize minus the offset, and ArrangeOverride then places it at that offset.
 */
namespace LorlaNor.Primitives
{
	/// <summary>
	/// The Adorner used to wrap BackstageView as an overlay.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
	internal sealed class BackstageViewAdorner : System.Windows.Documents.Adorner
	{
		private System.Windows.UIElement _child;
		private double _verticalOffset;
		
		#region Constructors
		//
		// Constructors
		//
		
		public BackstageViewAdorner(System.Windows.UIElement element) : base(element)
		{
		}
		
		#endregion Constructors
		
		#region Content
		//
		// Content
		//
		
		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>The content.</value>
		public System.Windows.UIElement Content
		{
			get
			{
				return this._child;
			}
			
			set
			{
				// The old child is removed from both trees first, because a WPF element can have
				// only one visual parent and would otherwise stay attached to this adorner.
				if (this._child != null)
				{
					base.RemoveLogicalChild(this._child);
					base.RemoveVisualChild(this._child);
				}
				
				this._child = value;
				// Assigning null leaves the adorner empty, so VisualChildrenCount becomes 0 and
				// measure and arrange fall back to the base behavior.
				if (this._child == null)
					return;
				base.AddLogicalChild(this._child);
				base.AddVisualChild(this._child);
			}
		}
		
		#endregion Content
		
		#region VerticalOffset
		//
		// VerticalOffset
		//
		
		/// <summary>
		/// Gets or sets the vertical offset.
		/// </summary>
		/// <value>The vertical offset.</value>
		public double VerticalOffset
		{
			get
			{
				return this._verticalOffset;
			}
			
			set
			{
				this._verticalOffset = value;
				// The offset changes both the height the child may use and where its top lies, so
				// both layout passes are invalidated.
				this.InvalidateMeasure();
				this.InvalidateArrange();
			}
		}
		
		#endregion VerticalOffset

		#region LogicalChildren
		//
		// LogicalChildren
		//
		
		protected override System.Collections.IEnumerator LogicalChildren
		{
			get
			{
				System.Collections.ArrayList childList = new System.Collections.ArrayList();
				if (this._child != null)
					childList.Add(this._child);

				return childList.GetEnumerator();
			}
		}
		
		#endregion LogicalChildren

		#region VisualChildrenCount
		//
		// VisualChildrenCount
		//
		
		protected override int VisualChildrenCount
		{
			get
			{
				return this._child != null ? 1 : 0;
			}
		}
		
		#endregion VisualChildrenCount

		#region Protected Methods

		protected override System.Windows.Media.Visual GetVisualChild(int index)
		{
			// Only index 0 is valid, and only while a child exists.
			if (index != 0 || this._child == null)
				throw new System.ArgumentOutOfRangeException("index");

			return this._child;
		}

		protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
		{
			if (this._child == null)
				return base.MeasureOverride(constraint);
			
			System.Windows.Size size = base.AdornedElement.RenderSize;
			// For an 800x600 adorned element with offset 120, the constraint is 800x480. An offset
			// above 600 clamps the height to 0, because Size rejects negative values.
			constraint = new System.Windows.Size(size.Width, System.Math.Max(0.0, size.Height - this.VerticalOffset));
			this.Content.Measure(constraint);
			// The adorner claims the whole remaining area, whatever size the child asks for.
			return constraint;
		}

		protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
		{
			if (this._child == null)
				return base.ArrangeOverride(finalSize);
			
			// The child gets finalSize, shifted down by VerticalOffset, so its bottom edge lines
			// up with the adorned element's bottom edge.
			this.Content.Arrange(new System.Windows.Rect(new System.Windows.Point(0.0, VerticalOffset), finalSize));
			return finalSize;
		}

		#endregion Protected Methods
	}
}
