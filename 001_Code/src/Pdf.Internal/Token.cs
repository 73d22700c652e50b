/*
 * Defines the items of line layout: Token is a single item whose kind is fixed by its factory,
 * TokenRun groups the tokens of one content element, and TokenLine groups the runs of one line.
 * Each level adds its parts as LayoutGroup children on construction, so a group's extents come
 * from its tokens. TokenLine also totals the advances, holds trailing spaces back as pending, and
 * can drop the width of a leading open token. TrimMode serves as the kind tag: None for a space,
 * Left for a value, Right for an open token and Both for a close token.
 */
using System.Text;
using VELTELIX.Pdf.Acm;

namespace Pdf.Internal
{
    #region Token
    /// <summary>
    /// The private constructor forces creation through the four factories, and ClearAdvance is the
    /// only mutator.
    /// </summary>
    class Token : IVector3
    {
        TrimMode kind;
        object target;
        float width;
        float x;
        float y;
        float z;
        private Token(
            TrimMode kind,
            object target,
            float width,
            float x,
            float y,
            float z)
        {
            this.kind= kind;
            this.target= target;
            this.width= width;
            this.x= x;
            this.y= y;
            this.z= z;
        }
        public static Token CreateSpace(float width, float height)
        {
            // A space has no target and zero X and Y, and keeps its height in Z; TokenLine holds
            // None-kind tokens back as pending width.
            Token item= new Token(
                TrimMode.None,
                null,//Target.
                width, 0.0f, 0.0f, height);
            return item;
        }
        /// <summary>
        /// Only value tokens carry a target, which TokenLine.ToString prints.
        /// </summary>
        public static Token CreateValue(object target, float width, float x, float y, float z)
        {
            return new Token(TrimMode.Left, target, width, x, y, z);
        }
        /// <summary>
        /// Open and close tokens carry only a width; TokenRun.StartsWithOpen and EndsWithClose
        /// detect them by kind alone.
        /// </summary>
        public static Token CreateOpen(float width)
        {
            return new Token(TrimMode.Right, null, width, 0.0f, 0.0f, 0.0f);
        }
        public static Token CreateClose(float width)
        {
            return new Token(TrimMode.Both, null, width, 0.0f, 0.0f, 0.0f);
        }
        #region IVector3 members
        public TrimMode Kind
        {
            get
            {
                return kind;
            }
        }
        public float Advance
        {
            get
            {
                return width;
            }
        }
        public float X
        {
            get
            {
                return x;
            }
        }
        public float Y
        {
            get
            {
                return y;
            }
        }
        public float Z
        {
            get
            {
                return z;
            }
        }
        public object Value
        {
            get
            {
                return target;
            }
        }
        /// <summary>
        /// Called by TokenLine.RemoveOpenParen; after it, a repeated removal subtracts nothing.
        /// </summary>
        public void ClearAdvance()
        {
            this.width= 0.0f;
        }
        #endregion
    }
    #endregion
    #region TokenRun
    class TokenRun : LayoutGroup
    {
        #region
        AcmContent content;
        Token[] items;
        /// <summary>
        /// Each token becomes a child in the given order, and the array is kept so that the kinds
        /// of the first and last tokens can be read later.
        /// </summary>
        public TokenRun(AcmContent content, params Token[] items)
        {
            this.content= content;
            this.items= items;
            for (int i= 0; i< items.Length; i++)
            {
                this.AddChild(items[i]);
            }
        }
        public AcmContent Content
        {
            get
            {
                return this.content;
            }
        }
        public Token[] Tokens
        {
            get
            {
                return this.items;
            }
        }
        public bool StartsWithOpen
        {
            get
            {
                // False for a missing or empty token array.
                return this.items!= null&& this.items.Length!= 0
                    && this.items[0].Kind== TrimMode.Right;
            }
        }
        public bool EndsWithClose
        {
            get
            {
                return this.items!= null&& this.items.Length!= 0
                    && this.items[this.items.Length- 1].Kind== TrimMode.Both;
            }
        }
        #endregion
    }
    #endregion
    #region TokenLine
    class TokenLine : LayoutGroup
    {
        #region Fields
        TokenRun[] lines;
        /// <summary>
        /// Sum of widths of the tokens, not counting the spaces at the tail of the line.
        /// </summary>
        float width;

        /// <summary>
        /// Sum of widths of the spaces located at the tail of the line.
        /// </summary>
        float pendingAdvance;

        /// <summary>
        /// The number of spaces located at the tail of the line.
        /// </summary>
        int pendingCount;
        /// <summary>
        /// Counts every token across all runs, spaces included.
        /// </summary>
        int tokenCount;
        AcmContent firstContent;
        AcmContent lastContent;
        #endregion
        #region Init
        public TokenLine(params TokenRun[] lines)
        {
            this.lines= lines;
            for (int i= 0; i< lines.Length; i++)
            {
                TokenRun line= lines[i];
                this.AddChild(line);
                tokenCount+= line.Tokens.Length;
            }
            // Pending spaces carry over from one run into the next, so a run of spaces between two
            // value runs counts toward the width.
            for (int i= 0; i< lines.Length; i++)
            {
                TokenRun line= lines[i];
                // firstContent is the first non-null run content, while lastContent is the last
                // run's content, null or not.
                if (firstContent== null) firstContent= line.Content;
                lastContent= line.Content;
                foreach (Token item in line.Tokens)
                {
                    // Spaces are held back until a non-space follows; for example, value 5, space
                    // 2, space 2, value 4, space 3 give width 5+2+2+4=13, pending advance 3 and
                    // pending count 1.
                    if (item.Kind== TrimMode.None)
                    {
                        this.pendingCount++;
                        this.pendingAdvance+= item.Advance;
                    }
                    else
                    {
                        this.pendingCount= 0;
                        this.width+= this.pendingAdvance+ item.Advance;
                        this.pendingAdvance= 0.0f;
                    }
                }
            }
        }
        #endregion
        #region Properties
        public float TotalAdvance
        {
            get
            {
                return this.width;
            }
        }
        public float PendingAdvance
        {
            get
            {
                return this.pendingAdvance;
            }
        }
        public float PendingCount
        {
            get
            {
                return this.pendingCount;
            }
        }
        public TokenRun[] Segments
        {
            get
            {
                return this.lines;
            }
        }
        public int TokenCount
        {
            get
            {
                return tokenCount;
            }
        }
        public AcmContent FirstContent
        {
            get
            {
                return firstContent;
            }
        }
        public AcmContent LastContent
        {
            get
            {
                return lastContent;
            }
        }
        #endregion
        #region Methods
        public override string ToString()
        {
            // Each open token prints as '(', each close as ')', each value as its text, and each
            // space as one blank whatever its width.
            if (this.lines== null || this.lines.Length== 0) return "<empty>";
            StringBuilder str= new StringBuilder();
            for (int i = 0; i < this.lines.Length; i++)
            {
                TokenRun line= this.lines[i];
                if (line.Tokens == null) continue;
                for (int j = 0; j < line.Tokens.Length; j++)
                {
                    Token item = line.Tokens[j];
                    switch (item.Kind)
                    {
                        case TrimMode.Right: str.Append('('); break;
                        case TrimMode.Both: str.Append(')'); break;
                        case TrimMode.Left: if (item.Value!= null)
                                            str.Append(item.Value.ToString());
                                        break;
                        case TrimMode.None: str.Append(' '); break;
                    }
                }
            }
            return str.ToString();
        }
        /// <summary>
        /// Acts only when the very first token of the first run is an open token. No space can
        /// precede it, so its advance alone was counted into the width. That advance is subtracted
        /// and then zeroed on the token, so a second call changes nothing.
        /// </summary>
        public void RemoveOpenParen()
        {
            if (this.lines!= null && this.lines.Length!= 0)
            {
                TokenRun line= this.lines[0];
                if (line.Tokens!= null && line.Tokens.Length!= 0)
                {
                    Token item= line.Tokens[0];
                    if (item.Kind== TrimMode.Right)
                    {
                        this.width-= item.Advance;
                        item.ClearAdvance();
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
