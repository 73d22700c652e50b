namespace VELTELIX.Pdf.Acm
{
	using System;

	/// <summary>
	/// Represents a collection of the content.
	/// </summary>
	public class AcmContentCollection : VELTELIX.Base.BaseObjectCollection<AcmContent>
	{
		// Constructor.
		internal AcmContentCollection(AcmContent owner) : base(owner)
		{

		}
		// Validate the newly added things.
		protected override void OnItemInserted(Object value)
		{
			AcmContent content = (AcmContent)value;

			// Can not add owner
			if (content == this.Owner)
			{
				throw new Exception("Can not add itself into the content collection.");
			}

			// Only a container can hold other content
			if (this.Owner is global::Pdf.Internal.IFormElement)
			{
				throw new Exception(string.Format("A {0} object can not contain other content object.", this.Owner.GetType().Name));
			}
			base.OnItemInserted(content);
		}

	}

}
