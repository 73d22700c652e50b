namespace Pdf.Internal
{
	/// <summary>
	/// Control value table.
	/// </summary>
	internal class ControlValueTable : FontTable
	{
		public ControlValueTable()
			: base("cvt ")
		{
		}
	}
}
