/*
 * Holds a script resource's name and bytes for subclasses to fill; the static instances table is
 * shared by every subclass.
 */
using System.Collections;

namespace App.Internal
{
	internal abstract class ScriptResourceBase : SerializedStateBase
	{
		protected string resourceName;
		protected byte[] resourceBytes;

		protected static Hashtable instances = new Hashtable();

		public string ResourceName
		{
			get
			{
				return resourceName;
			}
		}

		public byte[] ResourceBytes
		{
			get
			{
				return resourceBytes;
			}
		}
	}
}
