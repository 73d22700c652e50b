/*
 * Specializes PipeChannel for struct IConvertible values. Each value is wrapped in an EnumRecord
 * and handed to a matching reader type and serializer type.
 */
using System;

namespace Host.Internal
{
	internal abstract class ConvertibleBase<q> : PipeChannel<EnumRecord<q>, ConvertibleBase<q>.ConvertibleDefault, ConvertibleBase<q>.ConvertibleInstance> where q : struct, IConvertible
	{
		protected ConvertibleBase(bool listening, string channelName, ValueRange range) : base(listening, channelName, range)
		{
		}

		/// <summary>
		/// Builds a ConvertibleInstance, whose constructor wraps the value in a new EnumRecord
		/// before passing it to the RecordSerializer base.
		/// </summary>
		public static ConvertibleBase<q>.ConvertibleInstance FromValue(q value)
		{
			return new ConvertibleBase<q>.ConvertibleInstance(value);
		}

		public class ConvertibleDefault : PayloadReader<EnumRecord<q>>
		{
		}

		public class ConvertibleInstance : RecordSerializer<EnumRecord<q>>
		{
			public ConvertibleInstance(q value) : base(new EnumRecord<q>(value))
			{
			}
		}
	}
}
