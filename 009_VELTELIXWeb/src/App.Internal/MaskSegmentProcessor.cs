/*
 * Splits a text string across the segments of a MaskedEdit and formats single segment values.
 * FillSegments walks the segments from startIndex. Each type-specific matcher consumes its prefix
 * of the ref text and, unless testOnly is set, writes the segment's Text. A testOnly pass runs the
 * same matching without touching any segment; CountChoiceMatches uses it to score each choice by
 * how many later segments would still match. GetSegmentText formats one value by segment type and
 * records its validity through the segment's IToggleable interface. Number segments take their
 * width from the digit count of MaxValue and their separator from
 * MaskEditControl.GetDecimalSeparator.
 */
namespace App.Internal
{
	using System;
	using System.Text;
	using System.Globalization;
	using System.Drawing.Design;
		
	internal class MaskSegmentProcessor
	{
		
		public static void ClearSegment(VELTELIX.Web.MaskedEditSegment segment)
		{
			IToggleable toggle=segment;
			toggle.Toggle();
		}
		
		
		public static void SetSegmentDirty(VELTELIX.Web.MaskedEditSegment segment,bool dirty)
		{
			IToggleable toggle=segment;
			toggle.SetChecked(dirty);
		}
		
		
		public static int FillSegments(VELTELIX.Web.MaskedEditSegmentCollection segments,string text,int startIndex,bool testOnly)
		{
			int matched=0;
			for(int i=startIndex;i<segments.Count;i++)
			{	
				VELTELIX.Web.MaskedEditSegment segment;
				segment=segments[i];
				// On empty text a real pass sets non-literal segments to null, while literal
				// segments keep their fixed text.
				if(text==string.Empty && !testOnly && segment.SegmentType!=VELTELIX.Web.MaskedEditSegmentType.Literal)segment.Text=null;
				
				// Once the text is used up, the remaining segments are neither matched nor
				// counted.
				if(text!=string.Empty)
				{
					bool success=false;
					// In a real pass each segment is toggled before matching and marked dirty only
					// on success; test passes leave segments alone.
					if(!testOnly)ClearSegment(segment);
					
					switch(segment.SegmentType)
					{
						case VELTELIX.Web.MaskedEditSegmentType.Literal:
							success=MatchLiteral(segment,ref text,testOnly);
							break;
						case VELTELIX.Web.MaskedEditSegmentType.Number:
							success=MatchNumber(segment,ref text,testOnly);
							break;
						case VELTELIX.Web.MaskedEditSegmentType.Choice:
							success=MatchChoice(segments,segment,ref text,i+1,testOnly);
							break;
						case VELTELIX.Web.MaskedEditSegmentType.Mask :
							success=MatchMask(segment,ref text,testOnly);
							break;
					}
					if(success)
					{
						if(!testOnly)SetSegmentDirty(segment,true);
						matched++;
					}
				}
			}
			return matched;
		}
		
		private static bool MatchLiteral(VELTELIX.Web.MaskedEditSegment segment,ref string text,bool testOnly)
		{
			string literal;
			literal=segment.Text;
			// The literal must be an exact prefix of the text, and an empty literal never matches.
			if(StringHelpers.IsNonEmpty(literal) && text.StartsWith(literal))
			{
				text=text.Substring(literal.Length);
				return true;
			}
			return false;
		}
		
		private static int CountDigits(long value)
		{
			int count=0;
			// Zero or negative values give 0 digits; 999 gives 3 and 1000 gives 4.
			while(value>0)
			{
				count++;value/=10;
			}
			return count;
		}
		
		private static bool MatchNumber(VELTELIX.Web.MaskedEditSegment segment,ref string text,bool testOnly)
		{
			// Width comes from MaxValue truncated to long, so MaxValue 255 allows three integer
			// characters.
			int digits=CountDigits((long)segment.MaxValue);
			int decimals=segment.Decimals;
			string value=null;
			if(decimals==0)
			{
				// Without decimals, up to digits characters are taken whatever they are;
				// FormatNumber later turns non-digits into '0'.
				if(digits>text.Length)digits=text.Length;
				value=text.Substring(0,digits);
				text=text.Substring(digits);
			}
			else
			{
				char separator=MaskEditControl.GetDecimalSeparator();
				int position=text.IndexOf(separator);
				// Example with separator '.', digits 3 and decimals 2: text "12.345-x" gives
				// integer "12" and fraction "34", so value is "12.34" and text continues at "5-x".
				string integerPart=(position>=0?text.Substring(0,position):text);
				string fraction=(position>=0?text.Substring(position+1):string.Empty);
				if(digits>integerPart.Length) digits=integerPart.Length;
				if(fraction.Length>decimals)fraction=fraction.Substring(0,decimals);
				value=integerPart.Substring(0,digits)+separator.ToString()+fraction;
				if(position>=0)
				{
					text=text.Substring(digits+1+fraction.Length);
				}
				else
				{
					text=text.Substring(digits);
				}
			}
			if(!testOnly)
			{
				bool valid;
				value=FormatNumber(segment,value,out valid);	
				segment.Text=value;
			}
			// Always reports success, so a number segment counts as matched in FillSegments and in
			// choice scoring whatever its content.
			return true;
		}
		
		private static string FormatNumber(VELTELIX.Web.MaskedEditSegment segment,string text,out bool valid)
		{
			int digits=CountDigits((long)segment.MaxValue);
			if(!StringHelpers.IsNonEmpty(text))
			{
				// Empty input gives a blank field digits wide, which is valid only for an optional
				// segment.
				valid=!segment.IsRequired;
				return new string(' ',digits);
			}
			text=text.Trim();
			char separator=MaskEditControl.GetDecimalSeparator();
			int position=text.IndexOf(separator);
			string fraction=null;
			if(position>=0)
			{
				fraction=text.Substring(position+1);
				text=text.Substring(0,position);
			}
			
			System.Text.StringBuilder buffer=new StringBuilder();
			valid=!segment.IsRequired || text!=string.Empty;
			// Up to digits characters are kept. Non-digits become '0', and only a space keeps the
			// value valid. The result is then left-padded: with MaxValue 999, "7" gives "  7" and
			// "1a" gives " 10" (invalid).
			for(int i=0;i<text.Length;i++)
			{
				char ch;
				ch=text[i];
				if(char.IsDigit(ch))
				{
					buffer.Append(ch);
				}
				else
				{
					buffer.Append('0');
					if(ch!=' ')valid=false;
				}
				if(--digits<=0)
				{
					break;
				}
			}
			if(digits>0)buffer.Insert(0," ",digits);
			text=buffer.ToString();
			int decimals;
			decimals=segment.Decimals;
			if(decimals>0)
			{
				if(fraction==null)
				{
					fraction=string.Empty;	
				}
				// The fraction is padded with zeros and cut to exactly decimals characters, so
				// with decimals 2 the fraction "5" becomes "50".
				while(fraction.Length<decimals)
				{
					fraction+="0";
				}
				fraction=fraction.Substring(0,decimals);
				text+=separator.ToString()+fraction;
			}
			try
			{
				string trimmed=text.Trim();
				// The check runs only if the value is still valid. Zero is accepted only for an
				// optional segment, any other number must lie within MinValue..MaxValue, and a
				// parse failure makes the value invalid.
				double number=trimmed==string.Empty?0:double.Parse(trimmed.Replace(separator,'.'),System.Globalization.CultureInfo.InvariantCulture);
				if(valid)
				{
					if(number==0)
					{
						valid=!segment.IsRequired;
					}
					else
					{
						valid=number>=segment.MinValue && number<=segment.MaxValue;
					}
				}
			}
			catch
			{
				valid=false;
			}
			return text;
		}
		
		private static bool MatchChoice(VELTELIX.Web.MaskedEditSegmentCollection segments,VELTELIX.Web.MaskedEditSegment segment,ref string text,int startIndex,bool testOnly)
		{
			// With no choices configured the segment matches without consuming any text.
			if(!StringHelpers.IsNonEmpty(segment.Choices))return true;
			
			int bestIndex=-1;
			// bestScore starts at 0, so only a choice that prefixes the text can win, and with the
			// strict comparison the first of equal scores wins.
			int bestScore=0;
			
			string[] choices=segment.Choices.Split('|');
			for(int i=0;i<choices.Length;i++)
			{
				int score;
				// The score is 1 plus the number of later segments that match the remaining text
				// in test mode. This prefers the choice that lets the rest of the input parse
				// best.
				score=CountChoiceMatches(segments,text,choices[i],startIndex);
				if(score>bestScore)
				{
					bestScore=score;
					bestIndex=i;
				}
			}
			
			if(bestIndex>=0)
			{
				string choice=choices[bestIndex];
				text=text.Substring(choice.Length);
				if(!testOnly)
				{
					segment.Text=choice;
				}
				return true;
			}
			
			// An optional segment also accepts a run of spaces exactly as wide as the longest
			// choice.
			if(!segment.IsRequired)
			{
				int maxLength=0;
				for(int i=0;i<choices.Length;i++)
				{
					if(choices[i].Length>maxLength)maxLength=choices[i].Length;
				}
				if(text.Length>=maxLength)
				{
					string blank;
					blank=text.Substring(0,maxLength);
					if(blank==new string(' ',maxLength))
					{
						if(!testOnly)
						{
							segment.Text=blank;
						}
						text=text.Substring(maxLength);
						return true;
					}
				}
			}
			
			return false;
		}
		
		private static int CountChoiceMatches(VELTELIX.Web.MaskedEditSegmentCollection segments,string text,string choice,int startIndex)
		{
			// A choice that is not a prefix scores 0 and is never chosen.
			if(!text.StartsWith(choice))return 0;
			text=text.Substring(choice.Length);
			int matched=FillSegments(segments,text,startIndex,true);
			matched++;
			return matched;
		}
		
		private static bool MatchMask(VELTELIX.Web.MaskedEditSegment segment,ref string text,bool testOnly)
		{
			string result;
			bool complete;
			if(MatchMask(segment.Mask,ref text,out result,out complete))
			{
				if(!testOnly)
				{
					segment.Text=result;			
				}
				// A mask segment counts as matched only if the pattern matched and every required
				// position was filled.
				return complete;
			}
			
			return false;
		}
		
		private static bool MatchMask(string mask,ref string text,out string result,out bool complete)
		{
			result=null;
			complete=false;
			// An empty mask reports a match with complete false and result null, so the
			// segment-level MatchMask returns false for it.
			if(!StringHelpers.IsNonEmpty(mask))return true;
			
			MaskPatternMatcher matcher;
			matcher=new MaskPatternMatcher(mask);
			if(matcher.ParseInput(ref text,out complete))
			{
				result=matcher.Result;
				return true;
			}
			
			return false;
		}
		
		
		public static string GetSegmentText(VELTELIX.Web.MaskedEditSegment segment,string text)
		{
			// The segment is toggled first, then its validity is stored with SetSegmentDirty after
			// formatting.
			ClearSegment(segment);
			string result=null;
			bool valid=false;
			switch(segment.SegmentType)
			{
				case VELTELIX.Web.MaskedEditSegmentType.Literal:
					valid=true;
					result=text; //text for literal text segment
					break;
				case VELTELIX.Web.MaskedEditSegmentType.Number:
					result=FormatNumber(segment,text,out valid);
					break;
				case VELTELIX.Web.MaskedEditSegmentType.Choice:
					result=FormatChoice(segment,text,out valid);
					break;
				case VELTELIX.Web.MaskedEditSegmentType.Mask :
					result=FormatMask(segment,text,out valid);
					break;
			}
			SetSegmentDirty(segment,valid);
			return result;
		}
		
		private static string FormatChoice(VELTELIX.Web.MaskedEditSegment segment,string text,out bool valid)
		{
			valid=false;
			string choices=segment.Choices;
			if(!StringHelpers.IsNonEmpty(choices))
			{
				valid=true;
			}
			else
			{
				int maxLength=0;
				string[] items=choices.Split('|');
				// Matching compares trimmed text and pads to the longest choice: with
				// "AM|PM|Noon", "PM" becomes "PM  ". Unmatched text yields a blank field that is
				// valid only as an all-space optional value.
				if(text==null)text=string.Empty;
				for(int i=0;i<items.Length;i++)
				{
					if(items[i].Length>maxLength)maxLength=items[i].Length;
				}
				
				for(int i=0;i<items.Length;i++)
				{
					if(StringHelpers.IsNonEmpty(items[i]))
					{
						if(text.Trim()==items[i].Trim())
						{
							valid=true;
							if(text.Length<maxLength)text+=new string(' ',maxLength-text.Length);
							return text;
						}			
					}
				}
				
				if(!segment.IsRequired && text.Length>=maxLength)
				{
					choices=text.Substring(0,maxLength);
					if(choices==new string(' ',maxLength))
					{
						valid=true;
						return choices;	
					}
				}
				return new string(' ',maxLength);
			}
			return string.Empty;
		}
		
		private static string FormatMask(VELTELIX.Web.MaskedEditSegment segment,string text,out bool valid)
		{
			string result;
			valid=MatchMask(segment.Mask,ref text,out result,out bool complete);
			// A required mask segment is valid only when all its required positions are filled; an
			// optional one needs only a pattern match.
			if(segment.IsRequired)valid=complete;
			return result;
		}
		
	}
}
