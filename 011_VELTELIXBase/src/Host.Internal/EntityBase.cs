/*
 * Specializes PipeChannel for any Record type with a parameterless constructor. Unlike
 * ConvertibleBase, records are passed to RecordSerializer as they are, without wrapping.
 */
namespace Host.Internal
{
	internal abstract class EntityBase<r> : PipeChannel<r, EntityBase<r>.EntityDefault, EntityBase<r>.EntityInstance> where r : Record, new()
	{
		protected EntityBase(bool listening, string channelName, ValueRange range) : base(listening, channelName, range)
		{
		}

		public class EntityDefault : PayloadReader<r>
		{
		}

		public class EntityInstance : RecordSerializer<r>
		{
			public EntityInstance(r record) : base(record)
			{
			}
		}
	}
}
