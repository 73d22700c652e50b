/*
 * Event handler signature taking the sender and a DocumentNodeEventArgs argument.
 */
namespace Pdf.Internal
{
	public delegate void StatusChangedHandler(object sender, DocumentNodeEventArgs e);
}
