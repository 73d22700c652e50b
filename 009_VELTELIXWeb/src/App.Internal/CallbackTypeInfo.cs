/*
 * Turns the state of a callback part into a nested script array literal, recursing through each
 * paired node's Previous chain. At each level the first slot holds the previous level's script and
 * the later slots hold serialized state values. Levels with no data collapse to null so the outer
 * level can leave them out.
 */
namespace App.Internal
{
	using System;

	internal class CallbackTypeInfo
	{
		private Type controlType;
		private string hiddenFieldName;

		public CallbackTypeInfo(Type type, string fieldName)
		{
			controlType = type;
			hiddenFieldName = fieldName;
		}

		public Type ControlType
		{
			get
			{
				return controlType;
			}
		}

		public string HiddenFieldName
		{
			get
			{
				return hiddenFieldName;
			}
		}

		/// <summary>
		/// Values that are not providers give an empty string. A provider with nothing to send
		/// still yields "()", because string.Format writes a null argument as empty.
		/// </summary>
		public virtual string FormatParameter(ScriptLibrary library, object value)
		{
			if(!(value is IPartProvider))
			{
				return string.Empty;
			}
			IPartProvider provider = (IPartProvider)value;
			StateNode part = provider.GetPart();
			string script = BuildPartScript(library, part);
			return string.Format("({0})", script);
		}

		private string BuildPartScript(ScriptLibrary library, StateNode node)
		{
			if(node == null)
			{
				return null;
			}
			StateNode previous = null;

			if(node is PairedStateNode)
			{
				previous = ((PairedStateNode)node).Previous;
			}

			bool hasPrevious = previous != null;
			SerializableStateBag state = node.GetState();
			bool hasState = state != null && !state.IsEmpty();
			
			if(!hasPrevious && !hasState)
			{
				return null;
			}

			string result = null;
			string previousScript = string.Empty;

			if(hasPrevious)
			{
				previousScript = BuildPartScript(library, previous);
			}
			
			if(!hasState)
			{
				result = "[" + previousScript + "]";
			}
			else
			{
				object[] values = state.GetValues();
				result = BuildArrayScript(library, values, -state.Offset, previousScript);
			}
			// Results with no data become null, so the outer level's first slot stays empty.
			if(result == "[,]" || result == "[]")
			{
				result = null;
			}

			return result;
		}

		private string BuildArrayScript(ScriptLibrary library, object[] values, int startIndex, string prefix)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			builder.Append('[');

			int length = builder.Length;

			if(prefix != null && prefix != string.Empty)
			{
				builder.Append(prefix);
				length = builder.Length;
			}

			builder.Append(',');
			

			for(int i=startIndex; i<values.Length; i++)
			{
				if(i > startIndex) builder.Append(',');

				string item = ObjectScripter.SerializeValue(library, values[i]);
				if(item != "null" && item != string.Empty)
				{
					builder.Append(item);
					length = builder.Length;
				}
			}
			// Cuts everything after the last non-null item, which removes trailing commas and null
			// slots. With an empty prefix and values {a, null}, the builder holds "[,a," and ends
			// as "[,a]"; with all nulls and no prefix it ends as "[]".
			builder =builder.Remove(length, builder.Length-length);
			builder.Append(']');

			return builder.ToString();
		}
	}
}
