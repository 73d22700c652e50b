using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// Represents a choice masked edit segment.
    /// </summary>
    [Obfuscation( Feature = "rename", Exclude = true, ApplyToMembers = false )]
    public class ChoiceMaskedEditSegment : MaskedEditSegment
    {
        /// <summary>
        /// Gets the segment type.
        /// </summary>
        /// <value>The segment type.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]        
        public override MaskedEditSegmentType SegmentType {
            get { return MaskedEditSegmentType.Choice; }
        }
                
        /// <summary>
        /// Identifies the Choices dependency property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty ChoicesProperty;

        static ChoiceMaskedEditSegment()
        {
            ChoicesProperty = DependencyProperty.Register(
                                "Choices",
                                typeof( string ),
                                typeof( ChoiceMaskedEditSegment ),
                                new FrameworkPropertyMetadata( null,
                                                               ( d, e ) =>
                                                               {
                                                                   ChoiceMaskedEditSegment segment = (ChoiceMaskedEditSegment)d;
                                                                   segment.OnChoicesChanged( (string)e.NewValue );
                                                                   segment.CoerceValue( MaskedEditSegment.ValueProperty );
                                                               } ) );

            MaskedEditSegment.ValueProperty.OverrideMetadata( typeof( ChoiceMaskedEditSegment ),
                new FrameworkPropertyMetadata( null, null, ( d, o ) =>
                {
                    ChoiceMaskedEditSegment segment = (ChoiceMaskedEditSegment)d;

                    if ( o == null )
                        return null;

                    try
                    {
                        int nIndex = Convert.ToInt16( o, CultureInfo.InvariantCulture );
                        if ( nIndex < 0 || nIndex >= segment.m_aChoices.Length )
                            return null;

                        return nIndex;
                    }
                    catch
                    {
                        return null;
                    }
                } ) );
        }

        /// <summary>
        /// Gets or sets the available choices, separated by '|'.
        /// </summary>        
        /// <value>The choices.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public string Choices
        {
            get { return (string)GetValue( ChoicesProperty ); }
            set { SetValue( ChoicesProperty, value ); }
        }

        private void OnChoicesChanged( string szChoices )
        {
            m_nMaxChoiceLength = 0;
            if( szChoices == null )
            {
                m_aChoices = new string[0];
                m_nSelectedIndex = -1;
            }
            else
            {
                string szOldSelectedChoice = null;
                if ( m_aChoices != null && m_nSelectedIndex >= 0 )
                    szOldSelectedChoice = m_aChoices[m_nSelectedIndex];

                List<string> arr = new List<string>();

                string[] aChoices = szChoices.Split( new char[] {'|'} );
                foreach ( string szChoice in aChoices )
                {
                    string sz = szChoice.Trim();
                    if ( sz != string.Empty )
                    {
                        if ( sz.Length > m_nMaxChoiceLength )
                            m_nMaxChoiceLength = sz.Length;

                        arr.Add( sz );
                    }
                }

                m_aChoices = arr.ToArray();
                m_nSelectedIndex = IndexOfChoice( szOldSelectedChoice );
            }

            this.IsEmpty = m_nSelectedIndex < 0;
            RefreshEditor();
        }

        /// <summary>
        /// Converts the supplied input string to a segment's value.
        /// </summary>
        /// <param name="text">The text to convert.</param>
        /// <returns>The converted value.</returns>
        protected override object TextToValue( string text )
        {
            int nIndex = IndexOfChoice( text, true );
            if ( nIndex < 0 )
                return null;

            return nIndex;
        }

        /// <summary>
        /// Converts the segment value to its string representation.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted string.</returns>
        protected override string ValueToText( object value )
        {
            if ( value == null )
                return null;

            int nIndex = (int)value;
            if ( nIndex < 0 || nIndex >= m_aChoices.Length )
                return null;

            return m_aChoices[nIndex];
        }

        /// <summary>
        /// Try to match the supplied text with a string, and remove it from the string when it matches.
        /// It is ok if the supplied text has more characters for extra precise matching.
        /// </summary>        
        /// <param name="text">The text to match.</param>
        /// <returns>The matched text, or null value if matched nothing.</returns>
        protected override string TryMatchText( ref string text )
        {
            if ( string.IsNullOrEmpty( text ) )
                return null;

            foreach ( string choice in m_aChoices )
            {                
                if ( text.StartsWith( choice, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    text = text.Substring( choice.Length );
                    return choice;
                }
            }

            return null;
        }

        /// <summary>
        /// Called when this segment's value is about to be set.
        /// </summary>
        /// <param name="value">The value to set.</param>
        protected override void OnSetValue( object value )
        {
            if ( value == null )
            {
                m_nSelectedIndex = -1;
            }
            else
            {
                int nIndex = (int)value;
                if ( nIndex >= 0 && nIndex < m_aChoices.Length )
                    m_nSelectedIndex = nIndex;
                else
                    m_nSelectedIndex = -1;
            }

            this.IsEmpty = m_nSelectedIndex < 0;
        }

        /// <summary>
        /// Gets the segment's editor value.
        /// </summary>
        /// <returns>The editor value.</returns>
        protected override object GetEditorValue()
        {
            if ( m_nSelectedIndex < 0 )
                return null;

            return m_nSelectedIndex;
        }

        /// <summary>
        /// Gets the editor width.
        /// </summary>
        /// <returns>The editor width.</returns>
        protected override double GetEditorWidth()
        {            
            double szLongest = 0;

            for ( int i = 0; i < m_aChoices.Length; i++ )
            {
                string s = m_aChoices[i];
                double w = GetTextWidth( s );

                if ( w > szLongest )
                    szLongest = w;
            }

            return DoubleComparer.AreEqual( szLongest, 0 ) ? GetTextWidth( new string( PromptChar, 5 ) ) : szLongest;
        }

        /// <summary>
        /// Gets the default editor text.
        /// </summary>
        /// <param name="nDefCaretIndex">Index of the caret.</param>
        /// <returns>The editor text.</returns>
        protected override string GetEditorText( ref int nDefCaretIndex )
        {
            nDefCaretIndex = 0;

            if ( m_nSelectedIndex >= 0 )
                return m_aChoices[m_nSelectedIndex];
            return string.Empty;
        }

        /// <summary>
        /// Gets the maximum editor length.
        /// </summary>
        /// <returns>The maximum length.</returns>
        protected override int GetMaxEditorLength()
        {
            if ( m_nMaxChoiceLength == 0 )
                return 5;

            return m_nMaxChoiceLength;
        }
        
        /// <summary>
        /// Gets the index of the choice, or -1 if not found.
        /// </summary>
        /// <param name="szChoice">The choice string.</param>
        /// <param name="bExactMatch">if <c>true</c> do an exact match.</param>
        /// <returns>The index.</returns>
        private int IndexOfChoice( string szChoice, bool bExactMatch )
        {
            if ( string.IsNullOrEmpty( szChoice ) )
                return -1;

            for ( int i = 0; i < m_aChoices.Length; i++ )
            {
                if ( bExactMatch )
                {
                    if ( string.Compare( szChoice, m_aChoices[i], StringComparison.InvariantCultureIgnoreCase ) == 0 )
                        return i;
                }
                else if ( m_aChoices[i].StartsWith( szChoice, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the index of the choice, or -1 if not found.
        /// </summary>
        /// <param name="szChoice">The choice string.</param>
        /// <returns>The index.</returns>
        private int IndexOfChoice( string szChoice )
        {
            return IndexOfChoice( szChoice, false );
        }

        /// <summary>
        /// Called when when down key is pressed.
        /// </summary>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override void OnDown( int caretIndex )
        {
            if ( m_aChoices.Length == 0 )
                return;

            m_nSelectedIndex--;

            if ( m_nSelectedIndex < 0 )
                m_nSelectedIndex = m_aChoices.Length - 1;

            UpdateValueFromEditor();
            RefreshEditor();
        }

        /// <summary>
        /// Called when when up key is pressed.
        /// </summary>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override void OnUp( int caretIndex )
        {
            if ( m_aChoices.Length == 0 )
                return;

            m_nSelectedIndex++;
            if ( m_nSelectedIndex >= m_aChoices.Length )
                m_nSelectedIndex = 0;

            UpdateValueFromEditor();
            RefreshEditor();
        }

        /// <summary>
        /// Called when when back-back key is pressed.
        /// </summary>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override bool OnBack( int caretIndex )
        {
            if ( m_nSelectedIndex < 0 )
                return false;

            Insert( '\b', caretIndex );
            return true;
        }

        /// <summary>
        /// Called when when clear key is pressed.
        /// </summary>        
        protected override void OnClear()
        {
            m_nSelectedIndex = -1;
            UpdateValueFromEditor();
            RefreshEditor();
            this.IsEmpty = m_nSelectedIndex < 0;
        }

        /// <summary>
        /// Called when a character is about to be inserted.
        /// </summary>
        /// <param name="ch">The character.</param>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override void OnInsert( char ch, int caretIndex )
        {
            Insert( ch, caretIndex );
        }

        /// <summary>
        /// Gets whether this segment's value is valid.
        /// </summary>
        /// <returns>True if valid; false otherwise.</returns>        
        protected override bool GetIsValid()
        {
            return !IsRequired || m_nSelectedIndex >= 0;
        }

        /// <summary>
        /// Called when the segment is mutating.
        /// </summary>
        /// <param name="ch">The character to insert, or backspace.</param>
        /// <param name="nCaretIndex">Index of the caret.</param>
        private void Insert( char ch, int nCaretIndex )
        {
            string szToMatch = string.Empty;
            if ( m_nSelectedIndex >= 0 )
                szToMatch = m_aChoices[m_nSelectedIndex];
            
            if ( nCaretIndex <= szToMatch.Length - 1 )            
                szToMatch = szToMatch.Substring( 0, nCaretIndex );  

            if ( ch == '\b' )
                //backspace
            {
                if ( szToMatch.Length > 0 )
                    szToMatch = szToMatch.Substring( 0, szToMatch.Length - 1 );
            }
            else
            {
                szToMatch += ch;
            }

            int nMatchedIndex = IndexOfChoice( szToMatch );
            if ( nMatchedIndex >= 0 )
            {
                m_nSelectedIndex = nMatchedIndex;
                UpdateValueFromEditor();                
                RefreshEditor( szToMatch.Length );                
                this.IsEmpty = m_nSelectedIndex < 0;
            }
            else 
                if( nCaretIndex > 0 )
                //if mutate failed, move back the caret position to see if it succeeds.
                RefreshEditor( nCaretIndex - 1 );
        }

        private int m_nSelectedIndex = -1;
        private string[] m_aChoices = new string[0];
        private int m_nMaxChoiceLength;
    }

    /// <summary>
    /// Represents a mask or regex pattern masked segment. It holds the string for its value. 
    /// </summary>    
    [Obfuscation( Feature = "rename", Exclude = true, ApplyToMembers = false )]
    public abstract class PatternMaskedEditSegment : MaskedEditSegment
    {
        /// <summary>
        /// Protected constructor.
        /// </summary>
        protected PatternMaskedEditSegment()
        {            
        }

        /// <summary>
        /// Gets the editor value.
        /// </summary>
        /// <returns>The editor value.</returns>
        protected override object GetEditorValue()
        {
            if( m_szText == string.Empty )
                return null;

            return TrimPromptChar( m_szText );
        }

        /// <summary>
        /// Called when this segment's value is about to be set.
        /// </summary>
        /// <param name="value">The value to set.</param>
        protected override void OnSetValue( object value )
        {
            string szText = value as string;
            m_szText = TryMatchText( ref szText ) ?? string.Empty;
        }

        /// <summary>
        /// Trims the prompt char from the two ends of the supplied string.
        /// </summary>
        /// <param name="s">The supplied string.</param>
        protected string TrimPromptChar( string s )
        {
            char promptChar = PromptChar;
            s = s.TrimEnd( promptChar );
            s = s.Replace( promptChar, ' ' );
            return s;
        }

        /// <summary>
        /// Gets the editor width.
        /// </summary>
        /// <returns>The width.</returns>
        protected override double GetEditorWidth()
        {
            return GetTextWidth( "W" ) * GetMaxEditorLength();
        }

        /// <summary>
        /// Gets the editor text.
        /// </summary>
        /// <param name="nDefCaretIndex">Index of the default caret.</param>
        /// <returns>The text</returns>
        protected override string GetEditorText( ref int nDefCaretIndex )
        {
            nDefCaretIndex = 0;
            return m_szText;
        }

        /// <summary>
        /// Called when the segment's value should be cleared.
        /// </summary>        
        protected override void OnClear()
        {
            m_szText = string.Empty;
            UpdateValueFromEditor();
            RefreshEditor();
        }

        /// <summary>
        /// Called when the segment's text content is updated (maybe through editing).
        /// </summary>
        /// <param name="s">The updated text.</param>
        /// <param name="caretIndex">Index of the editing caret after text update.</param>
        protected void UpdateText( string s, int caretIndex )
        {            
            m_szText = s;
            if ( caretIndex > s.Length )            
                caretIndex = s.Length;                            
            UpdateValueFromEditor();
            RefreshEditor( caretIndex );                
            this.IsEmpty = string.IsNullOrEmpty( m_szText );
        }       

        /// <summary>
        /// Backing field for the Text.
        /// </summary>        
        protected string m_szText = string.Empty;
    }

    /// <summary>
    /// Represents a mask masked segment. It holds the string for its value. 
    /// </summary>    
    [Obfuscation( Feature = "rename", Exclude = true, ApplyToMembers = false )]
    public class MaskMaskedEditSegment : PatternMaskedEditSegment
    {
        private MaskEditor m_maskEditor;

        /// <summary>        
        /// Identifies the Mask dependency property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MaskProperty;

        static MaskMaskedEditSegment()
        {
            MaskProperty = DependencyProperty.Register(
                                "Mask",
                                typeof( string ),
                                typeof( MaskMaskedEditSegment ),
                                new FrameworkPropertyMetadata( null,
                                                               ( d, e ) =>
                                                                {
                                                                    MaskMaskedEditSegment segment = (MaskMaskedEditSegment)d;
                                                                    if ( e.NewValue != null )
                                                                        segment.m_maskEditor = new MaskEditor( segment );
                                                                    else
                                                                        segment.m_maskEditor = null;
                                                                    segment.OnClear();
                                                                } ) );

            MaskedEditSegment.ValueProperty.OverrideMetadata( typeof( MaskMaskedEditSegment ),
                new FrameworkPropertyMetadata( null, null, ( d, o ) =>
                {
                    MaskMaskedEditSegment segment = (MaskMaskedEditSegment)d;

                    if ( o == null )
                        return null;

                    try
                    {
                        string s = Convert.ToString( o, CultureInfo.InvariantCulture );
                        return segment.TrimPromptChar( segment.FixMutatedText( s ) );
                    }
                    catch
                    {
                        return null;
                    }
                } ) );
        }

        private enum MaskFlag : byte
        {
            Normal = 0,
            UpperCase = 1,
            LowerCase = 2,
            Literal = 3
        }

        /// <summary>
        /// Represents a mask editor class that applies the underlying mask.
        /// </summary>
        private class MaskEditor
        {
            private MaskMaskedEditSegment m_segment;
            private MaskDefinition m_pattern;
            private string m_szText;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="edit">The edit.</param>
            public MaskEditor( MaskMaskedEditSegment edit )
            {
                m_segment = edit;
                m_pattern = new MaskDefinition( edit.Mask );
            }

            /// <summary>
            /// Gets the length of the max.
            /// </summary>
            /// <returns>The length of the max</returns>
            public int GetMaxLength()
            {
                return m_pattern.Length;
            }

            /// <summary>
            /// Applies the mask to the specified text.
            /// </summary>
            /// <param name="bIsValid">Indicate the resultant text is valid.</param>
            public void Format( ref string text, out bool bIsValid )
            {
                bIsValid = true;

                StringBuilder sb = new StringBuilder();
                char promptChar = m_segment.PromptChar;

                if ( text == null )
                    text = string.Empty;

                int nLastValidTextIndex = -1;

                for ( int i = 0; i < m_pattern.Length; i++ )
                {
                    char oldChar = i < text.Length ? text[i] : promptChar;
                    if ( oldChar == ' ' )
                         oldChar = promptChar;

                    char ch = oldChar;
                    
                    bool bCharValid;
                    bool bAccepted = m_pattern.TryFormatChar( i, ref ch, out bCharValid );
                    bIsValid = bIsValid && bCharValid;
                    if ( bAccepted )
                    {
                        if ( i >= nLastValidTextIndex )
                            nLastValidTextIndex = i;

                        sb.Append( ch );
                    }
                    else
                    {
                        sb.Append( promptChar );
                    }
                }

                m_szText = sb.ToString();

                if ( nLastValidTextIndex < text.Length -1 )
                    text = text.Substring( nLastValidTextIndex + 1 ); //cut off the rest of the characters
                else
                    text = string.Empty;
            }

            public int FindNextEditable( int nCaretIndex )
            {
                for ( int i = nCaretIndex; i < m_pattern.Length; i++ )
                {
                    if ( m_pattern.IsEditable( i ) )
                        return i;
                }

                return -1;
            }

            public void Format( string szText, out bool bIsValid )
            {
                Format( ref szText, out bIsValid );
            }

            public void Format( string szText )
            {
                bool b;
                Format( szText, out b );
            }

            /// <summary>
            /// Gets the formatted text.
            /// </summary>
            public string Result
            {
                get { return m_szText; }
            }
        }
        
        /// <summary>
        /// Represents the mask pattern.
        /// </summary>
        private class MaskDefinition
        {
            private char[] m_aText;
            private MaskFlag[] m_aFlags;
            private int m_nTextLength = 0;

            /// <summary>
            /// Constructor.
            /// </summary>            
            public MaskDefinition( string szMask )
            {
                m_nTextLength = 0;

                m_aText = new char[szMask.Length];
                m_aFlags = new MaskFlag[szMask.Length];

                MaskFlag flag = MaskFlag.Normal;

                for ( int i = 0; i < szMask.Length; i++ )
                {
                    char ch = szMask[i];

                    if ( ch == '\\' )
                    {
                        if ( i < szMask.Length - 1 )
                        {
                            i++;

                            m_aText[m_nTextLength] = szMask[i];
                            m_aFlags[m_nTextLength] = MaskFlag.Literal;
                            m_nTextLength++;
                        }
                    }
                    else //not escaped
                    {
                        if ( ch == '<' )
                        {
                            flag = MaskFlag.LowerCase;
                            continue;
                        }
                        else if ( ch == '>' )
                        {
                            flag = MaskFlag.UpperCase;
                            continue;
                        }
                        else if( ch == '|' )
                        {
                            flag = MaskFlag.Normal;
                            continue;
                        }

                        m_aText[m_nTextLength] = ch;
                        m_aFlags[m_nTextLength] = flag;
                        m_nTextLength++;
                    }
                }
            }

            /// <summary>
            /// Gets the length of the text (without mask flag characters).
            /// </summary>            
            /// <value>The length of the text.</value>
            public int Length
            {
                get { return m_nTextLength; }
            }

            /// <summary>
            /// Gets the char at the specified index.
            /// </summary>            
            /// <returns>The character.</returns>
            public char GetChar( int nIndex )
            {
                return m_aText[nIndex];
            }

            /// <summary>
            /// Gets the case flag at the specified index.
            /// </summary>            
            /// <returns>The flag.</returns>
            public MaskFlag GetFlag( int nIndex )
            {
                return m_aFlags[nIndex];
            }

            /// <summary>
            /// Processes the character at the specified mask position.
            /// </summary>            
            /// <param name="ch">The character.</param>
            /// <param name="bValid">Return value indicating whether the character is valid at the cursor position.</param>
            /// <returns>Whether the character is accepted at the specified cursor position (was validated).</returns>
            public bool TryFormatChar( int nMaskCaretIndex, ref char ch, out bool bValid )
            {
                bValid = true;

                MaskFlag flag = m_aFlags[nMaskCaretIndex];
                
                if ( flag == MaskFlag.Literal )
                {
                    ch = m_aText[nMaskCaretIndex];
                    return true;
                }

                char maskChar = m_aText[nMaskCaretIndex];

                if ( ch == ' ' )
                {
                    switch ( maskChar )
                    {
                        case '0':
                        case 'L':
                        case 'A':
                            bValid = false;
                            return true;
                    }

                    //nothing need be done for CaseFlag
                }
                
                bool bResult = IsValidInput( maskChar, ref ch, flag, nMaskCaretIndex );
                if( !bResult )
                    bValid = false;
                return bResult;
            }

            private bool IsValidInput( char maskChar, ref char ch, MaskFlag flag, int nMaskCaretIndex )
            {
                switch ( maskChar )
                {
                    case '0':
                        return char.IsDigit( ch );
                    case '9':
                        return char.IsDigit( ch ) || ch == ' ';
                    case '#':
                        return char.IsDigit( ch ) || ch == ' ' || ch == '+' || ch == '-';
                    case 'L':
                        return IsValidAlphaInput( char.IsLetter( ch ), ref ch, flag );
                    case '?':
                        return IsValidAlphaInput( char.IsLetter( ch ) || ch == ' ', ref ch, flag );
                    case 'A':
                        return IsValidAlphaInput( char.IsLetterOrDigit( ch ), ref ch, flag );
                    case 'a':
                        return IsValidAlphaInput( char.IsLetterOrDigit( ch ) || ch == ' ', ref ch, flag );
                    default:
                        ch = m_aText[nMaskCaretIndex];
                        return true;
                }
            }
            
            /// <summary>
            /// Determines whether the character at the specified position is a place holder character.
            /// </summary>            
            public bool IsEditable( int nMaskCaretIndex )
            {
                char ch = m_aText[nMaskCaretIndex];
                switch ( ch )
                {
                    case '0':
                    case '9':
                    case '#':
                    case 'L':
                    case '?':
                    case 'A':
                    case 'a':
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Determines whether the supplied character is valid for the specified mask character.
            /// </summary>            
            /// <returns>True if accepted; false otherwise.</returns>
            private bool IsValidAlphaInput( bool bLetterOrDigitOrSpace, ref char ch, MaskFlag flag )
            {
                if ( bLetterOrDigitOrSpace )
                {
                    if ( flag == MaskFlag.UpperCase )
                        ch = char.ToUpper( ch );
                    else if ( flag == MaskFlag.LowerCase )
                        ch = char.ToLower( ch );
                }

                return bLetterOrDigitOrSpace;
            }
        }

        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        /// <value>The mask.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]        
        public string Mask {
            get { return (string)GetValue( MaskProperty ); }
            set { SetValue( MaskProperty, value ); }
        }

        /// <summary>
        /// Gets the segment type.
        /// </summary>
        /// <value>The segment type.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]        
        public override MaskedEditSegmentType SegmentType {
            get { return MaskedEditSegmentType.Mask; }
        }

        /// <summary>
        /// Gets the default editor text.
        /// </summary>
        /// <param name="nDefCaretIndex">Index of the caret.</param>
        /// <returns>The editor text.</returns>
        protected override string GetEditorText( ref int nDefCaretIndex )
        {
            if ( m_maskEditor == null )
                return string.Empty;

            m_maskEditor.Format( m_szText );
            return m_maskEditor.Result;
        }

        /// <summary>
        /// Gets the maximum editor length.
        /// </summary>
        /// <returns>The maximum length.</returns>
        protected override int GetMaxEditorLength()
        {
            if ( m_maskEditor == null )
                return 5;


            return m_maskEditor.GetMaxLength();
        }

        /// <summary>
        /// Called when when back-back key is pressed.
        /// </summary>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override bool OnBack( int caretIndex )
        {
            if ( !string.IsNullOrEmpty( m_szText ) && caretIndex > 0 )
            {
                string szText = m_szText;
                if ( caretIndex >= szText.Length )
                {
                    szText = szText.Substring( 0, szText.Length - 1 );
                    caretIndex = szText.Length;
                }
                else
                {
                    szText = szText.Remove( caretIndex - 1, 1 );
                    caretIndex--;
                }

                szText = FixMutatedText( szText );
                UpdateText( szText, caretIndex );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when a character is about to be inserted.
        /// </summary>
        /// <param name="ch">The character.</param>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override void OnInsert( char ch, int caretIndex )
        {
            string szText = m_szText;
            
            if ( caretIndex < szText.Length )
            {
                if ( szText[caretIndex] == ' ' && ch != ' ' )
                {
                    szText = szText.Remove( caretIndex, 1 );
                }

                szText = szText.Insert( caretIndex, ch.ToString() );
                caretIndex++;
            }
            else
            {
                szText += ch;
                caretIndex = szText.Length;
            }
            
            szText = FixMutatedText( szText );
            
            if ( m_maskEditor != null )
                caretIndex = m_maskEditor.FindNextEditable( caretIndex );

            UpdateText( szText, caretIndex );
        }

        /// <summary>
        /// Gets the formatted text.
        /// </summary>
        /// <param name="szText">The sz text.</param>        
        /// <returns>The formatted text.</returns>
        private string FixMutatedText( string szText )
        {
            if ( m_maskEditor == null )
                return string.Empty;

            bool bIsValid;
            m_maskEditor.Format( szText, out bIsValid );
            return m_maskEditor.Result;
        }

        /// <summary>
        /// Gets whether this segment's value is valid.
        /// </summary>
        /// <returns>True if valid; false otherwise.</returns>        
        protected override bool GetIsValid()
        {
            if ( m_maskEditor == null )
                return true;

            bool bIsValid;
            m_maskEditor.Format( m_szText, out bIsValid );
            return bIsValid;
        }

        /// <summary>
        /// Try to match the supplied text with a string, and remove it from the string when it matches.
        /// It is ok if the supplied text has more characters for extra precise matching.
        /// </summary>        
        /// <param name="text">The text to match.</param>
        /// <returns>The matched text, or null value if matched nothing.</returns>
        protected override string TryMatchText( ref string text )
        {
            if ( m_maskEditor == null )
                return null;

            bool bIsValid;
            m_maskEditor.Format( ref text, out bIsValid );
            
            return m_maskEditor.Result;
        }

        /// <summary>
        /// Converts the supplied input string to a segment's value.
        /// </summary>
        /// <param name="text">The text to convert.</param>
        /// <returns>The converted value.</returns>
        protected override object TextToValue( string text )
        {
            return TryMatchText( ref text );
        }

        /// <summary>
        /// Converts the segment value to its string representation.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted string.</returns>
        protected override string ValueToText( object value )
        {
            return value as string;
        }
    }

    /// <summary>
    /// Represents a string pattern masked segment based on regex.
    /// It holds the string for its value. 
    /// </summary>    
    [Obfuscation( Feature = "rename", Exclude = true, ApplyToMembers = false )]
    public class RegexMaskedEditSegment : PatternMaskedEditSegment
    {        
        private Regex m_regex;

        /// <summary>        
        /// Identifies the Pattern dependency property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty PatternProperty
            = DependencyProperty.Register(
                                "Pattern",
                                typeof( string ),
                                typeof( RegexMaskedEditSegment ),
                                new FrameworkPropertyMetadata( null,
                                                               ( d, e ) =>
                                                               {
                                                                   RegexMaskedEditSegment segment = (RegexMaskedEditSegment)d;
                                                                   if ( e.NewValue != null )
                                                                       segment.m_regex = new Regex( (string)e.NewValue );
                                                                   else
                                                                       segment.m_regex = null;
                                                               } ) );

        /// <summary>        
        /// Identifies the MinLength dependency property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MinLengthProperty
            = DependencyProperty.Register(
                                "MinLength",
                                typeof( int ),
                                typeof( RegexMaskedEditSegment ),
                                new FrameworkPropertyMetadata( 0,
                                                               ( d, e ) =>
                                                               {
                                                                   d.CoerceValue( MaxLengthProperty );
                                                               },
                                                               ( d, o ) =>
                                                               {
                                                                   RegexMaskedEditSegment segment = (RegexMaskedEditSegment)d;
                                                                   int nMinLength = 0;
                                                                   try
                                                                   {
                                                                       nMinLength = Convert.ToInt32( o, CultureInfo.InvariantCulture );
                                                                       if( nMinLength < 0 )
                                                                           nMinLength = 0;
                                                                       if( nMinLength > segment.MaxLength )
                                                                           nMinLength = segment.MaxLength;
                                                                   }
                                                                   catch
                                                                   {}
                                                                   return nMinLength;
                                                               } ) );

        /// <summary>        
        /// Identifies the MaxLength dependency property.
        /// </summary>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public static readonly DependencyProperty MaxLengthProperty
            = DependencyProperty.Register(
                                "MaxLength",
                                typeof( int ),
                                typeof( RegexMaskedEditSegment ),
                                new FrameworkPropertyMetadata( 10,
                                                               ( d, e ) =>
                                                               {
                                                                   d.CoerceValue( MinLengthProperty );
                                                               },                                                               
                                                               ( d, o ) =>
                                                               {
                                                                   RegexMaskedEditSegment segment = (RegexMaskedEditSegment)d;
                                                                   int nMaxLength = 10;
                                                                   try
                                                                   {
                                                                       nMaxLength = Convert.ToInt32( o, CultureInfo.InvariantCulture );
                                                                       if ( nMaxLength < 1 )
                                                                           nMaxLength = 1;

                                                                       if( nMaxLength < segment.MinLength )
                                                                           nMaxLength = segment.MinLength;
                                                                   }
                                                                   catch
                                                                   {}
                                                                   return nMaxLength;
                                                               } ) );

        /// <summary>
        /// Gets the segment type.
        /// </summary>
        /// <value>The segment type.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]        
        public override MaskedEditSegmentType SegmentType {
            get { return MaskedEditSegmentType.Regex; }
        }
                    
        /// <summary>
        /// Gets or sets the pattern to match for preferred values.
        /// </summary>        
        /// <value>The pattern.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public string Pattern
        {
            get { return (string)GetValue( PatternProperty ); }
            set { SetValue( PatternProperty, value ); }
        }
        
        /// <summary>
        /// Gets or sets the min length.
        /// </summary>                
        /// <value>The min length.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public int MinLength
        {
            get { return (int)GetValue( MinLengthProperty ); }
            set { SetValue( MinLengthProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the maximum length.
        /// </summary>                
        /// <value>The length of the max.</value>
        [Obfuscation( Feature = "rename", Exclude = true )]
        public int MaxLength
        {
            get { return (int)GetValue( MaxLengthProperty ); }
            set { SetValue( MaxLengthProperty, value ); }
        }

        /// <summary>
        /// Gets the maximum editor length.
        /// </summary>
        /// <returns>The maximum length.</returns>
        protected override int GetMaxEditorLength()
        {
            return this.MaxLength;
        }

        /// <summary>
        /// Called when when back-back key is pressed.
        /// </summary>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override bool OnBack( int caretIndex )
        {
            string szText = m_szText;
            if ( !string.IsNullOrEmpty( szText ) && caretIndex > 0 )
            {

                if ( caretIndex >= szText.Length )
                    szText = szText.Substring( 0, szText.Length - 1 );
                else
                    szText = szText.Remove( --caretIndex, 1 );


                UpdateText( szText, caretIndex );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when a character is about to be inserted.
        /// </summary>
        /// <param name="ch">The character.</param>
        /// <param name="caretIndex">Index of the caret.</param>
        protected override void OnInsert( char ch, int caretIndex )
        {
            string szText = m_szText;

            if ( caretIndex < szText.Length )
                szText = szText.Insert( caretIndex, ch.ToString() );
            else
                szText += ch;

            caretIndex++;

            UpdateText( szText, caretIndex );
        }

        private bool IsValidInput( string szText )
        {
            if ( m_regex == null )
                return true;

            Match m = m_regex.Match( szText );
            if ( m.Success && m.Index == 0 )
                return m.Length == szText.Length;
            return false;
        }

        /// <summary>
        /// Gets whether this segment's value is valid.
        /// </summary>
        /// <returns>True if valid; false otherwise.</returns>        
        protected override bool GetIsValid()
        {
            if ( m_regex == null )
                return true;
            
            return IsValidInput( m_szText );
        }

        /// <summary>
        /// Converts the supplied input string to a segment's value.
        /// </summary>
        /// <param name="text">The text to convert.</param>
        /// <returns>The converted value.</returns>
        protected override object TextToValue( string text )
        {
            if ( IsValidInput( text ) )
                return text;

            return null;
        }

        /// <summary>
        /// Try to match the supplied text with a string, and remove it from the string when it matches.
        /// It is ok if the supplied text has more characters for extra precise matching.
        /// </summary>        
        /// <param name="text">The text to match.</param>
        /// <returns>The matched text, or null value if matched nothing.</returns>
        protected override string TryMatchText( ref string text)
        {            
            if ( string.IsNullOrEmpty( text ) )
                return null;

            for( int i = 0; i < text.Length; i++ )
            {
                string s = text.Substring( 0, i+1 );
                if ( IsValidInput( s ) )                
                {
                    text = text.Substring( s.Length );
                    return s;
                }
            }

            return null;
        }        
    }
}
