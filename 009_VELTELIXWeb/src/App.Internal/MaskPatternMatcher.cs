/*
 * Compiles a mask string into one pattern character and kind per output position, then matches
 * input against it one position at a time. MaskPattern parses the mask once. A leading '-' sets
 * the negated flag, a backslash makes the next character a fixed literal, and '<', '>' and '|'
 * switch the case mode for the positions that follow without taking a position themselves.
 * MaskPatternMatcher.ParseInput checks each position with MatchChar, builds Result at the full
 * pattern width, and cuts the consumed prefix off the ref input so the caller can hand the rest to
 * the next segment.
 */
namespace App.Internal
{
	using System;
	using System.Text;
	using System.Drawing.Design;
	
	internal class MaskPatternMatcher
	{
		private MaskPattern pattern;
		private string result;
		public MaskPatternMatcher(string mask)
		{
			pattern=new MaskPattern(mask);
		}
		
		
		public bool ParseInput(ref string input,out bool complete)
		{
			bool matched=true;
			complete=true;
			System.Text.StringBuilder buffer=new StringBuilder();
			if(input==null)input=string.Empty;
			int length=input.Length;
			// A negated pattern right-aligns short input, so mask "-000" with input "7" becomes "
			// 7". The two leading spaces still match '0' but make complete false.
			if(pattern.IsNegated && length<pattern.OutputLength)
			{
				input=new string(' ',pattern.OutputLength-length)+input;
				length=input.Length;
			}
			for(int i=0;i<pattern.OutputLength;i++)
			{
				// Positions past the end of the input are tested as spaces, so short input can
				// match optional positions.
				char ch=i<length?input[i]:' ';
				bool charComplete;
				if(pattern.MatchChar(i,ref ch,out charComplete))
				{
					buffer.Append(ch);
					if(!charComplete)complete=false;
				}
				else
				{
					// A failed position still writes a space, so Result always has OutputLength
					// characters.
					buffer.Append(' ');
					matched=false;
				}
			}
			// Exactly OutputLength characters are consumed; anything longer is left in input for
			// the caller.
			if(input.Length>pattern.OutputLength)
			{
				input=input.Substring(pattern.OutputLength);
			}
			else
			{
				input=string.Empty;	
			}
			result=buffer.ToString();
			return matched;
		}
		
		
		public string Result
		{
			get
			{
				return result;
			}
		}
	}
	
	
	internal class MaskPattern
	{
		private char[] chars;
		private ByteState[] kinds;
		private bool negated;
		private int length;
		
		
		public MaskPattern(string mask)
		{
			length=0;
			
			if(mask.Length>0 && mask[0]=='-')
			{
				negated=true;
				mask=mask.Substring(1);
			}
			
			// Both arrays are sized to the whole mask, but only the first length entries are
			// filled, because directives and escape backslashes take no slot.
			chars=new char[mask.Length];
			kinds=new ByteState[mask.Length];
			ByteState kind;
			kind=ByteState.None;
			
			for(int i=0;i<mask.Length;i++)
			{
				char ch;
				ch=mask[i];
				if(ch=='\\')
				{
					// A lone backslash at the end of the mask is dropped.
					if(i<mask.Length-1)
					{
						i++;
						chars[length]=mask[i];
						// Value3 marks an escaped literal, which MatchChar always emits unchanged.
						kinds[length]=ByteState.Value3;
						length++;
					}
				}
				else
				{
					if(ch=='<')
					{
						kind=ByteState.Value2;
						continue;
					}
					if(ch=='>')
					{
						kind=ByteState.Value1;
						continue;
					}
					if(ch=='|')
					{
						kind=ByteState.None;
						continue;
					}
					chars[length]=ch;
					kinds[length]=kind;
					length++;
				}
			}
		}
		
		public bool IsNegated
		{
			get
			{
				return negated;
			}
		}
		
		public int OutputLength
		{
			get
			{
				return length;
			}
		}
		
		public char GetChar(int index)
		{
			return chars[index];
		}
		
		public ByteState GetKind(int index)
		{
			return kinds[index];
		}
		
		/// <summary>
		/// Case is converted only on a successful match: Value1 (set by '&gt;') gives upper case
		/// and Value2 (set by '&lt;') gives lower case.
		/// </summary>
		private bool ApplyCase(bool matched,ref char ch,ByteState kind)
		{
			if(matched)
			{
				if(kind==ByteState.Value1)
				{
					ch=Char.ToUpper(ch);
				}
				else if(kind==ByteState.Value2)
				{
					ch=Char.ToLower(ch);
				}
			}
			return matched;	
		}
		
		public bool MatchChar(int index,ref char ch,out bool complete)
		{	
			complete=true;
			ByteState kind;
			kind=kinds[index];
			if(kind==ByteState.Value3)
			{
				ch=chars[index];
				return true;
			}
			char maskChar;
			maskChar=chars[index];
			// At required positions '0', 'L' and 'A', a space counts as an unfilled placeholder.
			// The position matches, but the whole input is marked incomplete.
			if(ch==' ')
			{
				switch(maskChar)
				{
					case '0':
					case 'L':
					case 'A':
						complete=false;
						return true;	
					default:
						break;
				}
			}
			
			switch(maskChar)
			{
				case '0':
					return Char.IsDigit(ch);
				case '9':
					return Char.IsDigit(ch) || ch==' ';
				case '#':
					return Char.IsDigit(ch) || ch==' ' || ch=='+' || ch=='-';
				case 'L':
					return ApplyCase(Char.IsLetter(ch),ref ch,kind);
				case '?':
					return ApplyCase(Char.IsLetter(ch) || ch==' ',ref ch,kind);
				case 'A':
					return ApplyCase(Char.IsLetterOrDigit(ch),ref ch,kind);
				case 'a':
					return ApplyCase(Char.IsLetterOrDigit(ch) || ch==' ',ref ch,kind);
				// Any other mask character is a literal. It replaces the input character and
				// always matches.
				default:
					ch=chars[index];
					return true;
			}
		}
	}
}
