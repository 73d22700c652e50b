/*
 * Parses, expands, merges and writes out tables of CSS declarations, where each Hashtable maps a
 * property name to a CssDeclaration. The static constructor creates the property objects, and each
 * one registers itself by name. Shorthand objects hold sub-property objects; when applied, they
 * split a value into tokens with CssTokenizer and send each token to a sub-property, which stores
 * a declaration under its own name. ParseDeclarations splits a "name: value;" string and feeds
 * each pair to ApplyDeclaration, which expands registered shorthands and stores unknown names as
 * given. Compact goes the other way: it folds longhand pairs back through registered combiners,
 * then writes a sorted string.
 */
using System;
using System.Collections;
using System.Text;

namespace App.Internal
{
	using S = CssStyle;

	/// <summary>
	/// CssStyle provides API to parse and manipulate CSS rule properties.
	/// </summary>
    /// <remarks>
    /// CssStyle works on Hashtables of name-value pairs. Each table contains
    /// the style properties defined in a CSS rule.
	/// </remarks>
    /// <nogen></nogen>
    internal partial class CssStyle
	{
        //New property should be added here
        private static Hashtable properties = new Hashtable();
		/// <summary>
		/// Combiners keyed by each longhand name they fold together, filled by the combiner
		/// constructors the same way the property table is filled by the property constructors.
		/// </summary>
		private static Hashtable combiners = new Hashtable();
		/// <summary>
		/// Each object registers itself from its own constructor, so the results of these new
		/// expressions are kept only in the tables. Registration is by name, and a later object
		/// with the same name replaces the earlier one.
		/// </summary>
		static CssStyle()
		{
			new S.BackgroundProperty();
			
			// The border object must exist before the three shorthands below because they reuse
			// its side sub-properties; with sameValue true, "border-width: 2px" passes the whole
			// string to border-left-width, border-top-width, border-right-width and
			// border-bottom-width.
			S.BorderProperty border = new S.BorderProperty();
			new S.CssShorthandProperty("border-width", true, 
				border.Left.Width,
				border.Top.Width,
				border.Right.Width,
				border.Bottom.Width);
			new S.CssShorthandProperty("border-style", true,
				border.Left.Style,
				border.Top.Style,
				border.Right.Style,
				border.Bottom.Style);
			new S.CssShorthandProperty("border-color", true,
				border.Left.Color,
				border.Top.Color,
				border.Right.Color,
				border.Bottom.Color);

			new S.FontProperty();
			new S.CssProperty("layout-flow");
			// layout-grid and overflow split their value on whitespace and hand the tokens to
			// their sub-properties in order, so "overflow: hidden auto" sets overflow-x to hidden
			// and overflow-y to auto.
			new S.CssShorthandProperty("layout-grid",
				new S.CssProperty("layout-grid-mode"),
				new S.CssProperty("layout-grid-type"),
				new S.CssProperty("layout-grid-line"),
				new S.CssProperty("layout-grid-char"));
			new S.CssProperty("left-spacing");
			new S.CssProperty("line-break");
			new S.CssProperty("line-height");
			new S.ListStyleProperty();
			new S.MarginProperty();
			new S.CssShorthandProperty("overflow", 
				new S.CssProperty("overflow-x"),
				new S.CssProperty("overflow-y"));
			new S.PaddingProperty();
			new S.CssProperty("page-break-after");
			new S.CssProperty("page-break-before");
			new S.CssProperty("ruby-align");
			new S.CssProperty("ruby-overhang");
			new S.CssProperty("ruby-position");
			new S.CssProperty("scrollbar-3dlight-color");
			new S.CssProperty("scrollbar-arrow-color");
			new S.CssProperty("scrollbar-base-color");
			new S.CssProperty("scrollbar-darkshadow-color");
			new S.CssProperty("scrollbar-face-color");
			new S.CssProperty("scrollbar-highlight-color");
			new S.CssProperty("scrollbar-shadow-color");
			new S.CssProperty("scrollbar-track-color");
			new S.CssProperty("table-layout");
			new S.CssProperty("text-align");
			new S.CssProperty("text-align-last");
			new S.CssProperty("text-autospace");
			new S.CssProperty("text-indent");
			new S.CssProperty("text-decoration");
			new S.CssProperty("text-justify");
			new S.CssProperty("text-kashida-space");
			new S.CssProperty("text-overflow");
			new S.CssProperty("text-transform");
			new S.CssProperty("text-underline-position");
			new S.CssProperty("unicode-bidi");
			new S.CssProperty("vertical-align");
			new S.CssProperty("white-space");
			new S.CssProperty("word-break");
			new S.CssProperty("word-spacing");
			new S.CssProperty("word-wrap");
			new S.CssProperty("writing-mode");
			new S.CssProperty("z-index");

			// Registers itself under background-position-x and background-position-y so Compact
			// can fold those two back together.
			new S.BackgroundPositionCombiner();
		}

		public CssStyle() 
		{
	
		}

		//Simple property
		private class CssProperty
		{
			private string propertyName;
			/// <summary>
			/// Registering at construction means creating a property is enough for ApplyDeclaration
			/// to find it.
			/// </summary>
			public CssProperty(string propertyName)
			{
                this.propertyName = propertyName;
				S.properties[propertyName] = this;
			}
			public string Name { get { return propertyName; } }
			/// <summary>
			/// The second parameter carries the property value, not a name; shorthands override
			/// ApplyCore to expand it.
			/// </summary>
			public void Apply(Hashtable outdict, string name)
			{
				ApplyCore(outdict, name);
			}
			/// <summary>
			/// By default this stores one declaration keyed by this property's name, replacing any
			/// earlier value for that key.
			/// </summary>
			protected virtual void ApplyCore(Hashtable outdict, string name)
			{
                //Add value into the table
                outdict[propertyName] = new S.CssDeclaration(this, name);
			}
		}

		//Simple property with multiple sub-properties
		private class CssShorthandProperty : S.CssProperty
		{
			/// <summary>
			/// When true, the whole value goes unchanged to each sub-property; when false, the
			/// value is split into tokens that are handed out in order.
			/// </summary>
			private bool sameValue;
			protected S.CssProperty[] subProperties;
			public CssShorthandProperty(string propertyName, bool sameValue, params S.CssProperty[] subProperties) 
				: base(propertyName)
			{
                this.sameValue = sameValue;
                this.subProperties = subProperties;
			}
			public CssShorthandProperty(string propertyName, params S.CssProperty[] subProperties) : this(propertyName, false, subProperties)
			{

			}
			protected override void ApplyCore(Hashtable outdict, string name)
			{
				if (sameValue)
				{
                    //Same value
                    for (int i = 0; i < subProperties.Length; i++)
                    {
                        subProperties[i].Apply(outdict, name);
                    }
				}
				else
				{
                    //Values are separated by space: {10px solid #eee}
                    S.CssTokenizer tokenizer = new S.CssTokenizer(name);
					// Tokens pair with sub-properties by position: with fewer tokens, the
					// remaining sub-properties keep whatever the table already held, and tokens
					// beyond the last sub-property are ignored.
					for (int i = 0; i < subProperties.Length; i++)
					{
						string token;
						if ((token = tokenizer.NextToken()) == null) { break; }
						subProperties[i].Apply(outdict, token);
					}
				}
			}
		}

		/// <summary>
		/// BackgroundProperty provides support for background property.
		/// </summary>
		private class BackgroundProperty : S.CssShorthandProperty
		{
			/// <summary>
			/// The keyword lists are matched with IndexOf, so a token counts as a match when it
			/// occurs anywhere inside the list string, as "repeat-x" and "no-repeat" do.
			/// </summary>
			private const string RepeatValues = "repeat|no-repeat|repeat-x|repeat-y";
			private const string AttachmentValues = "scroll|fixed";
			private const string PositionValues = "top|center|bottom|left|center|right";

			/// <summary>
			/// Sub-property order fixes the indexes used in ApplyCore: 0 color, 1 image, 2 repeat,
			/// 3 attachment, 4 position.
			/// </summary>
			public BackgroundProperty() : base("background",
				new S.CssProperty("background-color"),
				new S.CssProperty("background-image"),
				new S.CssProperty("background-repeat"),
				new S.CssProperty("background-attachment"),
				new S.BackgroundPositionProperty())
			{
			}

			/// <summary>
			/// Each token is classified on its own, in the order of the checks, and anything
			/// unmatched is taken as the color; "#fff url(a.png) no-repeat fixed" sets
			/// background-color, background-image, background-repeat and background-attachment. A
			/// url containing spaces is split by the tokenizer unless its path is quoted.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				bool first = true;
                var tokenizer = new S.CssTokenizer(name);
				while ((token = tokenizer.NextToken()) != null)
				{
					// none and url(...) are tested first so they never fall through to the color
					// branch.
					if (token == "none" || token.IndexOf("url(") == 0)
					{
						subProperties[1].Apply(outdict, token);
					}
					else if (RepeatValues.IndexOf(token) >= 0)
					{
						subProperties[2].Apply(outdict, token);
					}
					else if (AttachmentValues.IndexOf(token) >= 0)
					{
						subProperties[3].Apply(outdict, token);
					}
					else if (PositionValues.IndexOf(token) >= 0 || char.IsDigit(token[0]))
					{
						(((S.BackgroundPositionProperty)subProperties[4])).Apply(outdict, token, first);
						// Only the first position token is passed with first set to true; later
						// ones, as in "left top", get false.
						first = false;
					}
					else
					{
						subProperties[0].Apply(outdict, token);
					}
				}
			}
		}

		/// <summary>
		/// BackgroundPositionProperty provides support for background-position property.
		/// </summary>
		private partial class BackgroundPositionProperty : S.CssShorthandProperty
		{
			public BackgroundPositionProperty() : base("background-position", false,
				new S.CssProperty("background-position-x"),
				new S.CssProperty("background-position-y"))
			{
			}
			/// <summary>
			/// Handles a direct background-position value by passing each token to the
			/// three-argument Apply, marking only the first one as first.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				S.CssTokenizer tokenizer = new S.CssTokenizer(name);
				bool first = true;
				while ((token = tokenizer.NextToken ()) != null)
				{
					Apply(outdict, token, first);
					first = false;
				}
			}
		}

		/// <summary>
		/// BorderProperty provides support for border property.
		/// </summary>
		private class BorderProperty : S.CssShorthandProperty
		{
			/// <summary>
			/// With sameValue true, "border: 1px solid red" is given whole to each side, and each
			/// side then splits it itself.
			/// </summary>
			public BorderProperty() : base("border", true,
				new S.BorderSideProperty("border-left"),
				new S.BorderSideProperty("border-top"),
				new S.BorderSideProperty("border-right"),
				new S.BorderSideProperty("border-bottom"))
			{
			}
			/// <summary>
			/// Side accessors used by the static constructor to build border-width, border-style
			/// and border-color over the same sub-property objects.
			/// </summary>
			public S.BorderSideProperty Left { get { return (S.BorderSideProperty)subProperties[0]; } }
			public S.BorderSideProperty Top { get { return (S.BorderSideProperty)subProperties[1]; } }
			public S.BorderSideProperty Right { get { return (S.BorderSideProperty)subProperties[2]; } }
			public S.BorderSideProperty Bottom { get { return (S.BorderSideProperty)subProperties[3]; } }
		}
		
		/// <summary>
		/// BorderSideProperty provides support for border-top, border-right, 
		/// border-bottom and border-left properties.
		/// </summary>
		private class BorderSideProperty : S.CssShorthandProperty
		{
			private const string WidthValues = "medium|thin|thick";
			private const string StyleValues = "dotted|dashed|solid|double|groove|ridge|inset|outset";
			
			public BorderSideProperty(string propertyName) : base(propertyName,
				new S.CssProperty(propertyName + "-width"),
				new S.CssProperty(propertyName + "-style"),
				new S.CssProperty(propertyName + "-color"))
			{
			}
			public S.CssProperty Width
			{
				get { return subProperties[0]; }
			}				
			
			public S.CssProperty Style
			{
				get { return subProperties[1]; }
			}
			public S.CssProperty Color
			{
				get { return subProperties[2]; }
			}
			/// <summary>
			/// A token that starts with a digit or is found in WidthValues is a width, one found in
			/// StyleValues is a style, and anything else is a color, so "1px dashed #ccc" sets the
			/// width, style and color of this side. Tokens may come in any order, and a repeated
			/// kind keeps the last one.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				S.CssTokenizer tokenizer = new S.CssTokenizer(name);
				while ((token = tokenizer.NextToken()) != null)
				{
					if (WidthValues.IndexOf(token) >= 0 || char.IsDigit(token[0]))
					{
						Width.Apply(outdict, token);
					}
					else if (StyleValues.IndexOf(token) >= 0)
					{
						Style.Apply(outdict, token);
					}
					else
					{
						Color.Apply(outdict, token);
					}
				}
			}
		}

		/// <summary>
		/// FontProperty provides support for font property.
		/// </summary>
		private class FontProperty : S.CssShorthandProperty
		{
			private const string StyleValues = "italic|oblique";
			private const string VariantValues = "small-caps";
			private const string WeightValues = "bold|bolder|lighter|100|200|300|400|500|600|700|800|900";
			private const string SizeValues = "xx-small|x-small|small|medium|large|x-large|xx-large|larger|smaller";
			private const string SystemFontValues = "caption|icon|menu|message-box|small-caption|status-bar";

			/// <summary>
			/// Indexes used in ApplyCore: 0 family, 1 size, 2 style, 3 variant, 4 weight.
			/// </summary>
			public FontProperty() : base("font",
				new S.CssProperty("font-family"),
				new S.CssProperty("font-size"),
				new S.CssProperty("font-style"),
				new S.CssProperty("font-variant"),
				new S.CssProperty("font-weight"))
			{
			}
			/// <summary>
			/// The order of the checks decides ambiguous tokens: "700" matches WeightValues before
			/// the digit test, and otherwise the first digit-led token is the size and later ones
			/// are weights. Trace "bold 12px Arial": bold goes to font-weight, 12px to font-size
			/// and Arial to the family.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				S.CssTokenizer tokenizer = new S.CssTokenizer(name);
				bool sizeSet = false;
				string family = string.Empty;
				while ((token = tokenizer.NextToken()) != null)
				{
					// System font keywords are matched as whole list entries by wrapping both
					// sides in pipes, and a matching token is dropped without setting any
					// sub-property.
					if (("|" + SystemFontValues + "|").IndexOf("|" + token + "|") >= 0)
					{
					}
					else if (StyleValues.IndexOf(token) >= 0)
					{
						subProperties[2].Apply(outdict, token);
					}
					else if (("|" + VariantValues + "|").IndexOf("|" + token + "|") >= 0)
					{
						subProperties[3].Apply(outdict, token);
					}
					else if (WeightValues.IndexOf(token) >= 0)
					{
						subProperties[4].Apply(outdict, token);
					}
					else if (SizeValues.IndexOf(token) >= 0)
					{
						subProperties[1].Apply(outdict, token);
						sizeSet = true;
					}
					else if (char.IsDigit(token[0]))
					{
						if (!sizeSet)
						{
							subProperties[1].Apply(outdict, token);
							sizeSet = true;
						}
						else
						{
							subProperties[4].Apply(outdict, token);
						}
					}
					else
					{
						// Unclassified tokens build up the family with a space before each, so
						// "12px Times New Roman" yields " Times New Roman" with a leading space.
						family += " " + token;
					}
				}
				// font-family is written once, after all tokens, and only when some token fell
				// through to the family branch.
				if (family != string.Empty)
				{
					subProperties[0].Apply(outdict, family);
				}
			}
		}

		/// <summary>
		/// ListStyleProperty provides support for list-style property, which specifies how a list item is marked.
		/// </summary>
		private class ListStyleProperty : S.CssShorthandProperty
		{
			private string positionValues = "outside|inside";
			private string typeValues = "disc|circle|square|decimal|lower-roman|upper-roman|lower-alpha|upper-alpha|none";

			public ListStyleProperty() : base("list-style",
				new S.CssProperty("list-style-type"),
				new S.CssProperty("list-style-position"),
				new S.CssProperty("list-style-image"))
			{
			}
			
			/// <summary>
			/// Type is checked first, then position, and any remaining token is taken as the image;
			/// "square inside" sets list-style-type to square and list-style-position to inside.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				S.CssTokenizer tokenizer = new S.CssTokenizer(name);
				while ((token = tokenizer.NextToken()) != null)
				{
					if (typeValues.IndexOf(token) >= 0)
					{
						subProperties[0].Apply(outdict, token);
					}
					else if (positionValues.IndexOf(token) >= 0)
					{
						subProperties[1].Apply(outdict, token);
					}
					else
					{
						subProperties[2].Apply(outdict, token);
					}
				}
			}
		}

		/// <summary>
		/// MarginProperty implements support for margin shortcut that combines all the 
		/// sides' margin properties into one.
		/// </summary>
		private class MarginProperty : S.CssShorthandProperty
		{
			public MarginProperty() : base("margin",
				new S.CssProperty("margin-top"),
				new S.CssProperty("margin-right"),
				new S.CssProperty("margin-bottom"),
				new S.CssProperty("margin-left"))
			{
			}
			/// <summary>
			/// Keeps at most four tokens and maps them by the CSS side rules; a fifth token and
			/// beyond are dropped.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				string[] values = new string[4];

				S.CssTokenizer tokenizer = new S.CssTokenizer(name);
				int count = 0;
				while ((token = tokenizer.NextToken()) != null)
				{
					if (count < 4) { values[count++] = token; }
				}
				// One value goes to all four sides.
				if (count == 1)
				{
					for (int i = 0; i < 4; i++)
					{
						subProperties[i].Apply(outdict, values[0]);
					}
					return;
				}
				// Two values: the first for top and bottom, the second for right and left, so "0
				// auto" gives top and bottom 0 and right and left auto.
				if (count == 2)
				{
					subProperties[0].Apply(outdict, values[0]);
					subProperties[2].Apply(outdict, values[0]);
					subProperties[1].Apply(outdict, values[1]);
					subProperties[3].Apply(outdict, values[1]);
					return;
				}
				// With three values, left copies right, so "1px 2px 3px" gives top 1px, right 2px,
				// bottom 3px and left 2px.
				if (count == 3)
				{
					values[3] = values[1];
				}
				// Reached with three or four tokens, and also with none, in which case all four
				// sides are stored with a null value.
				for (int i = 0; i < 4; i++)
				{
					subProperties[i].Apply(outdict, values[i]);
				}
			}
		}

		/// <summary>
		/// PaddingProperty implements support for padding.
		/// </summary>
		private class PaddingProperty : S.CssShorthandProperty
		{
			public PaddingProperty() : base("padding",
				new S.CssProperty("padding-top"),
				new S.CssProperty("padding-right"),
				new S.CssProperty("padding-bottom"),
				new S.CssProperty("padding-left"))
			{
			}

			/// <summary>
			/// Uses the same side mapping as margin, but tokens are trimmed and empty ones skipped,
			/// and a count of zero or more than four leaves the table unchanged.
			/// </summary>
			protected override void ApplyCore(Hashtable outdict, string name)
			{
                string token;
				ArrayList values = new ArrayList();
                var tokenizer = new S.CssTokenizer(name);
				while ((token = tokenizer.NextToken()) != null)
				{
					token = token.Trim();
					if (StringHelpers.IsNonEmpty(token))
					{
						values.Add(token);
					}
				}
				if (values.Count == 1)
				{
					token = (string)values[0];
					subProperties[0].Apply(outdict, token);
					subProperties[1].Apply(outdict, token);
					subProperties[2].Apply(outdict, token);
					subProperties[3].Apply(outdict, token);
				}
				else if (values.Count == 2)
				{
					string vertical = (string)values[0];
					string horizontal = (string)values[1];
					subProperties[0].Apply(outdict, vertical);
					subProperties[1].Apply(outdict, horizontal);
					subProperties[2].Apply(outdict, vertical);
					subProperties[3].Apply(outdict, horizontal);
				}
				else if (values.Count == 3)
				{
					subProperties[0].Apply(outdict, (string)values[0]);
					subProperties[1].Apply(outdict, (string)values[1]);
					subProperties[2].Apply(outdict, (string)values[2]);
					subProperties[3].Apply(outdict, (string)values[1]);
				}
				else if (values.Count == 4)
				{
					subProperties[0].Apply(outdict, (string)values[0]);
					subProperties[1].Apply(outdict, (string)values[1]);
					subProperties[2].Apply(outdict, (string)values[2]);
					subProperties[3].Apply(outdict, (string)values[3]);
				}
			}
		}

		/// <summary>
		/// CssTokenizer helps parse a CSS string and returns its component fragments one by one.
		/// </summary>
		public class CssTokenizer
		{
			private string text;
			private int length;
			private int position;
			/// <summary>
			/// Length is read at once, so a null text throws here; position starts at zero, and
			/// Reset rewinds to it so the same text can be read again.
			/// </summary>
			public CssTokenizer(string text)
			{
				this.text = text;
				length = this.text.Length;
			}
            public void Reset()
            {
                position = 0;
            }
			/// <summary>
			/// Returns the next whitespace-separated token, or null once the text is used up; a
			/// returned token always holds at least one non-whitespace character, so callers can
			/// read token[0].
			/// </summary>
			public string NextToken()			
			{
				int end = length;
				if ((position < 0) || position >= end)
				{
					return null;
				}
				char quote = ' ';
				while (position < end && char.IsWhiteSpace(text[position])) 
				{
					position++;
				}
				if (position >= end)
				{
					return null;
				}
				int start = position;
				while (position < end)
				{
					char ch = text[position];
					// Whitespace ends a token only outside quotes, and the quotes stay in the
					// token, so "'Times New' serif" yields 'Times New' and serif.
					if (quote == ' ' && char.IsWhiteSpace(ch))
					{
						break;
					}
					if (ch == '\'' || ch == '\"')
					{
						// Any quote character toggles the state, so a single quote inside a
						// double-quoted run also ends that run.
						quote = (quote == ' ' ? ch : ' ');
					}
					position++;
				}
				return text.Substring(start, position - start);
			}
		}

		/// <summary>
		/// CssValueCombiner combines several properties into a single shorthand declaration.
		/// </summary>
		private abstract class CssValueCombiner
		{
            /// <summary>
            /// Filled by calling GetNames in the base constructor, before a derived constructor
            /// body runs, so GetNames must not depend on fields set in that body.
            /// </summary>
            private string[] names;
			protected abstract string[] GetNames ();
			public abstract S.CssDeclaration Combine(S.CssDeclaration[] declarations); 
            /// <summary>
            /// Registers this combiner under each of its names so Compact finds it from any of the
            /// longhand keys.
            /// </summary>
            public CssValueCombiner()
            {
                names = GetNames();
                foreach (string name in names)
                {
                    S.combiners[name] = this;
                }
            }
            public string[] Names { get { return names; } }
		}
		
		/// <summary>
		/// BackgroundPositionCombiner implements support for background-position shortcut which is 
		/// a combination of background-position-x and background-position-y.
		/// </summary>
		private class BackgroundPositionCombiner : S.CssValueCombiner
		{
			private const string XName = "background-position-x";
			private const string YName = "background-position-y";
			protected override string[] GetNames()
			{
                return new string[] { XName, YName };
			}
			/// <summary>
			/// Picks the x and y values from the parts, ignoring null slots. It returns null when
			/// neither exists and otherwise fills a missing axis with 0%, so an x of "left" alone
			/// gives background-position "left 0%".
			/// </summary>
			public override S.CssDeclaration Combine(S.CssDeclaration[] declarations)
			{
                string x = null;
                string y = null;
				for (int i = 0; i < declarations.Length; i++)
				{
					if (declarations[i] != null)
					{
						if (declarations[i].Name == XName)
						{
							x = declarations[i].Value;
						}
						if (declarations[i].Name == YName)
						{
                            y = declarations[i].Value;
						}
					}
				}
				if (x == null && y == null)
				{
					return null;
				}
				if (x == null)
				{
					x = "0%"; 
				}
				if (y == null)
				{
                    y = "0%";
				}
				return new S.CssDeclaration("background-position", x + " " + y);
			}
		}

		/// <summary>
		/// CssDeclaration is a name-value pair for a CSS property.
		/// </summary>
		private class CssDeclaration : IComparable
		{
			/// <summary>
			/// A declaration either points at its registered property and takes its name from it,
			/// or carries its own name for unregistered and combined entries.
			/// </summary>
			private S.CssProperty property;
			private string name;
			private string value;
			public CssDeclaration(S.CssProperty property, string value)
			{
				this.property = property;
				this.value = value;
			}
			public CssDeclaration(string name, string value)
			{
				this.name = name;
				this.value = value;
			}
			public string Name
			{
				get
				{
					return (property == null ? name : property.Name);
				}
			}
			public string Value { get { return value; } }
			public override string ToString()
			{
				return value;
			}
			/// <summary>
			/// Orders by Name for Array.Sort. Anything that is not a CssDeclaration, including
			/// null, counts as smaller and sorts first; string.Compare here uses the current
			/// culture.
			/// </summary>
			public int CompareTo(object obj)
			{
				S.CssDeclaration other = obj as S.CssDeclaration;
				if (other == null)
				{
					return 1;
				}
				return string.Compare(Name, other.Name);
			}
		}
		
		/// <summary>
		/// Adds or modifies a property in the specified Hashtable. 
		/// Shorthand properties are expanded into their sub-properties.
		/// </summary>
		/// <param name="table">Input Hashtable.</param>
		/// <param name="name">The name of the property to be added or modified.</param>
		/// <param name="value">The value of the property.</param>
		public static void ApplyDeclaration(Hashtable table, string name, string value)
		{
            // Lookup is by exact key, so only names matching a registered lowercase name expand;
            // ParseDeclarations lowercases names before calling here.
            var property = (S.CssProperty)S.properties[name];
			if (property != null)
			{
				property.Apply(table, value);
			}
			else
			{
                AddUnregistered(table, name, value);
			}
		}

        private static void AddUnregistered(Hashtable table, string name, string value)
        {
            // The key is lowercased, but the declaration keeps the name as given, and that name is
            // what Compact writes, while Serialize writes the key.
            table[name.ToLower()] = new S.CssDeclaration(name, value);
        }

        /// <summary>
		/// Parse a CSS property string and assigns the parsed values into the input Hashtable.
		/// </summary>
		/// <param name="outTable">The Hashtable where the parsed values will be assigned.</param>
		/// <param name="input">The input CSS property string.</param>
		public static void ParseDeclarations(Hashtable outTable, string input)
		{
			// The output table is cleared first, so even a null input leaves it empty. The loop is
			// a three-state scanner: while nameStart is below zero it looks for a name, while
			// colon is below zero it looks for the colon, and otherwise it reads and applies the
			// value.
			outTable.Clear();
			if (input != null)
			{
				int nameStart = -1;
				int colon = -1;
				char[] chars = input.ToCharArray();
				int length = chars.Length;
				for (int i = 0; i < length; i++)
				{
					char ch = chars[i];
					if (nameStart < 0)
					{
						// Skipping stops at the last character so chars[++i] never goes out of
						// range.
						while (char.IsWhiteSpace(ch) && i < length - 1)
						{
							ch = chars[++i];
						}
						if (i >= length)
						{
							break;
						}
						nameStart = i;
					}					
					else if (colon < 0)
					{
						// A name ends at a colon or whitespace; whitespace must then be followed
						// by a colon, or parsing stops and keeps the declarations already applied.
						while (!(char.IsWhiteSpace(ch)) && ch != ':' && i < length - 1) 
						{
							ch = chars[++i];
						}
						if (ch == ':')
						{
							colon = i;
						}
						else
						{
							if (i >= length)
							{
								return;
							}
							while (char.IsWhiteSpace(ch) && i < length - 1)
							{
								ch = chars[++i];
							}
							if (ch != ':')
							{
								return;
							}
							colon = i;
						}
					}
					else
					{
						while (char.IsWhiteSpace(ch) && i < length - 1)
						{
							ch = chars[++i];
						}
						if (i >= length)
						{
							break;
						}
						int valueStart = i;
						// The value runs to the next semicolon; at the end of input without one, i
						// is moved past the last character so that character is included. Spaces
						// before a semicolon stay in the value, so "color: red ;" stores "red ".
						while (ch != ';' && i < length - 1)
						{
							ch = chars[++i];
						}
						if (ch != ';')
						{
							i++;
						}						
						// Lowercases the name in the char copy while the value keeps its case;
						// tracing "color: Red; WIDTH:10px" applies color=Red and width=10px.
						for (int j = nameStart; j < colon; j++) 
						{
							chars[j] = char.ToLower(chars[j]);
						}
						string propertyName = new string(chars, nameStart, colon - nameStart);
						string propertyValue = new string(chars, valueStart, i - valueStart);
						CssStyle.ApplyDeclaration(outTable, propertyName, propertyValue);
						// Resets the state for the next declaration; the loop's i++ then steps
						// over the semicolon.
						nameStart = colon = -1;
					}
				}
			}
		}

		/// <summary>
		/// When result is given, it is cleared and filled from first and then from second, so
		/// second wins on shared keys. When result is null, second is merged into first in place.
		/// Values are shared references, not copies.
		/// </summary>
		public static void MergeTables(Hashtable first, Hashtable second, Hashtable result)
		{
            if (result != null)
            {
                result.Clear();
                if (first != null)
                {
                    foreach (DictionaryEntry entry in first)
                    {
                        result[entry.Key] = entry.Value;
                    }
                }
                if (second != null)
                {
                    foreach (DictionaryEntry entry in second)
                    {
                        result[entry.Key] = entry.Value;
                    }
                }
            }
            else
            {
                if (second != null)
                {
                    foreach (DictionaryEntry entry in second)
                    {
                        first[entry.Key] = entry.Value;
                    }
                }
            }
		}

		/// <summary>
		/// Returns a string representation of the specified Hashtable. 
		/// The properties are sorted alphabetically by name.
		/// </summary>
		/// <param name="table">Input Hashtable.</param>
		public static string Serialize(Hashtable table)
		{
            // Keys are sorted with the default comparer, and each entry is written as key:value
            // followed by a semicolon, so {width: 10px, color: red} gives "color:red;width:10px;".
            // Entries with null values are skipped.
            var keys = new ArrayList();
            foreach (DictionaryEntry entry in table)
            {
                keys.Add(entry.Key);
            }
			keys.Sort();
			StringBuilder result = new StringBuilder();
			foreach (string k in keys)
			{
                S.CssDeclaration declaration = (S.CssDeclaration)table[k];
				if (declaration != null)
				{
					result.Append(k);
					result.Append(':');
					result.Append(declaration.Value);
					result.Append(';');
				}
			}	
			return result.ToString();
		}

		public static string Compact(Hashtable table, Hashtable overrides)
		{
			StringBuilder result = new StringBuilder();
			// Works on a shallow clone so neither input table changes, with overrides replacing
			// entries of the same name.
			table = (Hashtable)table.Clone();
			MergeTables(table, overrides, null);
            ArrayList combined = null;
            ArrayList replaced = null;
            // Combined results are applied after the loop because a Hashtable cannot be changed
            // while its keys are enumerated. When both x and y are present, the combiner runs once
            // per key and yields equal declarations; writing them by name keeps only one.
            foreach (string name in table.Keys)
            {
                S.CssValueCombiner combiner = (S.CssValueCombiner)S.combiners[name];
                if (combiner != null)
                {
                    string[] names = combiner.Names;
                    S.CssDeclaration[] parts = new S.CssDeclaration[names.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        parts[i] = (S.CssDeclaration)table[names[i]];
                    }
                    S.CssDeclaration declaration = combiner.Combine(parts);
                    if (declaration != null)
                    {
                        if (replaced == null) { replaced = new ArrayList(); }
                        replaced.AddRange(names);
                        if (combined == null) { combined = new ArrayList(); }
                        combined.Add(declaration);
                    }
                }
            }
            if (combined != null)
            {
                foreach (string name in replaced)
                {
                    table.Remove(name);
                }
                foreach (S.CssDeclaration declaration in combined)
                {
                    table[declaration.Name] = declaration;
                }
            }
            // Output is sorted by name and joined with semicolons without a trailing one, so
            // background-position-x left plus color red give "background-position:left
            // 0%;color:red".
            S.CssDeclaration[] declarations = new S.CssDeclaration[table.Count];
            table.Values.CopyTo(declarations, 0);
            Array.Sort(declarations);
			for (int i = 0; i < declarations.Length; i++)
			{
                if (declarations[i] != null)
                {
                    if (i > 0)
                    {
                        result.Append(';');
                    }
                    string name = declarations[i].Name;
                    string value = declarations[i].Value;
                    // A cursor value of hand also gets a cursor:pointer entry written just before
                    // it, so the output holds both.
                    if (string.Compare(name, "cursor", true) == 0 &&
                        string.Compare(value, "hand", true) == 0)
                    {
                        result.Append("cursor:pointer;");
                    }
                    result.Append(declarations[i].Name);
                    result.Append(":");
                    result.Append(declarations[i].Value);
                }
			}
			return result.ToString();
		}

		/// <summary>
		/// Returns the value of the specified property name.
		/// </summary>
		/// <param name="table">Input Hashtable.</param>
		/// <param name="name">The name of the property.</param>
		public static string GetValue(Hashtable table, string name)
		{
            // Uses an exact-key lookup and returns null for a missing property.
            S.CssDeclaration declaration = (S.CssDeclaration)table[name];
            if (declaration != null)
            {
                return declaration.Value;
            }
            return null;
		}

		/// <summary>
		/// Adds the character codes of the first letter of each name and each value, so the sum
		/// ignores order and different tables can share a sum; {color: red} gives 99 + 114 = 213.
		/// </summary>
		public static int ComputeChecksum(Hashtable table)
		{
			int checksum = 0;
			foreach (S.CssDeclaration declaration in table.Values)
			{
				if (declaration.Name.Length > 0)
				{
					checksum += declaration.Name[0];
				}
				if (declaration.Value.Length > 0)
				{
					checksum += declaration.Value[0];
				}
			}
			return checksum;
		}

		/// <summary>
		/// Compares the contents of two property tables.
		/// </summary>
		/// <param name="first">The first Hashtable.</param>
		/// <param name="second">The second Hashtable.</param>
		public static bool ContentsEqual(Hashtable first, Hashtable second)
		{
			// Sorting both value arrays by name lines up matching declarations regardless of hash
			// order; names and values are then compared with ordinal string equality.
			if (first.Count != second.Count)
			{
				return false;
			}
			int count = first.Count;
			S.CssDeclaration[] firstValues = new S.CssDeclaration[count];
			S.CssDeclaration[] secondValues = new S.CssDeclaration[count];
			first.Values.CopyTo(firstValues, 0);
			second.Values.CopyTo(secondValues, 0);
			Array.Sort(firstValues);
			Array.Sort(secondValues);
			for (int i = 0; i < count; i++)
			{
				if (firstValues[i].Name != secondValues[i].Name)
				{
					return false;
				}
				if (firstValues[i].Value != secondValues[i].Value)
				{
					return false;
				}
			}
			return true;
		}
	}	
}
