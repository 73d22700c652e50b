/*
 * Wraps one string value that cannot be changed after construction.
 */
namespace App.Internal
{
	public class StateToken
	{
		private string value;

		public StateToken(string value)
		{
			this.value = value;
		}

		public string Value
		{
			get
			{
				return value;
			}
		}
	}
}
