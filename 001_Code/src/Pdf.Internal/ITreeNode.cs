/*
 * Tree node exposing its parent through Parent2 and its children as an array.
 */
namespace Pdf.Internal
{
    public interface ITreeNode
    {
        ITreeNode Parent2 {
            get;
        }

        ITreeNode[] Children {
            get;
        }

    }
}
