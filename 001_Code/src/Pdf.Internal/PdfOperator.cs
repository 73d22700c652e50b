/*
 * Models PDF content-stream operators as objects that can be read from parsed operands and written
 * back as tokens. A static registry maps each operator keyword to a factory and each operator type
 * back to its keyword. Create looks up the keyword, builds the typed operator and has it read its
 * operands. Serialize emits the operands through WriteOperands and then the keyword as a raw
 * token. Shared base classes cover common operand shapes (one to six floats, an int, a name, a
 * matrix), and concrete classes add typed accessors. Path paint operators, TextRun,
 * OperatorSequence and GraphicsStateParameters wrap or replace that flow for composite content.
 */
namespace Pdf.Internal {
using System;
using System.Text;
using System.Drawing ;
using System. Collections.Generic;

internal abstract class PdfOperator {
  /// <summary>
  /// Keyword-to-factory table, filled by the static constructor. Create looks operators up here, so
  /// a keyword without an entry gives null rather than an exception.
  /// </summary>
  private static System.Collections.Generic.Dictionary<string, OperatorFactory> factories = new Dictionary<string, OperatorFactory>();
  /// <summary>
  /// Reverse table from concrete operator type to keyword, used by ToString and Serialize. A type
  /// with no entry, such as StrokeAdjustOperator, prints and serializes its keyword as "??".
  /// </summary>
  private static System.Collections.Generic.Dictionary<Type, string> operatorNames = new Dictionary<Type, string>();
  internal static PdfOperator[] EmptyOperators = new PdfOperator[0] ;
  internal static IOperator[] EmptyFactories = new IOperator[0] ;
  /// <summary>
  /// Reusable shared instances; these four classes hold no fields, so one object can stand wherever
  /// the operator appears.
  /// </summary>
  internal static SaveStateOperator SaveStateInstance = new SaveStateOperator();
  internal static RestoreStateOperator RestoreStateInstance = new RestoreStateOperator();
  internal static BeginTextOperator BeginTextInstance = new BeginTextOperator();
  internal static EndTextOperator EndTextInstance = new EndTextOperator();
  /// <summary>
  /// Each call fills both tables. Every keyword and every operator type appears once, so the
  /// reverse lookup from type to keyword is unambiguous. Subclasses such as FillGrayOperator get
  /// their own keyword here even though they add no fields; that keyword is the only thing telling
  /// them apart from their base on output.
  /// </summary>
  static PdfOperator()
  {
    Register("w", new TypedOperatorFactory<SetLineWidthOperator>());
    Register("J", new TypedOperatorFactory<SetLineCapOperator>());
    Register("j", new TypedOperatorFactory<SetLineJoinOperator>());
    Register("M", new TypedOperatorFactory<SetMiterLimitOperator>());
    Register("d", new TypedOperatorFactory<SetDashOperator>());
    Register("ri", new TypedOperatorFactory<SetRenderingIntentOperator>());
    Register("i", new TypedOperatorFactory<SetFlatnessOperator>());
    Register("gs", new TypedOperatorFactory<SetGraphicsStateOperator>());
    Register("q", new TypedOperatorFactory<SaveStateOperator>());
    Register("Q", new TypedOperatorFactory<RestoreStateOperator>());
    Register("cm", new TypedOperatorFactory<ConcatMatrixOperator>());
    Register("m", new TypedOperatorFactory<MoveToOperator>());
    Register("l", new TypedOperatorFactory<LineToOperator>());
    Register("c", new TypedOperatorFactory<CurveToOperator>());
    Register("v", new TypedOperatorFactory<CurveToVOperator>());
    Register("y", new TypedOperatorFactory<CurveToYOperator>());
    Register("h", new TypedOperatorFactory<ClosePathOperator>());
    Register("re", new TypedOperatorFactory<RectangleOperator>());
    Register("S", new TypedOperatorFactory<StrokeOperator>());
    Register("s", new TypedOperatorFactory<CloseStrokeOperator>());
    Register("f", new TypedOperatorFactory<FillOperator>());
    Register("F", new TypedOperatorFactory<FillCompatOperator>());
    Register("f*", new TypedOperatorFactory<FillEvenOddOperator>());
    Register("B", new TypedOperatorFactory<FillStrokeOperator>());
    Register("B*", new TypedOperatorFactory<FillStrokeEvenOddOperator>());
    Register("b", new TypedOperatorFactory<CloseFillStrokeOperator>());
    Register("b*", new TypedOperatorFactory<CloseFillStrokeEvenOddOperator>());
    Register("n", new TypedOperatorFactory<EndPathOperator>());
    Register("W", new TypedOperatorFactory<ClipOperator>());
    Register("W*", new TypedOperatorFactory<ClipEvenOddOperator>());
    Register("BT", new TypedOperatorFactory<BeginTextOperator>());
    Register("ET", new TypedOperatorFactory<EndTextOperator>());
    Register("Tc", new TypedOperatorFactory<CharSpacingOperator>());
    Register("Tw", new TypedOperatorFactory<WordSpacingOperator>());
    Register("Tz", new TypedOperatorFactory<HorizontalScalingOperator>());
    Register("TL", new TypedOperatorFactory<LeadingOperator>());
    Register("Tf", new TypedOperatorFactory<SetFontOperator>());
    Register("Tr", new TypedOperatorFactory<RenderModeOperator>());
    Register("Ts", new TypedOperatorFactory<RiseOperator>());
    Register("Td", new TypedOperatorFactory<MoveTextOperator>());
    Register("TD", new TypedOperatorFactory<MoveTextSetLeadingOperator>());
    Register("Tm", new TypedOperatorFactory<SetTextMatrixOperator>());
    Register("T*", new TypedOperatorFactory<NextLineOperator>());
    Register("Tj", new TypedOperatorFactory<ShowTextOperator>());
    Register("TJ", new TypedOperatorFactory<ShowTextArrayOperator>());
    Register("\'", new TypedOperatorFactory<NextLineShowTextOperator>());
    Register("\"", new TypedOperatorFactory<SpacingShowTextOperator>());
    Register("CS", new TypedOperatorFactory<StrokeColorSpaceOperator>());
    Register("cs", new TypedOperatorFactory<FillColorSpaceOperator>());
    Register("SC", new TypedOperatorFactory<ColorOperator>());
    Register("SCN", new TypedOperatorFactory<ColorNOperator>());
    Register("sc", new TypedOperatorFactory<FillColorOperator>());
    Register("scn", new TypedOperatorFactory<FillColorNOperator>());
    Register("G", new TypedOperatorFactory<StrokeGrayOperator>());
    Register("g", new TypedOperatorFactory<FillGrayOperator>());
    Register("RG", new TypedOperatorFactory<StrokeRgbOperator>());
    Register("rg", new TypedOperatorFactory<FillRgbOperator>());
    Register("K", new TypedOperatorFactory<StrokeCmykOperator>());
    Register("k", new TypedOperatorFactory<FillCmykOperator>());
    Register("sh", new TypedOperatorFactory<ShadeOperator>());
    Register("EI", new TypedOperatorFactory<InlineImageEndOperator>());
    Register("Do", new TypedOperatorFactory<DrawXObjectOperator>());
    Register("MP", new TypedOperatorFactory<MarkedPointOperator>());
    Register("DP", new TypedOperatorFactory<MarkedPointPropertiesOperator>());
    Register("BMC", new TypedOperatorFactory<BeginMarkedContentOperator>());
    Register("BDC", new TypedOperatorFactory<BeginMarkedContentPropertiesOperator>());
    Register("EMC", new TypedOperatorFactory<EndMarkedContentOperator>());
    Register("BX", new TypedOperatorFactory<BeginCompatOperator>());
    Register("EX", new TypedOperatorFactory<EndCompatOperator>());
  }
  /// <summary>
  /// Walks the factory's class chain until it reaches the generic class derived directly from
  /// OperatorFactory, then keys the factory by the generic argument's simple type name. For
  /// example, TypedOperatorFactory&lt;FillOperator&gt; is stored under "FillOperator". No reverse
  /// entry is written.
  /// </summary>
  private static void Register(OperatorFactory factory)
  {
    for (Type type = factory.GetType(); type != null; type = type.BaseType)
      if (type.IsGenericType && type.BaseType == typeof(OperatorFactory)) {
        Type operatorType = type.GetGenericArguments()[0];
        factories[operatorType.Name] = factory;
        break;
      }
  }
  /// <summary>
  /// Stores the forward entry, then walks the factory's class chain in the same way to record the
  /// reverse entry. For TypedOperatorFactory&lt;T&gt;, the first type checked already has
  /// OperatorFactory as its base, so T maps to the name. A factory with no generic ancestor of that
  /// shape gets only the forward entry.
  /// </summary>
  private static void Register(string name, OperatorFactory factory)
  {
    factories[name] = factory;
    for (Type type = factory.GetType(); type != null; type = type.BaseType)
      if (type.IsGenericType && type.BaseType == typeof(OperatorFactory)) {
        Type operatorType = type.GetGenericArguments()[0];
        operatorNames[operatorType] = name;
        break;
      }
  }
  private static string GetOperatorName(Type type)
  {
    string name = null;
    if (operatorNames.TryGetValue(type, out name)) return name;
    return "??";
  }
  /// <summary>
  /// Default answer for every operator; ConcatMatrixOperator overrides it to reject matrices with
  /// no effect.
  /// </summary>
  public virtual bool IsValid()
  {
    return true;
  }
  /// <summary>
  /// Default reads nothing, which suits operand-less operators such as q, Q, BT and ET. Subclasses
  /// pick operands by position from the list handed to Create.
  /// </summary>
  internal virtual void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
  {
  }
  public PdfOperator()
  {
  }
  /// <summary>
  /// Returns null for an unregistered keyword. Some ReadOperands overrides
  /// (SpacingShowTextOperator, ColorNOperator) remove items from the list passed in, so the
  /// caller's list may be shorter after this call.
  /// </summary>
  public static PdfOperator Create(string name, List<PdfObject2> operands, ResourceManager resources)
  {
    OperatorFactory factory = null;
    if (!factories.TryGetValue(name, out factory)) return null;
    return factory.CreateInstance(operands, resources);
  }
  public override string  ToString()
  {
    return GetOperatorName(GetType());
  }
  protected virtual void WriteOperands(List<PdfObject2> output)
  {
  }
  /// <summary>
  /// Writes in content-stream postfix order: operands first, then the keyword. For example,
  /// SetLineWidthOperator(2) appends the number 2 and then the raw token "w".
  /// </summary>
  public virtual void Serialize(System.Collections.Generic.List<PdfObject2> output)
  {
    WriteOperands(output);
    output.Add(new PdfRawToken(GetOperatorName(GetType())));
  }
  /// <summary>
  /// Abstract creator held in the registry, one instance per keyword.
  /// </summary>
  internal abstract class OperatorFactory {
    public abstract PdfOperator CreateInstance(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources );
  }
  /// <summary>
  /// Builds T with its parameterless constructor, then lets it read operands. Every registered
  /// operator class therefore needs a public parameterless constructor.
  /// </summary>
  internal class TypedOperatorFactory<T> :OperatorFactory where T:PdfOperator ,new() {
    public override PdfOperator CreateInstance(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      T op = new T();
      op.ReadOperands(operands, resources);
      return op;
    }
  }
  /// <summary>
  /// Operand shape for a single float read from operands[0]. A non-number operand fails the
  /// PdfNumber cast with InvalidCastException, and an empty list throws
  /// ArgumentOutOfRangeException. ToString gives, for example, "w(2)".
  /// </summary>
  public abstract class SingleValueOperator : PdfOperator {
    private float firstValue;
    protected SingleValueOperator()
    {
    }
    protected SingleValueOperator(float value)
    {
      firstValue = value;
    }
    internal override void ReadOperands(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      firstValue = ((PdfNumber)operands[0]).FloatValue;
    }
    protected float FirstValue { get { return firstValue; } }
    protected override void WriteOperands(System.Collections.Generic.List<PdfObject2> output)
    {
      output.Add(new PdfNumber(firstValue));
    }
    public override string  ToString()
    {
      return string.Format("{0}({1})", GetOperatorName(GetType()), firstValue);
    }
  }
  /// <summary>
  /// Each level in this chain first calls its base to read or write the earlier positions, then
  /// handles its own index. Operands therefore map by position, and output order equals input
  /// order.
  /// </summary>
  public abstract class TwoValueOperator : SingleValueOperator {
    private float secondValue;
    protected TwoValueOperator()
    {
    }
    protected TwoValueOperator(float value1, float value2) : base(value1)
    {
      secondValue = value2;
    }
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      secondValue = ((PdfNumber)operands[1]).FloatValue;
    }
    protected float SecondValue { get { return secondValue; } }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      output.Add(new PdfNumber(secondValue));
    }

    public override string  ToString()
    {
      return string.Format("{0}({1}, {2})", GetOperatorName(GetType()), FirstValue, SecondValue);
    }

  }
  /// <summary>
  /// Three floats at positions 0 to 2; base for the RGB operators.
  /// </summary>
  public abstract class ThreeValueOperator : TwoValueOperator {
    private float thirdValue;
    protected ThreeValueOperator()
    {
    }
    protected ThreeValueOperator(float value1, float value2, float value3) : base(value1, value2)
    {
      thirdValue = value3;
    }
    protected float ThirdValue { get { return thirdValue; } }
    internal override void ReadOperands(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      thirdValue = ((PdfNumber)operands[2]).FloatValue;
    }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      output.Add(new PdfNumber(thirdValue));
    }
    /// <summary>
    /// True only when all three values compare exactly equal to 1, for example the RGB triple 1 1
    /// 1. No tolerance is applied.
    /// </summary>
    public bool IsIdentity()
    {
      return FirstValue == 1 && SecondValue == 1 && ThirdValue == 1;
    }
    public override string  ToString()
    {
      return string.Format("{0}({1}, {2}, {3})", GetOperatorName(GetType()), FirstValue, SecondValue, ThirdValue);
    }

  }
  /// <summary>
  /// Four floats at positions 0 to 3, used for curves, rectangles and CMYK.
  /// </summary>
  public abstract class FourValueOperator : ThreeValueOperator {
    private float fourthValue;
    protected FourValueOperator()
    {
    }
    protected FourValueOperator(float value1, float value2, float value3, float value4) : base(value1, value2, value3)
    {
      fourthValue = value4;
    }
    internal override void ReadOperands(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      fourthValue = ((PdfNumber)operands[3]).FloatValue;
    }
    protected float FourthValue { get { return fourthValue; } }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      output.Add(new PdfNumber(fourthValue));
    }

    public override string ToString()
    {
      return string.Format("{0}({1}, {2}, {3}, {4})", GetOperatorName(GetType()), FirstValue, SecondValue, ThirdValue, FourthValue);
    }
  }
  /// <summary>
  /// Six floats at positions 0 to 5; reading needs at least six operands.
  /// </summary>
  public abstract class SixValueOperator : FourValueOperator {
    private float fifthValue;
    private float sixthValue;
    protected SixValueOperator()
    {
    }
    protected SixValueOperator(float value1, float value2, float value3, float value4, float value5, float value6) : base(value1, value2, value3, value4)
    {
      fifthValue = value5;
      sixthValue = value6;
    }
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      fifthValue = ((PdfNumber)operands[4]).FloatValue;
      sixthValue = ((PdfNumber)operands[5]).FloatValue;
    }
    protected float FifthValue { get { return fifthValue; } }
    protected float SixthValue { get { return sixthValue; } }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      output.Add(new PdfNumber(fifthValue));
      output.Add(new PdfNumber(sixthValue));
    }
    public override string  ToString()
    {
      return string.Format("{0}({1}, {2}, {3}, {4}, {5}, {6})", GetOperatorName(GetType()), FirstValue, SecondValue, ThirdValue, FourthValue, FifthValue, SixthValue);
    }
  }
  /// <summary>
  /// Single operand taken through PdfNumber.IntValue and written back as a number.
  /// </summary>
  public abstract class IntOperator : PdfOperator {
    private int intValue;
    protected IntOperator()
    {
    }
    protected IntOperator(int value)
    {
      intValue = value;
    }
    internal override void ReadOperands(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      intValue = ((PdfNumber)operands[0]).IntValue;
    }
    protected int IntValue { get { return intValue; } }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      output.Add(new PdfNumber(intValue));
    }
    public override string  ToString()
    {
      return string.Format("{0}({1})", GetOperatorName(GetType()), intValue);
    }
  }
  /// <summary>
  /// Single operand that must be a PdfName. It is held as its string form and written back as a new
  /// PdfName, so names round-trip through this class.
  /// </summary>
  public abstract class StringOperator : PdfOperator {
    private string stringValue;
    protected StringOperator()
    {
    }
    protected StringOperator(string value)
    {
      stringValue = value;
    }
    internal override void ReadOperands(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      stringValue = ((PdfName)operands[0]).ToString();
    }
    protected string StringValue { get { return stringValue; } }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      output.Add(new PdfName(stringValue));
    }
    public override string  ToString()
    {
      return string.Format("{0}({1})", GetOperatorName(GetType()), stringValue);
    }
  }
  /// <summary>
  /// Six matrix components a to f, stored in order as the six float values.
  /// </summary>
  public abstract class MatrixOperator : SixValueOperator {
    /// <summary>
    /// The parameterless form starts from the identity matrix's six components.
    /// </summary>
    protected MatrixOperator() : 
            this(VELTELIX.Pdf.Drawing.PdfMatrix.NewIdentity().ToFloatArray())
    {
    }
    /// <summary>
    /// Reads indexes 0 to 5, so an array shorter than six elements throws IndexOutOfRangeException.
    /// </summary>
    protected MatrixOperator(float[] values) : 
            this(values[0], values[1], values[2], values[3], values[4], values[5])
    {
    }
    protected MatrixOperator(VELTELIX.Pdf.Drawing.PdfMatrix matrix) : 
            this(matrix.ToFloatArray())
    {
    }
    protected MatrixOperator(float a, float b, float c, float d, float e, float f) : 
            base(a, b, c, d, e, f)
    {
    }
    public float ComponentA { get { return FirstValue; } }
    public float ComponentB { get { return SecondValue; } }
    public float ComponentC { get { return ThirdValue; } }
    public float ComponentD { get { return FourthValue; } }
    public float ComponentE { get { return FifthValue; } }
    public float ComponentF { get { return SixthValue; } }
  }
  /// <summary>
  /// Holds one operand object but does not override WriteOperands, so Serialize for these classes
  /// emits only the keyword.
  /// </summary>
  public class ObjectOperator : PdfOperator {
    private PdfObject2 operand;
    public ObjectOperator(PdfObject2 operand)
    {
      this.operand = operand;
    }
    public PdfObject2 Operand { get { return operand; } }
  }
  public class BoolOperator : PdfOperator {
    private bool flag;
    public BoolOperator(bool flag)
    {
      this.flag = flag;
    }
    public bool Flag { get { return flag; } }
  }
  /// <summary>
  /// Ordered group of operators; ToString joins each member's text with single spaces.
  /// </summary>
  public class OperatorSequence : PdfOperator {
    private PdfOperator[] operators;
    public OperatorSequence(PdfOperator[] operators)
    {
      this.operators = operators;
    }
    /// <summary>
    /// Appends one operator without changing previous. When previous is null, the chained call
    /// builds a one-element array. Otherwise it passes null and the body copies the old array with
    /// one extra slot. For example, a previous sequence of 2 operators gives a new 3-element array
    /// with next at index 2.
    /// </summary>
    public OperatorSequence(OperatorSequence previous, PdfOperator next) : 
            this(previous == null ? new PdfOperator[] {next} : null)
    {
      if (previous == null)
        return ;
      operators = new PdfOperator[previous.operators.Length + 1];
      System.Array.Copy(previous.operators, 0, operators, 0, previous.operators.Length);
      operators[operators.Length - 1] = next;
    }
    public PdfOperator[] Operators { get { return operators; } }
    public override string  ToString()
    {
      System.Text.StringBuilder builder = new StringBuilder();
      for (int index = 0; index < operators.Length; index++) {
        if (index > 0) builder.Append(" ");
        builder.Append(operators[index].ToString());
      }
      return builder.ToString();
    }
  }
  /// <summary>
  /// Wraps a content object; its text form is the content's own ToString.
  /// </summary>
  public class ContentOperator : PdfOperator {
    private VELTELIX.Pdf.Contents.PdfContent content;
    public ContentOperator(VELTELIX.Pdf.Contents.PdfContent content)
    {
      this.content = content;
    }
    public VELTELIX.Pdf.Contents.PdfContent Content { get { return content; } }
    public override string  ToString()
    {
      return content.ToString();
    }
  }
  public class SaveStateOperator : PdfOperator , IOperator {
    public SaveStateOperator()
    {
    }
  }
  public class RestoreStateOperator : PdfOperator , IOperator {
    public RestoreStateOperator()
    {
    }
  }
  public class ConcatMatrixOperator : MatrixOperator,  IOperator {
    public ConcatMatrixOperator() : 
            base()
    {
    }
    public ConcatMatrixOperator(float[] values) : 
            base(values)
    {
    }
    public ConcatMatrixOperator(float a, float b, float c, float d, float e, float f) : 
            base(a, b, c, d, e, f)
    {
    }
    public ConcatMatrixOperator(VELTELIX.Pdf.Drawing.PdfMatrix matrix) : 
            this(matrix.a, matrix.b, matrix.c, matrix.d, matrix.e, matrix.f)
    {
    }
    /// <summary>
    /// Rejects a cm whose b, c, e and f are all zero while a and d are both zero or both one, as
    /// judged by PdfNumber.IsZero and IsOne. So 1 0 0 1 0 0 and 0 0 0 0 0 0 are invalid, while 2 0
    /// 0 2 0 0 or 1 0 0 1 5 0 are valid.
    /// </summary>
    public override bool IsValid()
    {
      return !(PdfNumber.IsZero(ComponentB) && PdfNumber.IsZero(ComponentC) && PdfNumber.IsZero(ComponentE) && PdfNumber.IsZero(ComponentF) && 
                (PdfNumber.IsZero(ComponentA) && PdfNumber.IsZero(ComponentD) || 
                PdfNumber.IsOne(ComponentA) && PdfNumber.IsOne(ComponentD)));
    }
  }
  /// <summary>
  /// Line width, default 1, as one float.
  /// </summary>
  public class SetLineWidthOperator : SingleValueOperator , IOperator {
    public const float DefaultValue = 1f;
    public SetLineWidthOperator() : 
            this(1f)
    {
    }
    public SetLineWidthOperator(float width) : 
            base(width)
    {
    }
    public float LineWidth { get { return FirstValue; } }
  }
  /// <summary>
  /// Cap style stored as its integer enum value and cast back on access.
  /// </summary>
  public class SetLineCapOperator : IntOperator , IOperator {
    public const VELTELIX.Pdf.Drawing.PdfLineCapStyle DefaultValue = VELTELIX.Pdf.Drawing.PdfLineCapStyle.Butt;
    public SetLineCapOperator() : 
            this(VELTELIX.Pdf.Drawing.PdfLineCapStyle.Butt)
    {
    }
    public SetLineCapOperator(VELTELIX.Pdf.Drawing.PdfLineCapStyle capStyle) : 
            base((int)capStyle)
    {
    }
    public VELTELIX.Pdf.Drawing.PdfLineCapStyle CapStyle { get { return ((VELTELIX.Pdf.Drawing.PdfLineCapStyle)IntValue); } }
  }
  /// <summary>
  /// Join style stored as the integer value of SectionKind and cast back on access.
  /// </summary>
  public class SetLineJoinOperator : IntOperator , IOperator {
    public const SectionKind DefaultValue = SectionKind.None;
    public SetLineJoinOperator() : 
            this(SectionKind.None)
    {
    }
    public SetLineJoinOperator(SectionKind joinStyle) : 
            base((int)joinStyle)
    {
    }
    public SectionKind JoinStyle { get { return ((SectionKind)IntValue); } }
  }
  /// <summary>
  /// Miter limit, default 10, as one float.
  /// </summary>
  public class SetMiterLimitOperator : SingleValueOperator , IOperator {
    public const float DefaultValue = 10f;
    public SetMiterLimitOperator() : 
            this(10f)
    {
    }
    public SetMiterLimitOperator(float miterLimit) : 
            base(miterLimit)
    {
    }
    public float MiterLimit { get { return FirstValue; } }
  }
  /// <summary>
  /// Dash operand pair: an array pattern at position 0 and a phase at position 1.
  /// </summary>
  public class SetDashOperator : PdfOperator , IOperator {
    private VELTELIX.Pdf.Drawing.PdfDashStyle dashStyle = VELTELIX.Pdf.Drawing.PdfDashStyle.Default;
    public SetDashOperator() : 
            this(VELTELIX.Pdf.Drawing.PdfDashStyle.Default)
    {
    }
    public SetDashOperator(VELTELIX.Pdf.Drawing.PdfDashStyle dashStyle)
    {
      this.dashStyle = dashStyle;
    }
    /// <summary>
    /// The phase goes through PdfNumber.IntValue, and the pattern array is turned into floats
    /// before the dash style is built.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      PdfArray pattern = (PdfArray)operands[0];
      int phase = ((PdfNumber)operands[1]).IntValue;
      dashStyle = new VELTELIX.Pdf.Drawing.PdfDashStyle(pattern.ToFloatArray(), phase);
    }
    /// <summary>
    /// The base call writes nothing. Output is the pattern as a new array followed by the phase.
    /// </summary>
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      output.Add(new PdfArray(dashStyle.Pattern));
      output.Add(new PdfNumber(dashStyle.Phase));
    }
    public VELTELIX.Pdf.Drawing.PdfDashStyle DashStyle { get { return dashStyle; } }
  }
  /// <summary>
  /// Intent held as a name string, so any name read from a stream is kept even if it matches no
  /// LineStyle member.
  /// </summary>
  public class SetRenderingIntentOperator : StringOperator , IOperator {
    public const LineStyle DefaultValue = LineStyle.Dashed;
    public SetRenderingIntentOperator() : 
            this(LineStyle.Dashed)
    {
    }
    public SetRenderingIntentOperator(LineStyle intent) : 
            base(intent.ToString())
    {
    }
    public SetRenderingIntentOperator(string intent) : 
            base(intent)
    {
    }
    /// <summary>
    /// Enum.Parse is case-sensitive and throws ArgumentException when the stored name is not a
    /// LineStyle member.
    /// </summary>
    public LineStyle Intent { get { return ((LineStyle)Enum.Parse(typeof(LineStyle), StringValue)); } }
  }
  /// <summary>
  /// Flatness held as an integer, read through PdfNumber.IntValue, default 0.
  /// </summary>
  public class SetFlatnessOperator : IntOperator , IOperator {
    public const int DefaultValue = 0;
    public SetFlatnessOperator() : 
            base(0)
    {
    }
    public SetFlatnessOperator(int flatness) : 
            base(flatness)
    {
    }
    public int Flatness { get { return IntValue; } }
  }
  /// <summary>
  /// Operand is the name of a graphics-state resource; nothing is resolved from resources here.
  /// </summary>
  public class SetGraphicsStateOperator : StringOperator , IOperator {
    public SetGraphicsStateOperator()
    {
    }
    public SetGraphicsStateOperator(string stateName) : 
            base(stateName)
    {
    }
    public string StateName { get { return StringValue; } }
  }
  /// <summary>
  /// This class and the simple wrappers after it have no registry entry. ToString and Serialize
  /// print "??" as their keyword, and the BoolOperator and ObjectOperator bases write no operands.
  /// </summary>
  public class StrokeAdjustOperator : BoolOperator , IOperator {
    public const bool DefaultValue = false;
    public StrokeAdjustOperator(bool flag) : 
            base(flag)
    {
    }
  }
  public class FillAdjustOperator : BoolOperator , IOperator {
    public const bool DefaultValue = false;
    public FillAdjustOperator(bool flag) : 
            base(flag)
    {
    }
  }
  public class IntValueOperator : IntOperator , IOperator {
    public IntValueOperator(int value) : 
            base(value)
    {
    }
  }
  /// <summary>
  /// Keeps a float next to the wrapped object; neither is written by Serialize.
  /// </summary>
  public class ObjectValueOperator : ObjectOperator , IOperator {
    private float objectValue;
    public ObjectValueOperator(PdfObject2 operand, float value) : 
            base(operand)
    {
      objectValue = value;
    }
    public float ObjectValue { get { return objectValue; } }
  }
  public class NamedObjectOperator : ObjectOperator , IOperator {
    public NamedObjectOperator(PdfObject2 operand) : 
            base(operand)
    {
    }
  }
  public class ArrayObjectOperator : ObjectOperator , IOperator {
    public ArrayObjectOperator(PdfObject2 operand) : 
            base(operand)
    {
    }
  }
  public class ShadingObjectOperator : ObjectOperator , IOperator {
    public ShadingObjectOperator(PdfObject2 operand) : 
            base(operand)
    {
    }
  }
  public class XObjectOperator : ObjectOperator , IOperator {
    public XObjectOperator(PdfObject2 operand) : 
            base(operand)
    {
    }
  }
  public class FloatValueOperator : SingleValueOperator , IOperator {
    public FloatValueOperator(float value) : 
            base(value)
    {
    }
  }
  public class BoolValueOperator : BoolOperator , IOperator {
    public BoolValueOperator(bool flag) : 
            base(flag)
    {
    }
  }
  public class ImageObjectOperator : ObjectOperator , IOperator {
    public ImageObjectOperator(PdfObject2 operand) : 
            base(operand)
    {
    }
  }
  public class ResourceObjectOperator : ObjectOperator , IOperator {
    public ResourceObjectOperator(PdfObject2 operand) : 
            base(operand)
    {
    }
  }
  public class LeadingFloatOperator : SingleValueOperator , IOperator {
    public LeadingFloatOperator(float value) : 
            base(value)
    {
    }
  }
  public class ScalarFloatOperator : SingleValueOperator , IOperator {
    public ScalarFloatOperator(float value) : 
            base(value)
    {
    }
  }
  public class BoolFlagOperator : BoolOperator , IOperator {
    public BoolFlagOperator(bool flag) : 
            base(flag)
    {
    }
  }
  public class BoolSwitchOperator : BoolOperator , IOperator {
    public BoolSwitchOperator(bool flag) : 
            base(flag)
    {
    }
  }
  /// <summary>
  /// Start point of a new subpath, taken from the two operands.
  /// </summary>
  public class MoveToOperator : TwoValueOperator,  IPathOperator {
    public MoveToOperator()
    {
    }
    public MoveToOperator(float x, float y) : 
            base(x, y)
    {
    }
    public System.Drawing.PointF Point { get { return new PointF(FirstValue, SecondValue); } }
  }
  /// <summary>
  /// End point of a straight segment from the current point.
  /// </summary>
  public class LineToOperator : TwoValueOperator , IPathOperator {
    public LineToOperator()
    {
    }
    public LineToOperator(float x, float y) : 
            base(x, y)
    {
    }
    public System.Drawing.PointF Point { get { return new PointF(FirstValue, SecondValue); } }
  }
  /// <summary>
  /// Two control points followed by the end point, in operand order.
  /// </summary>
  public class CurveToOperator : SixValueOperator , IPathOperator {
    public CurveToOperator()
    {
    }
    public CurveToOperator(float x1, float y1, float x2, float y2, float x3, float y3) : 
            base(x1, y1, x2, y2, x3, y3)
    {
    }
    public PointF FirstPoint { get { return new PointF(FirstValue, SecondValue); } }
    public PointF SecondPoint { get { return new PointF(ThirdValue, FourthValue); } }
    public PointF ThirdPoint { get { return new PointF(FifthValue, SixthValue); } }
  }
  /// <summary>
  /// Four operands giving two points; the curve's missing point is not stored here.
  /// </summary>
  public class CurveToVOperator : FourValueOperator , IPathOperator {
    public CurveToVOperator()
    {
    }
    public CurveToVOperator(float x1, float y1, float x2, float y2) : 
            base(x1, y1, x2, y2)
    {
    }
    public PointF FirstPoint { get { return new PointF(FirstValue, SecondValue); } }
    public PointF SecondPoint { get { return new PointF(ThirdValue, FourthValue); } }
  }
  /// <summary>
  /// Same four-operand layout as CurveToVOperator, told apart only by its registered keyword.
  /// </summary>
  public class CurveToYOperator : FourValueOperator , IPathOperator {
    public CurveToYOperator()
    {
    }
    public CurveToYOperator(float x1, float y1, float x2, float y2) : 
            base(x1, y1, x2, y2)
    {
    }
    public PointF FirstPoint { get { return new PointF(FirstValue, SecondValue); } }
    public PointF SecondPoint { get { return new PointF(ThirdValue, FourthValue); } }
  }
  public class ClosePathOperator : PdfOperator , IPathOperator {
    public ClosePathOperator()
    {
    }
  }
  /// <summary>
  /// Operands in order x, y, width, height, returned together as Bounds.
  /// </summary>
  public class RectangleOperator : FourValueOperator , IPathOperator {
    public RectangleOperator()
    {
    }
    public RectangleOperator(float x, float y, float width, float height) : 
            base(x, y, width, height)
    {
    }
    public RectangleF Bounds { get { return new RectangleF(FirstValue, SecondValue, ThirdValue, FourthValue); } }
  }
  /// <summary>
  /// Paint or clip operator that carries the path-building operators before it as Children. The
  /// children are set by constructor or setter, not by ReadOperands.
  /// </summary>
  public abstract class PathSequenceOperator : PdfOperator {
    private IPathOperator[] children;
    public PathSequenceOperator()
    {
    }
    public PathSequenceOperator(IPathOperator[] children)
    {
      this.children = children;
    }
    public IPathOperator[] Children { get { return children; } set { children = value; } }
    /// <summary>
    /// Children are written before this operator's keyword, reproducing the path. For example,
    /// children m(0,0) and l(10,10) under a stroke serialize as "0 0 m 10 10 l S". Each child is
    /// cast to PdfOperator, so an IPathOperator that is not a PdfOperator throws
    /// InvalidCastException.
    /// </summary>
    public override void Serialize(List<PdfObject2> output)
    {
      if (children != null) {
        IPathOperator[] items = children;
        for (int index = 0; index < items.Length; index++) {
          PdfOperator child = (PdfOperator)items[index];
          child.Serialize(output);
        }
      }
      base.Serialize(output);
    }
    /// <summary>
    /// Produces text such as "S(m(0, 0),l(10, 10))", with children comma-separated and no space
    /// between them. With null children it is just the keyword.
    /// </summary>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append(GetOperatorName(GetType()));
      if (children != null) {
        builder.Append("(");
        IPathOperator[] items = children;
        for (int index = 0; index < items.Length; index++) {
          PdfOperator child = (PdfOperator)items[index];
          if (index > 0) builder.Append(',');
          builder.Append(child.ToString());
        }
        builder.Append(")");
      }
      return builder.ToString();
    }
  }
  public class StrokeOperator : PathSequenceOperator , IPaintOperator {
    public StrokeOperator()
    {
    }
  }
  public class CloseStrokeOperator : PathSequenceOperator ,  IPaintOperator {
    public CloseStrokeOperator()
    {
    }
  }
  public class FillOperator : PathSequenceOperator ,  IPaintOperator {
    public FillOperator()
    {
    }
  }
  public class FillCompatOperator : PathSequenceOperator ,  IPaintOperator {
    public FillCompatOperator()
    {
    }
  }
  public class FillEvenOddOperator : PathSequenceOperator ,  IPaintOperator {
    public FillEvenOddOperator()
    {
    }
  }
  public class FillStrokeOperator : PathSequenceOperator ,  IPaintOperator {
    public FillStrokeOperator()
    {
    }
  }
  public class FillStrokeEvenOddOperator : PathSequenceOperator ,  IPaintOperator {
    public FillStrokeEvenOddOperator()
    {
    }
  }
  public class CloseFillStrokeOperator : PathSequenceOperator ,  IPaintOperator {
    public CloseFillStrokeOperator()
    {
    }
  }
  public class CloseFillStrokeEvenOddOperator : PathSequenceOperator ,  IPaintOperator {
    public CloseFillStrokeEvenOddOperator()
    {
    }
  }
  public class EndPathOperator : PathSequenceOperator ,  IPaintOperator {
    public EndPathOperator()
    {
    }
  }
  /// <summary>
  /// Shared base for both clip forms, so they also carry and emit their path children.
  /// </summary>
  public abstract class ClipOperatorBase : PathSequenceOperator , ICompoundOperator, IOperator {
    protected ClipOperatorBase()
    {
    }
  }
  /// <summary>
  /// Chain of clip operators built one at a time through the copying OperatorSequence constructor.
  /// </summary>
  public class CompoundOperator : OperatorSequence , ICompoundOperator , IOperator {
    public CompoundOperator(CompoundOperator previous, ClipOperatorBase clip) : 
            base(previous, clip)
    {
    }
  }
  public class ClipOperator : ClipOperatorBase {
    public ClipOperator()
    {
    }
  }
  public class ClipEvenOddOperator : ClipOperatorBase {
    public ClipEvenOddOperator()
    {
    }
  }
  public class BeginTextOperator : PdfOperator {
    public BeginTextOperator()
    {
    }
  }
  public class EndTextOperator : PdfOperator {
    public EndTextOperator()
    {
    }
  }
  /// <summary>
  /// Text to show in one of two forms: a position operator plus raw string bytes, or a whole TJ
  /// array. Exactly one form is set, depending on the constructor used.
  /// </summary>
  public class TextRun : PdfOperator {
    private ITextPositionOperator fontSource;
    private byte[] bytes;
    private EncodedText encodedText;
    private ShowTextArrayOperator textArray;
    /// <summary>
    /// Decoding uses the font of GraphicsState.Current at construction time, so the intended font
    /// must already be current. encodedText stays null when bytes or that font is null.
    /// </summary>
    public TextRun(ITextPositionOperator fontSource, byte[] bytes)
    {
      this.fontSource = fontSource;
      this.bytes = bytes;
      if (bytes != null) {
        VELTELIX.Pdf.Drawing.PdfFont font = GraphicsState.Current.TextState.Font;
        if (font != null) {
          PdfFontBase fontInfo = font.GetFontInfo();
          encodedText = new EncodedText(bytes, fontInfo.ToUnicodeMap);
        }
      }
    }
    public TextRun(ShowTextArrayOperator textArray)
    {
      this.textArray = textArray;
    }
    public ITextPositionOperator FontSource { get { return fontSource; } }
    /// <summary>
    /// Only the byte form has decoded text; asking the array form throws InvalidOperationException.
    /// </summary>
    public EncodedText EncodedText { get { if (textArray != null) throw new System.InvalidOperationException(); return encodedText; } }
    /// <summary>
    /// The array form writes its TJ operator. The byte form writes the position operator, if any,
    /// followed by a new Tj built from the bytes.
    /// </summary>
    public override void Serialize(List<PdfObject2> output)
    {
      if (textArray != null)
        textArray.Serialize(output);
      else {
        if (fontSource != null) ((PdfOperator)fontSource).Serialize(output);
        if (bytes != null) new ShowTextOperator(bytes).Serialize(output);
      }
    }
    public override string ToString()
    {
      return "Text";
    }
  }
  /// <summary>
  /// Character spacing, default 0, as one float.
  /// </summary>
  public class CharSpacingOperator : SingleValueOperator , ITextStateOperator , IOperator {
    public const float DefaultValue = 0f;
    public CharSpacingOperator()
    {
    }
    public CharSpacingOperator(float charSpacing) : 
            base(charSpacing)
    {
    }
    public float CharSpacing { get { return FirstValue; } }
  }
  /// <summary>
  /// Word spacing, default 0, as one float.
  /// </summary>
  public class WordSpacingOperator : SingleValueOperator , ITextStateOperator , IOperator {
    public const float DefaultValue = 0f;
    public WordSpacingOperator()
    {
    }
    public WordSpacingOperator(float wordSpacing) : 
            base(wordSpacing)
    {
    }
    public float WordSpacing { get { return FirstValue; } }
  }
  /// <summary>
  /// Horizontal scaling, default 100, as one float.
  /// </summary>
  public class HorizontalScalingOperator : SingleValueOperator , ITextStateOperator , IOperator {
    public const float DefaultValue = 100f;
    public HorizontalScalingOperator() : 
            this(100f)
    {
    }
    public HorizontalScalingOperator(float scaling) : 
            base(scaling)
    {
    }
    public float HorizontalScaling { get { return FirstValue; } }
  }
  /// <summary>
  /// Leading, default 0, as one float.
  /// </summary>
  public class LeadingOperator : SingleValueOperator , ITextStateOperator , IOperator {
    public const float DefaultValue = 0f;
    public LeadingOperator()
    {
    }
    public LeadingOperator(float leading) : 
            base(leading)
    {
    }
    public float Leading { get { return FirstValue; } }
  }
  /// <summary>
  /// Font name at position 0 and size at position 1, plus the font dictionary resolved from
  /// resources when read.
  /// </summary>
  public class SetFontOperator : StringOperator , ITextStateOperator , IOperator {
    private float fontSize;
    private PdfDictionary fontResource;
    public SetFontOperator()
    {
    }
    /// <summary>
    /// Sets only the dictionary and size; StringValue stays null.
    /// </summary>
    public SetFontOperator(PdfDictionary fontResource, float fontSize)
    {
      this.fontResource = fontResource;
      this.fontSize = fontSize;
    }
    public SetFontOperator(string fontName, float fontSize) : base(fontName)
    {
      this.fontSize = fontSize;
    }
    /// <summary>
    /// Reads the name through the base, then the size, then looks the name up with the
    /// ProcessStatus.Blocked key. The as cast leaves FontResource null when the entry is missing or
    /// is not a dictionary.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      fontSize = ((PdfNumber)operands[1]).FloatValue;
      fontResource = resources[ProcessStatus.Blocked, StringValue] as PdfDictionary;
    }
    public string FontName { get { return StringValue; } }
    public PdfDictionary FontResource { get { return fontResource; } }
    public float FontSize { get { return fontSize; } }
    /// <summary>
    /// A font name is required to write. An instance built from a dictionary alone throws here
    /// instead of writing an empty name.
    /// </summary>
    protected override void WriteOperands(List<PdfObject2> output)
    {
      if (StringValue == null) throw new System.Exception("Invalid tr op");
      output.Add(new PdfName(StringValue));
      output.Add(new PdfNumber(FontSize));
    }
    /// <summary>
    /// Text form puts the name in parentheses, for example "Tf((F1), 12)".
    /// </summary>
    public override string  ToString()
    {
      return string.Format("Tf(({0}), {1})", StringValue, FontSize);
    }
  }
  /// <summary>
  /// Render mode stored as the integer value of CursorShape.
  /// </summary>
  public class RenderModeOperator : IntOperator , ITextStateOperator , IOperator {
    public const CursorShape DefaultValue = CursorShape.Fill;
    public RenderModeOperator() : 
            this(CursorShape.Fill)
    {
    }
    public RenderModeOperator(CursorShape renderMode) : 
            base((int)renderMode)
    {
    }
    public CursorShape RenderMode { get { return ((CursorShape)IntValue); } }
  }
  /// <summary>
  /// Text rise, default 0, as one float.
  /// </summary>
  public class RiseOperator : SingleValueOperator , ITextStateOperator , IOperator {
    public const float DefaultValue = 0f;
    public RiseOperator()
    {
    }
    public RiseOperator(float rise) : 
            base(rise)
    {
    }
    public float Rise { get { return FirstValue; } }
  }
  /// <summary>
  /// Offset to the next line start: x at position 0 and y at position 1.
  /// </summary>
  public class MoveTextOperator : TwoValueOperator ,  ITextPositionOperator {
    public MoveTextOperator()
    {
    }
    public MoveTextOperator(float translateX, float translateY) : 
            base(translateX, translateY)
    {
    }
    public float TranslateX { get { return FirstValue; } }
    public float TranslateY { get { return SecondValue; } }
  }
  /// <summary>
  /// Same two operands as Td; only the registered keyword "TD" tells it apart on output.
  /// </summary>
  public class MoveTextSetLeadingOperator : MoveTextOperator {
    public MoveTextSetLeadingOperator()
    {
    }
    public MoveTextSetLeadingOperator(float translateX, float translateY) : 
            base(translateX, translateY)
    {
    }
  }
  /// <summary>
  /// Six matrix operands; the parameterless form starts at identity before ReadOperands replaces
  /// the values.
  /// </summary>
  public class SetTextMatrixOperator : MatrixOperator , ITextPositionOperator {
    public SetTextMatrixOperator()
    {
    }
    public SetTextMatrixOperator(VELTELIX.Pdf.Drawing.PdfMatrix matrix) : 
            base(matrix)
    {
    }
  }
  /// <summary>
  /// No operands; moves to the next text line.
  /// </summary>
  public class NextLineOperator : PdfOperator , ITextPositionOperator {
    public NextLineOperator()
    {
    }
  }
  /// <summary>
  /// One string operand, held as raw bytes so the encoding is not interpreted here.
  /// </summary>
  public class ShowTextOperator : PdfOperator {
    private byte[] bytes;
    public ShowTextOperator()
    {
    }
    /// <summary>
    /// Converts the text to bytes through PdfString, so the byte form is whatever PdfString
    /// produces for it.
    /// </summary>
    public ShowTextOperator(string text)
    {
      PdfString pdfString = new PdfString(text);
      bytes = pdfString.ToByteArray();
    }
    public ShowTextOperator(byte[] bytes)
    {
      this.bytes = bytes;
    }
    public byte[] Bytes { get { return bytes; } }
    internal override void ReadOperands(System.Collections.Generic.List<PdfObject2> operands, ResourceManager resources)
    {
      bytes = ((PdfString)operands[0]).ToByteArray();
    }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      output.Add(new PdfString(bytes));
    }
    /// <summary>
    /// Shows the bytes as hex, for example "Tj(&lt;hex&gt;)", so non-printing bytes stay visible.
    /// </summary>
    public override string ToString()
    {
      PdfString pdfString = new PdfString(bytes);
      return string.Format("Tj({0})", pdfString.ToHexString());
    }
  }
  /// <summary>
  /// TJ operand: the array elements, a mix of strings and numbers, kept as parsed objects.
  /// </summary>
  public class ShowTextArrayOperator : PdfOperator {
    private PdfObject2[] elements;
    public ShowTextArrayOperator()
    {
    }
    public ShowTextArrayOperator(PdfObject2[] elements)
    {
      this.elements = elements;
    }
    /// <summary>
    /// The base call reads nothing; elements come from the array at position 0.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      elements = ((PdfArray)operands[0]).ToObjectArray();
      base.ReadOperands(operands, resources);
    }
    public PdfObject2[] Elements { get { return elements; } }
    /// <summary>
    /// Writes deep copies into a fresh array, so the output shares no element objects with this
    /// operator.
    /// </summary>
    protected override void WriteOperands(List<PdfObject2> output )
    {
      PdfArray array = new PdfArray();
      for (int index = 0; index < elements.Length; index++)
        array.Add(elements[index].DeepCopy());
      output.Add(array);
    }
  }
  /// <summary>
  /// Same single string operand as Tj, written under the "'" keyword.
  /// </summary>
  public class NextLineShowTextOperator : ShowTextOperator {
    public NextLineShowTextOperator()
    {
    }
    public NextLineShowTextOperator(byte[] bytes) : 
            base(bytes)
    {
    }
  }
  /// <summary>
  /// Adds word and character spacing in front of the string operand, matching the three-operand '"'
  /// form.
  /// </summary>
  public class SpacingShowTextOperator : NextLineShowTextOperator {
    private float wordSpacing;
    private float charSpacing;
    public SpacingShowTextOperator()
    {
    }
    public SpacingShowTextOperator(byte[] bytes) : 
            base(bytes)
    {
    }
    /// <summary>
    /// Takes the two spacing numbers, then removes them from the caller's list so the base finds
    /// the string at index 0. For example, [2, 0.5, (abc)] becomes [(abc)] before the base reads
    /// it.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      wordSpacing = ((PdfNumber)operands[0]).FloatValue;
      charSpacing = ((PdfNumber)operands[1]).FloatValue;
      operands.RemoveAt(0);
      operands.RemoveAt(0);
      base.ReadOperands(operands, resources);
    }
    public float WordSpacing { get { return wordSpacing; } }
    public float CharSpacing { get { return charSpacing; } }
    /// <summary>
    /// Writes in read order: word spacing, character spacing, then the string from the base.
    /// </summary>
    protected override void WriteOperands(List<PdfObject2> output)
    {
      output.Add(new PdfNumber(wordSpacing));
      output.Add(new PdfNumber(charSpacing));
      base.WriteOperands(output);
    }
  }
  /// <summary>
  /// Color space chosen for stroking, built from all operands and the resources.
  /// </summary>
  public class StrokeColorSpaceOperator : PdfOperator , IOperator {
    private  VELTELIX.Pdf.Drawing.PdfColorSpace colorSpace;
    public StrokeColorSpaceOperator()
    {
    }
    public StrokeColorSpaceOperator(VELTELIX.Pdf.Drawing.PdfColorSpace colorSpace)
    {
      this.colorSpace = colorSpace;
    }
    public VELTELIX.Pdf.Drawing.PdfColorSpace ColorSpace { get { return colorSpace; } }
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      colorSpace = VELTELIX.Pdf.Drawing.PdfColorSpace.Create(operands, resources);
    }
    /// <summary>
    /// Writes the space's name, or the name of its Type when GetName returns null.
    /// </summary>
    protected override void WriteOperands(List<PdfObject2> output)
    {
      string name = colorSpace.GetName();
      if (name == null) name = colorSpace.Type.ToString();
      output.Add(new PdfName(name));
    }
  }
  /// <summary>
  /// Same operand handling, written under the "cs" keyword.
  /// </summary>
  public class FillColorSpaceOperator : StrokeColorSpaceOperator , IOperator {
    public FillColorSpaceOperator()
    {
    }
    public FillColorSpaceOperator(VELTELIX.Pdf.Drawing.PdfColorSpace colorSpace) : 
            base(colorSpace)
    {
    }
  }
  /// <summary>
  /// Color given as a variable number of components.
  /// </summary>
  public class ColorOperator : PdfOperator , IOperator {
    private float[] components;
    public ColorOperator()
    {
    }
    public ColorOperator(params float[] components)
    {
      this.components = components;
    }
    public float[] Components { get { return components; } }
    /// <summary>
    /// Makes one slot per operand; a non-number operand leaves its slot at 0. For example, [0.2,
    /// /P] gives {0.2, 0}.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      components = new float[operands.Count];
      for (int index = 0; index < components.Length; index++) {
        PdfNumber number = operands[index] as PdfNumber;
        if (number != null) components[index] = number.FloatValue;
      }
    }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      if (components != null)
        for (int index = 0; index < components.Length; index++)
          output.Add(new PdfNumber(components[index]));
    }
  }
  /// <summary>
  /// Components plus an optional trailing name.
  /// </summary>
  public class ColorNOperator : ColorOperator {
    private string colorName;
    private string alternateName;
    public ColorNOperator()
    {
    }
    public ColorNOperator(string colorName)
    {
      this.colorName = colorName;
    }
    public string ColorName { get { return colorName; } }
    /// <summary>
    /// A name set here replaces colorName on output but does not change ColorName.
    /// </summary>
    public void SetAlternateName2(string name)
    {
      alternateName = name;
    }
    /// <summary>
    /// A trailing name is removed from the caller's list before the base reads components, so it is
    /// not counted as a 0 component. For example, [0.1, 0.2, /P1] gives colorName "P1" and
    /// components {0.1, 0.2}. An empty list throws, since index -1 is read.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      PdfName name = operands[operands.Count - 1] as PdfName;
      if (name != null) {
        operands.RemoveAt(operands.Count - 1);
        colorName = name.ToString();
      }
      base.ReadOperands(operands, resources);
    }
    /// <summary>
    /// Components first, then at most one name, with the alternate name taking precedence.
    /// </summary>
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      if (alternateName != null) output.Add(new PdfName(alternateName)); else if (colorName != null) output.Add(new PdfName(colorName));
    }
  }
  /// <summary>
  /// Same component handling, written under the "sc" keyword.
  /// </summary>
  public class FillColorOperator : ColorOperator {
    public FillColorOperator()
    {
    }
    public FillColorOperator(params float[] components) : 
            base(components)
    {
    }
  }
  /// <summary>
  /// Same components-plus-name handling, written under the "scn" keyword.
  /// </summary>
  public class FillColorNOperator : ColorNOperator {
    public FillColorNOperator()
    {
    }
    public FillColorNOperator(string colorName) : 
            base(colorName)
    {
    }
  }
  /// <summary>
  /// Reuses ColorNOperator for "sh". Its single name operand becomes colorName with zero
  /// components, so it is written back as just the name and keyword.
  /// </summary>
  public class ShadeOperator : ColorNOperator {
    public ShadeOperator()
    {
    }
    public ShadeOperator(string shadingName) : 
            base(shadingName)
    {
    }
  }
  /// <summary>
  /// Gray level as one float; FillGrayOperator differs only by keyword.
  /// </summary>
  public class StrokeGrayOperator : SingleValueOperator , IOperator {
    public StrokeGrayOperator()
    {
    }
    public StrokeGrayOperator(float gray) : 
            base(gray)
    {
    }
    public float Gray { get { return FirstValue; } }
  }
  public class FillGrayOperator : StrokeGrayOperator {
    public FillGrayOperator()
    {
    }
    public FillGrayOperator(float gray) : 
            base(gray)
    {
    }
  }
  public class StrokeRgbOperator : ThreeValueOperator , IOperator {
    public StrokeRgbOperator()
    {
    }
    public StrokeRgbOperator(float red, float green, float blue) : 
            base(red, green, blue)
    {
    }
    public float Red { get { return FirstValue; } }
    public float Green { get { return SecondValue; } }
    public float Blue { get { return ThirdValue; } }
    /// <summary>
    /// Scales each 0 to 255 byte of the color into 0 to 1; R = 255 gives 1 and R = 128 gives about
    /// 0.502. The color's alpha is dropped.
    /// </summary>
    public StrokeRgbOperator(System.Drawing.Color color) : 
            this(color.R / 255f, color.G / 255f, color.B / 255f)
    {
    }
  }
  public class FillRgbOperator : StrokeRgbOperator {
    public FillRgbOperator()
    {
    }
    public FillRgbOperator(float red, float green, float blue) : 
            base(red, green, blue)
    {
    }
    public FillRgbOperator(System.Drawing.Color color) : 
            base(color)
    {
    }
  }
  /// <summary>
  /// Four CMYK floats read by position, with no named accessors.
  /// </summary>
  public class StrokeCmykOperator : FourValueOperator , IOperator {
    public StrokeCmykOperator()
    {
    }
  }
  public class FillCmykOperator : StrokeCmykOperator {
    public FillCmykOperator()
    {
    }
  }
  /// <summary>
  /// Expects the already-built image stream as operand 0; a different type throws on the cast. Only
  /// the keyword is written back.
  /// </summary>
  public class InlineImageEndOperator : PdfOperator {
    private PdfStream imageData;
    public InlineImageEndOperator()
    {
    }
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      imageData = (PdfStream)operands[0];
    }
    public PdfStream ImageData { get { return imageData; } }
  }
  /// <summary>
  /// Name of an XObject resource, resolved to its stream when read.
  /// </summary>
  public class DrawXObjectOperator : StringOperator {
    private PdfStream xObject;
    public DrawXObjectOperator() : 
            base(null)
    {
    }
    public DrawXObjectOperator(string resourceName) : 
            base(resourceName)
    {
    }
    /// <summary>
    /// Looks the name up with the ProcessStatus.XObject key and keeps the result only when it is a
    /// stream whose TypeName is "XObject". Otherwise XObject is null.
    /// </summary>
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      xObject = resources[ProcessStatus.XObject, ResourceName] as PdfStream;
      if (xObject != null && xObject.TypeName != "XObject") xObject = null;
    }
    public string ResourceName { get { return StringValue; } }
    public PdfStream XObject { get { return xObject; } }
    public override string ToString()
    {
      return string.Format("Do({0})", xObject.IndirectObject);
    }
  }
  /// <summary>
  /// Operators whose first operand is a tag name.
  /// </summary>
  public abstract class NamedOperatorBase : StringOperator {
    protected NamedOperatorBase()
    {
    }
    protected NamedOperatorBase(string name) : 
            base(name)
    {
    }
    public string Name { get { return StringValue; } }
  }
  /// <summary>
  /// Tag name at position 0 and a second operand at position 1, kept as the same object without
  /// copying and written back after the name.
  /// </summary>
  public abstract class NamedPairOperatorBase : NamedOperatorBase {
    private PdfObject2 argument;
    protected NamedPairOperatorBase()
    {
    }
    protected NamedPairOperatorBase(string name, PdfObject2 argument) : 
            base(name)
    {
      this.argument = argument;
    }
    internal override void ReadOperands(List<PdfObject2> operands, ResourceManager resources)
    {
      base.ReadOperands(operands, resources);
      argument = operands[1];
    }
    public PdfObject2 Argument { get { return argument; } }
    protected override void WriteOperands(List<PdfObject2> output)
    {
      base.WriteOperands(output);
      output.Add(argument);
    }
  }
  /// <summary>
  /// Tag name only, written under "MP".
  /// </summary>
  public class MarkedPointOperator : NamedOperatorBase {
    public MarkedPointOperator()
    {
    }
    public MarkedPointOperator(string name) : 
            base(name)
    {
    }
  }
  /// <summary>
  /// Tag name plus properties operand, written under "DP".
  /// </summary>
  public class MarkedPointPropertiesOperator : NamedPairOperatorBase {
    public MarkedPointPropertiesOperator()
    {
    }
    public MarkedPointPropertiesOperator(string name, PdfObject2 properties) : 
            base(name, properties)
    {
    }
  }
  /// <summary>
  /// Tag name only, written under "BMC".
  /// </summary>
  public class BeginMarkedContentOperator : NamedOperatorBase {
    public BeginMarkedContentOperator()
    {
    }
    public BeginMarkedContentOperator(string name) : 
            base(name)
    {
    }
  }
  /// <summary>
  /// Tag name plus properties operand, written under "BDC".
  /// </summary>
  public class BeginMarkedContentPropertiesOperator : NamedPairOperatorBase {
    public BeginMarkedContentPropertiesOperator()
    {
    }
    public BeginMarkedContentPropertiesOperator(string name, PdfObject2 properties) : 
            base(name, properties)
    {
    }
  }
  /// <summary>
  /// No operands, written under "EMC".
  /// </summary>
  public class EndMarkedContentOperator : PdfOperator {
    public EndMarkedContentOperator()
    {
    }
  }
  /// <summary>
  /// BX and EX carry no operands.
  /// </summary>
  public class BeginCompatOperator : PdfOperator {
    public BeginCompatOperator()
    {
    }
  }
  public class EndCompatOperator : PdfOperator {
    public EndCompatOperator()
    {
    }
  }
  /// <summary>
  /// Built directly rather than from the registry. Serialize ignores IsStroke and Alpha and writes
  /// only GraphicsStateName followed by "gs", so the name must be assigned before serializing.
  /// </summary>
  internal class GraphicsStateParameters : PdfOperator {
    private bool? isStroke;
    private float alpha;
    public string GraphicsStateName;
    public GraphicsStateParameters(bool? isStroke, float alpha)
    {
      this.isStroke = isStroke;
      this.alpha = alpha;
    }
    public bool? IsStroke { get { return isStroke; } }
    public float Alpha { get { return alpha; } }
    public override void Serialize(List<PdfObject2> output)
    {
      output.Add(new PdfName(GraphicsStateName));
      output.Add(new PdfRawToken("gs"));
    }
  }
}
}
