/*
 * Replaces chosen characters with escape codes: Encode first turns each "!" into "!0", then the
 * character at index u into "!" plus u+1, and Decode undoes this in reverse order. Example with
 * '"': a!" becomes a!0!1 and back.
 */
using System;

namespace App.Internal
{
	/// <summary>
	/// This class can be used to protect portions of strings.
	/// </summary>
	internal class CharEscaper
	{
		private char[] protectedChars;

		public CharEscaper( params char[] protections )
		{ 
			protectedChars = protections;
		}

		public string Encode( string js )
		{ 
			js = js.Replace( "!" , "!0" );
			for ( int u = 0 ; u < protectedChars.Length ; u ++ )
			{ 
				js = js.Replace( protectedChars[u].ToString() , "!" + (u+1).ToString() );
			}
			return js;
		}

		public string Decode( string jt )
		{ 
			for ( int u = 0 ; u < protectedChars.Length ; u ++ )
			{ 
				jt = jt.Replace( "!" + (u+1).ToString() , protectedChars[u].ToString() );
			}
			jt = jt.Replace( "!0" , "!" );
			return jt;
		}

	}
}
