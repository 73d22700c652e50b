namespace Pdf.Internal
{
    // Marker interfaces that group the content stream operators (see PdfOperator).

    // An operator that changes the graphics state.
    public interface IOperator
    {
    }

    // A path construction operator (m, l, c, v, y, h, re).
    public interface IPathOperator
    {
    }

    // A path painting operator (S, s, f, F, f*, B ...).
    public interface IPaintOperator
    {
    }

    // An operator that consumes the path operators before it and the one after it (clipping W / W*).
    public interface ICompoundOperator
    {
    }

    // A text state operator (Tc, Tw, Tz, TL, Tf, Tr, Ts).
    public interface ITextStateOperator
    {
    }

    // A text positioning operator (Td, TD, Tm, T*).
    public interface ITextPositionOperator
    {
    }
}
