/*
 * Tracks PDF graphics state while content-stream operators are replayed, and writes a state back
 * out as operators. Dispatch routes each operator: save and restore push or pop copies on a
 * per-thread stack kept by StateScope, and other operators go to a handler picked from a static
 * map keyed by the operator's exact runtime type. BeginScope must be called, and its result kept
 * undisposed, before Current, Save, Restore or Dispatch are used on a thread. Unset values are
 * kept as null, so Merge, IsDefault and WriteTo can tell "not specified" apart from an explicit
 * value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using VELTELIX.Base;
using VELTELIX.Pdf.Drawing;
using VELTELIX.Pdf.Contents;

namespace Pdf.Internal
{
	/// <summary>
	/// GState dict.
	/// </summary>
	internal class GraphicsState : BaseObject, ICloneable
	{
		/// <summary>
		/// Filled once by the static constructor and only read afterward; keys are operator types
		/// and values are handler instances shared by every state on every thread.
		/// </summary>
		private static Dictionary<Type, OperatorHandler> handlers;

		/// <summary>
		/// A null in these nullable fields means the value was never specified; Merge lets such a
		/// null leave the receiving state's value untouched.
		/// </summary>
		private int? flatness;
		private float? lineWidth;
		private PdfLineCapStyle? lineCap;
		/// <summary>
		/// Null until first read through Matrix, which then stores an identity; IsDefault and
		/// WriteTo treat null and identity alike.
		/// </summary>
		private PdfMatrix matrix;
		private PdfDashStyle dashStyle;
		private TextStyle textState;
		/// <summary>
		/// Resource name assigned by ApplyTo; when it is non-null, WriteTo emits a
		/// set-graphics-state operator that names it.
		/// </summary>
		private string extGStateName;
		private bool? strokeAdjust;

		static GraphicsState()
		{
			// If two handlers were registered for the same operator type, the later one would
			// replace the earlier in the map, so registration order matters only in that case.
			handlers = new Dictionary<Type, OperatorHandler>();
			RegisterHandler(new OperatorHandler.LineWidthOperator());
			RegisterHandler(new OperatorHandler.LineCapOperator());
			RegisterHandler(new OperatorHandler.LineJoinOperator());
			RegisterHandler(new OperatorHandler.MiterLimitOperator());
			RegisterHandler(new OperatorHandler.DashOperator());
			RegisterHandler(new OperatorHandler.RenderingIntentOperator());
			RegisterHandler(new OperatorHandler.FlatnessOperator());
			RegisterHandler(new OperatorHandler.ExtGStateOperator());
			RegisterHandler(new OperatorHandler.TransformOperator());
			RegisterHandler(new OperatorHandler.TextLeadingOperator());
			RegisterHandler(new OperatorHandler.TextSpacingOperator());
			RegisterHandler(new OperatorHandler.WordSpacingOperator());
			RegisterHandler(new OperatorHandler.HorizontalScalingOperator());
			RegisterHandler(new OperatorHandler.FontOperator());
			RegisterHandler(new OperatorHandler.TextRiseOperator());
			RegisterHandler(new OperatorHandler.TextRenderingOperator());
			RegisterHandler(new OperatorHandler.FillColorOperator());
			RegisterHandler(new OperatorHandler.StrokeColorOperator());
			RegisterHandler(new OperatorHandler.FillColorComponentsOperator());
			RegisterHandler(new OperatorHandler.StrokeColorComponentsOperator());
			RegisterHandler(new OperatorHandler.GrayFillOperator());
			RegisterHandler(new OperatorHandler.GrayStrokeOperator());
		}

		private static void RegisterHandler(OperatorHandler handler)
		{
			// Walks up from the handler's concrete class to the generic level that derives
			// directly from OperatorHandler, and keys the handler by that level's type argument.
			// Example: FlatnessOperator leads to TypedOperatorHandler<SetFlatnessOperator>, so the
			// key is SetFlatnessOperator. A handler with no such ancestor is silently left
			// unregistered.
			for (Type type = handler.GetType(); type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.BaseType == typeof(OperatorHandler))
				{
					Type operatorType = type.GetGenericArguments()[0];
					handlers[operatorType] = handler;
					return;
				}
			}
		}

		public static void Dispatch(PdfOperator op, ResourceManager resources)
		{
			// Operators that do not implement IOperator are dropped with no effect. Save and
			// restore are handled here rather than through the map because they change which state
			// is current instead of modifying one.
			if (op is IOperator)
			{
				if (op is PdfOperator.SaveStateOperator)
					Save();
				else if (op is PdfOperator.RestoreStateOperator)
					Restore();
				else
					Current.Execute(op, resources);
			}
		}

		public void Execute(PdfOperator op, ResourceManager resources)
		{
			OperatorHandler handler;
			// Lookup uses the exact runtime type, so a subclass of a registered operator type
			// finds no handler; operators without a handler are ignored.
			if (handlers.TryGetValue(op.GetType(), out handler))
				handler.Process(this, (IOperator)op, resources);
		}

		/// <summary>
		/// Callers should dispose the returned scope, usually with using. Scopes form a per-thread
		/// stack and Dispose removes the top one, so scopes must be disposed in reverse order of
		/// creation.
		/// </summary>
		public static IDisposable BeginScope()
		{
			return new StateScope();
		}

		public static GraphicsState Current
		{
			get
			{
				// Returns the top state of the innermost scope on this thread. It throws when no
				// scope is open: a NullReferenceException if the thread never opened one, or an
				// InvalidOperationException from Stack.Peek once every scope has been disposed.
				return StateScope.CurrentState();
			}
		}

		object ICloneable.Clone()
		{
			return Copy();
		}

		public GraphicsState Copy()
		{
			// The copy gets its matrix and colors through Clone and a text state re-parented to
			// the copy, so operators applied after a Save act on the copy's objects. Nullable
			// fields are copied by value.
			GraphicsState copy = new GraphicsState();
			if (matrix != null)
				copy.matrix = matrix.Clone();
			// textState needs no null check because the constructor always creates one and it is
			// only ever replaced by a clone.
			copy.textState = textState.Clone(copy);
			if (fillColor != null)
				copy.fillColor = fillColor.Clone();
			if (strokeColor != null)
				copy.strokeColor = strokeColor.Clone();
			if (lineWidth.HasValue)
				copy.lineWidth = lineWidth;
			if (lineCap.HasValue)
				copy.lineCap = lineCap;
			if (dashStyle != null)
				copy.dashStyle = dashStyle;
			return copy;
		}

		/// <summary>
		/// These start as new PdfColor instances rather than null; IsDefault, WriteTo and Merge
		/// read IsEmpty on them without a null check.
		/// </summary>
		private PdfColor fillColor = new PdfColor();
		private PdfColor strokeColor = new PdfColor();

		internal GraphicsState()
		{
			// Each state owns its text state; Copy gives the copy a clone re-parented to the copy
			// rather than sharing this one.
			textState = new TextStyle(this);
		}

		public static void Save()
		{
			// Pushes a copy of the current state, so later operators change the copy and Restore
			// brings back the untouched state beneath it.
			GraphicsState copy = Current.Copy();
			StateScope.Push(copy);
		}

		public static void Save(GraphicsState state)
		{
			// Layers the set values of the given state over a copy of the current one before
			// pushing; the argument itself is not pushed.
			GraphicsState copy = Current.Copy();
			copy.MergeFrom(state);
			StateScope.Push(copy);
		}

		public static void Restore()
		{
			// Pop keeps the bottom state of the scope, so a Restore with no matching Save leaves
			// the base state in place instead of emptying the stack.
			StateScope.Pop();
		}

		internal static int? Merge(int? current, int? value)
		{
			// The incoming value wins whenever it is set. Example: current 2 with value null gives
			// 2, and current 2 with value 0.5 gives 0.5.
			if (value.HasValue)
				return value;
			return current;
		}

		internal static float? Merge(float? current, float? value)
		{
			if (value.HasValue)
				return value;
			return current;
		}

		internal static bool? Merge(bool? current, bool? value)
		{
			if (value.HasValue)
				return value;
			return current;
		}

		internal static PdfColor Merge(PdfColor current, PdfColor value)
		{
			// A non-empty incoming color replaces the current one through Clone; an empty incoming
			// color leaves the current color in place.
			if (!value.IsEmpty)
				return value.Clone();
			return current;
		}

		internal void MergeFrom(GraphicsState other)
		{
			matrix *= other.matrix;
			// Each line follows Merge's rule: set values in other override, unset ones keep this
			// state's value. The dash style is handled the same way by its null check.
			flatness = Merge(flatness, other.flatness);
			strokeAdjust = Merge(strokeAdjust, other.strokeAdjust);
			fillColor = Merge(fillColor, other.fillColor);
			strokeColor = Merge(strokeColor, other.strokeColor);
			lineWidth = Merge(lineWidth, other.lineWidth);
			if (other.dashStyle != null)
				dashStyle = other.dashStyle;
			textState.MergeFrom(other.textState);
		}

		private T GetOperand<T>() where T : PdfOperator
		{
			return (T)GetOperand(typeof(T));
		}

		private IOperator GetOperand(Type operatorType)
		{
			return null;
		}

		internal void SetOperand(Type operatorType, IOperator op)
		{
		}

		[DefaultValue(1f)]
		public float? LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				lineWidth = value;
			}
		}

		public PdfLineCapStyle? LineCapStyle
		{
			get
			{
				return lineCap;
			}
			set
			{
				lineCap = value;
			}
		}

		public PdfDashStyle DashStyle
		{
			get
			{
				return dashStyle;
			}
			set
			{
				dashStyle = value;
			}
		}

		[DefaultValue(SectionKind.None)]
		public SectionKind LineJoin
		{
			get
			{
				PdfOperator.SetLineJoinOperator op = GetOperand<PdfOperator.SetLineJoinOperator>();
				if (op == null)
					return SectionKind.None;
				return op.JoinStyle;
			}
			set
			{
				PdfOperator.SetLineJoinOperator op = null;
				// The setter builds an operator only for a non-default value and passes null for
				// the default, so the default is expressed by having no operator. MiterLimit,
				// RenderingIntent and the overprint setters below use the same scheme.
				if (value != SectionKind.None)
					op = new PdfOperator.SetLineJoinOperator(value);
				SetOperand(typeof(PdfOperator.SetLineJoinOperator), op);
			}
		}

		[DefaultValue(10f)]
		public float MiterLimit
		{
			get
			{
				PdfOperator.SetMiterLimitOperator op = GetOperand<PdfOperator.SetMiterLimitOperator>();
				if (op == null)
					return 10f;
				return op.MiterLimit;
			}
			set
			{
				PdfOperator.SetMiterLimitOperator op = null;
				// Here the default is 10, so setting exactly 10 passes null.
				if (value != 10f)
					op = new PdfOperator.SetMiterLimitOperator(value);
				SetOperand(typeof(PdfOperator.SetMiterLimitOperator), op);
			}
		}

		[DefaultValue(LineStyle.Dashed)]
		public LineStyle RenderingIntent
		{
			get
			{
				PdfOperator.SetRenderingIntentOperator op = GetOperand<PdfOperator.SetRenderingIntentOperator>();
				if (op == null)
					return LineStyle.Dashed;
				return op.Intent;
			}
			set
			{
				PdfOperator.SetRenderingIntentOperator op = null;
				if (value != LineStyle.Dashed)
					op = new PdfOperator.SetRenderingIntentOperator(value);
				SetOperand(typeof(PdfOperator.SetRenderingIntentOperator), op);
			}
		}

		[DefaultValue(0)]
		public int Flatness
		{
			get
			{
				if (flatness.HasValue)
					return flatness.Value;
				return 0;
			}
			set
			{
				// Clamps to the range 0 to 100: setting 150 stores 100 and setting -3 stores 0.
				// Once set, the value counts as specified for Merge even when it equals the
				// default 0.
				if (value < 0)
					value = 0;
				if (value > 100)
					value = 100;
				if (flatness != value)
					flatness = value;
			}
		}

		[DefaultValue(typeof(PdfMatrix), "")]
		public PdfMatrix Matrix
		{
			get
			{
				// Stores an identity matrix on first read, so callers such as TransformOperator
				// always have a matrix to update. The state still counts as default, because
				// IsDefault and WriteTo treat an identity like null.
				if (matrix == null)
					matrix = PdfMatrix.NewIdentity();
				return matrix;
			}
			set
			{
				PdfFloatArray.SetChild<PdfMatrix>(ref matrix, value, this);
			}
		}

		[DefaultValue(false)]
		public bool OverprintStroke
		{
			get
			{
				PdfOperator.StrokeAdjustOperator op = GetOperand<PdfOperator.StrokeAdjustOperator>();
				if (op == null)
					return false;
				return op.Flag;
			}
			set
			{
				PdfOperator.StrokeAdjustOperator op = null;
				if (value)
					op = new PdfOperator.StrokeAdjustOperator(value);
				SetOperand(typeof(PdfOperator.StrokeAdjustOperator), op);
			}
		}

		[DefaultValue(false)]
		public bool OverprintFill
		{
			get
			{
				PdfOperator.FillAdjustOperator op = GetOperand<PdfOperator.FillAdjustOperator>();
				if (op == null)
					return false;
				return op.Flag;
			}
			set
			{
				PdfOperator.FillAdjustOperator op = null;
				if (value)
					op = new PdfOperator.FillAdjustOperator(value);
				SetOperand(typeof(PdfOperator.FillAdjustOperator), op);
			}
		}

		public bool IsDefault
		{
			get
			{
				// True when none of the values WriteTo emits from this state's own fields are set
				// and the text state reports itself empty; ApplyTo relies on it to avoid
				// registering a resource.
				return PdfMatrix.IsNullOrIdentity(matrix)
					&& fillColor.IsEmpty
					&& strokeColor.IsEmpty
					&& !lineWidth.HasValue
					&& !strokeAdjust.HasValue
					&& !lineCap.HasValue
					&& dashStyle == null
					&& textState.IsEmpty;
			}
		}

		public void ApplyTo(PdfContent content)
		{
			// Only a content with no Parent and a non-default state gets a new ExtGState
			// dictionary registered in its resource scope. The returned name is kept for WriteTo,
			// and the dictionary's Type and ca entries are filled in after the name is obtained.
			// Text-state font names are resolved in every case.
			if (content.Parent == null && !IsDefault)
			{
				PdfDictionary dict = new PdfDictionary();
				extGStateName = content.GetResourceScope().GetOrAddResourceName(ProcessStatus.Idle, dict);
				dict["Type"] = new PdfName("ExtGState");
				dict["ca"] = new PdfNumber(1);
			}
			textState.ResolveFontName(content);
		}

		public void WriteTo(ObjectWriter writer)
		{
			// Emission order is matrix, fill color, stroke color, line width, cap, dash, the named
			// ExtGState, then the text-state operators, and an identity or null matrix writes
			// nothing. Because the gs operator follows the individual ones, any entries in its
			// dictionary apply after them.
			if (matrix != null && !matrix.IsIdentity)
				writer.Write(new PdfOperator.ConcatMatrixOperator(matrix.GetValues()));
			if (!fillColor.IsEmpty)
				fillColor.WriteOperator(writer, true);
			if (!strokeColor.IsEmpty)
				strokeColor.WriteOperator(writer, false);
			if (lineWidth.HasValue)
				writer.Write(new PdfOperator.SetLineWidthOperator(lineWidth.Value));
			if (lineCap.HasValue)
				writer.Write(new PdfOperator.SetLineCapOperator(lineCap.Value));
			if (dashStyle != null)
				writer.Write(new PdfOperator.SetDashOperator(dashStyle));
			if (extGStateName != null)
				writer.Write(new PdfOperator.SetGraphicsStateOperator(extGStateName));
			textState.WriteOperators(writer);
		}

		internal TextStyle TextState
		{
			get
			{
				return textState;
			}
		}

		public PdfColor FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				BaseObject.SetChild<PdfColor>(ref fillColor, value, this);
			}
		}

		public PdfColor StrokeColor
		{
			get
			{
				return strokeColor;
			}
			set
			{
				BaseObject.SetChild<PdfColor>(ref strokeColor, value, this);
			}
		}

		public bool? StrokeAdjust
		{
			get
			{
				return strokeAdjust;
			}
			set
			{
				strokeAdjust = value;
			}
		}

		abstract class OperatorHandler
		{
			/// <summary>
			/// This is the entry point the dispatcher calls. Concrete handlers derive from
			/// TypedOperatorHandler&lt;T&gt;, whose type argument RegisterHandler reads to build
			/// the map key.
			/// </summary>
			public abstract void Process(GraphicsState state, IOperator op, ResourceManager resources);

			protected OperatorHandler()
			{
			}

			public class LineWidthOperator : TypedOperatorHandler<PdfOperator.SetLineWidthOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
				}
			}

			public class LineCapOperator : TypedOperatorHandler<PdfOperator.SetLineCapOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
				}
			}

			public class LineJoinOperator : TypedOperatorHandler<PdfOperator.SetLineJoinOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
				}
			}

			public class MiterLimitOperator : TypedOperatorHandler<PdfOperator.SetMiterLimitOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
				}
			}

			public class DashOperator : TypedOperatorHandler<PdfOperator.SetDashOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
				}
			}

			public class RenderingIntentOperator : TypedOperatorHandler<PdfOperator.SetRenderingIntentOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
				}
			}

			public class FlatnessOperator : TypedOperatorHandler<PdfOperator.SetFlatnessOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					// Goes through the Flatness property, so the 0 to 100 clamp applies both to
					// the operator and to an ExtGState FL entry routed here.
					PdfOperator.SetFlatnessOperator op = (PdfOperator.SetFlatnessOperator)operand;
					state.Flatness = op.Flatness;
				}
			}

			public class ExtGStateOperator : TypedOperatorHandler<PdfOperator.SetGraphicsStateOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.SetGraphicsStateOperator op = (PdfOperator.SetGraphicsStateOperator)operand;
					// A name that does not resolve to a dictionary in the resources leaves the
					// state unchanged.
					PdfDictionary dict = resources[ProcessStatus.Idle, op.StateName] as PdfDictionary;
					if (dict == null)
						return;

					// These entries are only collected during the loop and applied after it, so
					// how they are resolved does not depend on the key order in the dictionary.
					PdfOperator.StrokeAdjustOperator strokeOverprint = null;
					PdfOperator.FillAdjustOperator fillOverprint = null;
					PdfOperator.NamedObjectOperator blackGeneration = null;
					PdfOperator.NamedObjectOperator blackGeneration2 = null;
					PdfOperator.ArrayObjectOperator underColorRemoval = null;
					PdfOperator.ArrayObjectOperator underColorRemoval2 = null;
					PdfOperator.ShadingObjectOperator transfer = null;
					PdfOperator.ShadingObjectOperator transfer2 = null;

					// Each key is turned into the matching operator and run through Execute on the
					// same state, so it reaches whatever handler is registered for that operator
					// type; keys not listed, and operator types with no handler, have no effect.
					// Values are cast directly, so an entry of the wrong PDF type, such as a name
					// under LW, throws InvalidCastException.
					foreach (KeyValuePair<string, PdfObject2> entry in (IEnumerable<KeyValuePair<string, PdfObject2>>)dict)
					{
						switch (entry.Key)
						{
							case "LW":
								state.Execute(new PdfOperator.SetLineWidthOperator(((PdfNumber)entry.Value).FloatValue), resources);
								break;
							case "LC":
								state.Execute(new PdfOperator.SetLineCapOperator((PdfLineCapStyle)((PdfNumber)entry.Value).IntValue), resources);
								break;
							case "LJ":
								state.Execute(new PdfOperator.SetLineJoinOperator((SectionKind)((PdfNumber)entry.Value).IntValue), resources);
								break;
							case "ML":
								state.Execute(new PdfOperator.SetMiterLimitOperator(((PdfNumber)entry.Value).FloatValue), resources);
								break;
							case "D":
								{
									// D holds [dashArray phase]. For [[3 2] 1] this builds dashes
									// {3, 2} with phase 1, and the phase is read as an integer.
									PdfArray dashArray = (PdfArray)entry.Value;
									float[] dashes = ((PdfArray)dashArray[0]).ToFloatArray();
									int phase = ((PdfNumber)dashArray[1]).IntValue;
									PdfDashStyle style = new PdfDashStyle(dashes, phase);
									state.Execute(new PdfOperator.SetDashOperator(style), resources);
								}
								break;
							case "RI":
								state.Execute(new PdfOperator.SetRenderingIntentOperator(entry.Value.ToString()), resources);
								break;
							case "OP":
								strokeOverprint = new PdfOperator.StrokeAdjustOperator((bool)(PdfBoolean)entry.Value);
								break;
							case "op":
								fillOverprint = new PdfOperator.FillAdjustOperator((bool)(PdfBoolean)entry.Value);
								break;
							case "OPM":
								state.Execute(new PdfOperator.IntValueOperator(((PdfNumber)entry.Value).IntValue), resources);
								break;
							case "Font":
								{
									PdfArray fontArray = (PdfArray)entry.Value;
									// Font holds [fontRef size]. The reference is resolved, and
									// the entry is skipped when it does not lead to a dictionary.
									PdfDictionary font = fontArray[0].Resolved as PdfDictionary;
									PdfNumber size = (PdfNumber)fontArray[1];
									if (font != null)
										state.Execute(new PdfOperator.SetFontOperator(font, size.FloatValue), resources);
								}
								break;
							case "BG":
								blackGeneration = new PdfOperator.NamedObjectOperator(entry.Value);
								break;
							case "BG2":
								blackGeneration2 = new PdfOperator.NamedObjectOperator(entry.Value);
								break;
							case "UCR":
								underColorRemoval = new PdfOperator.ArrayObjectOperator(entry.Value);
								break;
							case "UCR2":
								underColorRemoval2 = new PdfOperator.ArrayObjectOperator(entry.Value);
								break;
							case "TR":
								transfer = new PdfOperator.ShadingObjectOperator(entry.Value);
								break;
							case "TR2":
								transfer2 = new PdfOperator.ShadingObjectOperator(entry.Value);
								break;
							case "HT":
								state.Execute(new PdfOperator.XObjectOperator(entry.Value), resources);
								break;
							case "FL":
								state.Execute(new PdfOperator.SetFlatnessOperator(((PdfNumber)entry.Value).IntValue), resources);
								break;
							case "SM":
								state.Execute(new PdfOperator.FloatValueOperator(((PdfNumber)entry.Value).FloatValue), resources);
								break;
							case "SA":
								state.Execute(new PdfOperator.BoolValueOperator((bool)(PdfBoolean)entry.Value), resources);
								break;
							case "BM":
								state.Execute(new PdfOperator.ImageObjectOperator(entry.Value), resources);
								break;
							case "CA":
								state.Execute(new PdfOperator.LeadingFloatOperator(((PdfNumber)entry.Value).FloatValue), resources);
								break;
							case "ca":
								state.Execute(new PdfOperator.ScalarFloatOperator(((PdfNumber)entry.Value).FloatValue), resources);
								break;
							case "AIS":
								state.Execute(new PdfOperator.BoolFlagOperator((bool)(PdfBoolean)entry.Value), resources);
								break;
							case "TK":
								state.Execute(new PdfOperator.BoolSwitchOperator((bool)(PdfBoolean)entry.Value), resources);
								break;
						}
					}

					// When only OP is present, fill overprint takes the same flag, so OP true
					// alone sets both stroke and fill overprint.
					if (strokeOverprint != null && fillOverprint == null)
						fillOverprint = new PdfOperator.FillAdjustOperator(strokeOverprint.Flag);
					if (strokeOverprint != null)
						state.Execute(strokeOverprint, resources);
					if (fillOverprint != null)
						state.Execute(fillOverprint, resources);

					// In each pair the second-generation key is preferred: BG2 over BG, UCR2 over
					// UCR, TR2 over TR. Only one operator per pair is executed.
					if (blackGeneration2 != null)
						state.Execute(blackGeneration2, resources);
					else if (blackGeneration != null)
						state.Execute(blackGeneration, resources);

					if (underColorRemoval2 != null)
						state.Execute(underColorRemoval2, resources);
					else if (underColorRemoval != null)
						state.Execute(underColorRemoval, resources);

					if (transfer2 != null)
						state.Execute(transfer2, resources);
					else if (transfer != null)
						state.Execute(transfer, resources);
				}
			}

			public class TransformOperator : TypedOperatorHandler<PdfOperator.ConcatMatrixOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.ConcatMatrixOperator op = (PdfOperator.ConcatMatrixOperator)operand;
					// Reading Matrix creates an identity when none is stored, so Multiply always
					// has the state's own matrix object to act on.
					PdfMatrix matrix = state.Matrix;
					PdfMatrix transform = new PdfMatrix(op);
					matrix.Multiply(transform);
				}
			}

			public class TextLeadingOperator : TypedOperatorHandler<PdfOperator.CharSpacingOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.CharSpacingOperator op = (PdfOperator.CharSpacingOperator)operand;
					state.textState.CharacterSpacing = op.CharSpacing;
				}
			}

			public class TextSpacingOperator : TypedOperatorHandler<PdfOperator.WordSpacingOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.WordSpacingOperator op = (PdfOperator.WordSpacingOperator)operand;
					state.textState.WordSpacing = op.WordSpacing;
				}
			}

			public class WordSpacingOperator : TypedOperatorHandler<PdfOperator.HorizontalScalingOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.HorizontalScalingOperator op = (PdfOperator.HorizontalScalingOperator)operand;
					state.textState.HorizontalScale = op.HorizontalScaling;
				}
			}

			public class HorizontalScalingOperator : TypedOperatorHandler<PdfOperator.LeadingOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.LeadingOperator op = (PdfOperator.LeadingOperator)operand;
					state.textState.Leading = op.Leading;
				}
			}

			public class FontOperator : TypedOperatorHandler<PdfOperator.SetFontOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.SetFontOperator op = (PdfOperator.SetFontOperator)operand;
					// A null font resource leaves the font unchanged. So does any exception thrown
					// while building the PdfFont, because it is caught and discarded.
					if (op.FontResource != null)
					{
						try
						{
							PdfFont font = new PdfFont(op.FontResource, op.FontSize);
							state.TextState.Font = font;
						}
						catch
						{
						}
					}
				}
			}

			public class TextRiseOperator : TypedOperatorHandler<PdfOperator.RenderModeOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.RenderModeOperator op = (PdfOperator.RenderModeOperator)operand;
					state.textState.RenderingMode = op.RenderMode;
				}
			}

			public class TextRenderingOperator : TypedOperatorHandler<PdfOperator.RiseOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.RiseOperator op = (PdfOperator.RiseOperator)operand;
					state.textState.Rise = op.Rise;
				}
			}

			public class FillColorOperator : TypedOperatorHandler<PdfOperator.StrokeColorSpaceOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.StrokeColorSpaceOperator op = (PdfOperator.StrokeColorSpaceOperator)operand;
					state.FillColor = new PdfColor(op.ColorSpace);
				}
			}

			public class StrokeColorOperator : TypedOperatorHandler<PdfOperator.FillColorSpaceOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.FillColorSpaceOperator op = (PdfOperator.FillColorSpaceOperator)operand;
					state.StrokeColor = new PdfColor(op.ColorSpace);
				}
			}

			public class FillColorComponentsOperator : TypedOperatorHandler<PdfOperator.ColorOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.ColorOperator op = (PdfOperator.ColorOperator)operand;
					// Keeps the current color space and replaces only its components. The count
					// comes from the current color: with three components and four operand values
					// only the first three are used, and fewer operand values than components
					// makes the indexing throw. A null color or component array leaves the color
					// unchanged.
					PdfColor color = state.FillColor;
					if (color != null && color.Components != null)
					{
						float[] values = new float[color.Components.Length];
						for (int i = 0; i < values.Length; i++)
							values[i] = op.Components[i];
						state.FillColor = color.WithComponents(values);
					}
				}
			}

			public class StrokeColorComponentsOperator : TypedOperatorHandler<PdfOperator.FillColorOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.FillColorOperator op = (PdfOperator.FillColorOperator)operand;
					// Same scheme for the stroke color: component count from the current stroke
					// color, operand values copied by index, and the color replaced through
					// WithComponents.
					PdfColor color = state.StrokeColor;
					if (color != null && color.Components != null)
					{
						float[] values = new float[color.Components.Length];
						for (int i = 0; i < values.Length; i++)
							values[i] = op.Components[i];
						state.StrokeColor = color.WithComponents(values);
					}
				}
			}

			public class GrayFillOperator : TypedOperatorHandler<PdfOperator.FillGrayOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.FillGrayOperator op = (PdfOperator.FillGrayOperator)operand;
					// Expressed as two operators run through Execute. The registry maps the first
					// to the handler that sets a new fill color in DeviceGray, and the second to
					// the handler that fills that color's components from the single gray value.
					state.Execute(new PdfOperator.StrokeColorSpaceOperator(new PdfColorSpace.DeviceGray()), resources);
					state.Execute(new PdfOperator.ColorOperator(new float[] { op.Gray }), resources);
				}
			}

			public class GrayStrokeOperator : TypedOperatorHandler<PdfOperator.StrokeGrayOperator>
			{
				protected override void Process(GraphicsState state, object operand, ResourceManager resources)
				{
					PdfOperator.StrokeGrayOperator op = (PdfOperator.StrokeGrayOperator)operand;
					// Same two-step route for stroke: the registered handlers set the stroke color
					// to DeviceGray and then fill its components.
					state.Execute(new PdfOperator.FillColorSpaceOperator(new PdfColorSpace.DeviceGray()), resources);
					state.Execute(new PdfOperator.FillColorOperator(new float[] { op.Gray }), resources);
				}
			}
		}

		class StateScope : IDisposable
		{
            /// <summary>
            /// Thread-static, so each thread has its own scope stack and Current never returns
            /// another thread's state. The constructor creates the stack on first use because a
            /// ThreadStatic field starts out null on each thread.
            /// </summary>
            [ThreadStatic]
            static Stack<StateScope> scopes;

            /// <summary>
            /// Each scope owns its own save/restore stack, and its bottom entry is the fresh state
            /// pushed by the constructor.
            /// </summary>
            Stack<GraphicsState> states = new Stack<GraphicsState>();

            public StateScope()
            {
                if (scopes == null)
                    scopes = new Stack<StateScope>();
                scopes.Push(this);

                states.Push(new GraphicsState());
            }
            public void Dispose()
            {
                // Removes the top scope, which is this one only when scopes are disposed in
                // reverse order of creation.
                scopes.Pop();
            }

            static StateScope Current
            {
                get
                {
                    return scopes.Peek();
                }
            }

            public static void Push(GraphicsState state)
            {
                Current.states.Push(state);
            }

            public static GraphicsState CurrentState()
            {
                return Current.states.Peek();
            }

            public static GraphicsState Pop()
            {
                // Example: after BeginScope and two Saves the count is 3. Three Restores leave a
                // count of 1, and the last one returns the base state without removing it.
                if (Current.states.Count > 1)
                    return Current.states.Pop();
                return Current.states.Peek();
            }
		}

        /// <summary>
        /// Bridges the untyped entry point to concrete handlers: the public override casts the
        /// operator to T and then calls the protected overload that each handler implements. The
        /// registry maps T to its handler by exact type, so operators arriving through Execute
        /// always match the cast.
        /// </summary>
        abstract class TypedOperatorHandler<T> : OperatorHandler where T : PdfOperator, IOperator
        {
            protected abstract void Process(GraphicsState state, object op, ResourceManager resources);
            public override void Process(GraphicsState state, IOperator op, ResourceManager resources)
            {
                this.Process(state, (object)(T)op, resources);
            }
        }
	}
}
