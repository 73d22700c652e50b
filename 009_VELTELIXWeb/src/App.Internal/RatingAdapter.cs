/*
 * Renders a Rating control as a sized container holding one nested div group per star, with each
 * star's fill worked out from Value in tenths. Render writes the header, the stars as a ul/li list
 * with a hidden extra layer per star, then the script files and client script. GetTagName9 returns
 * the same stars as a table, with image URLs passed through GetClientScript, for callbacks. A
 * postback carries an integer that is handed to SetLevel.
 */
namespace App.Internal {
    using System;
    using System.Globalization;
    using System.Web.UI;
    using VELTELIX.Web;

    internal class RatingAdapter : WebControlAdapter, IImageRenderer, IStyledRenderer {
        /// <summary>
        ///   Add client scripts.
        /// </summary>
        protected override void ConfigureScripts() {
            base.ConfigureScripts();

            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("09925713-AE3A-404A-A35A-3EBF991BDF84");
        }

        private VELTELIX.Web.Rating RatingControl {
            get { return (VELTELIX.Web.Rating) HostControl; }
        }

        ///
        /// <summary>
        ///   Handle callback.
        /// </summary>
        protected override void ApplyPostback(StateEntry _args) {
            // The posted value is a plain integer in the invariant culture, and anything else
            // makes int.Parse throw.
            string _value = _args.Value;
            int _iVal = int.Parse(_value, CultureInfo.InvariantCulture);

            ((IIndexSink)RatingControl).SetLevel(_iVal);
        }

        #region IImageRenderer

        ///
        /// <summary>
        ///   Render inner content for callback.
        /// </summary>
        public string GetTagName9() {
            // Renders only the star markup, in table form, into a string, with no header or
            // scripts.
            System.Text.StringBuilder _sb = new System.Text.StringBuilder();
            using (System.IO.StringWriter _sw = new System.IO.StringWriter(_sb))
            using (HtmlTextWriter _writer = new HtmlTextWriter(_sw)) {
                RenderStars(_writer, true);
                _writer.Flush();
                _sw.Flush();
            }
            string _result = _sb.ToString();
            return _result;
        }

        public void Render(HtmlTextWriter writer) {
            // render web control's JS and start tags
            RenderHeader(writer);

            // render the control
            RenderStars(writer, false);

            // Script files are rendered after the stars, and whether they rendered is passed on to
            // ClientScripts.RenderControl.
            bool _bRes = RenderScriptFiles(writer);
            ClientScripts.RenderControl(this, _bRes, true,
                                        writer, null, null, "Rating", GetScriptBuffer());
        }

        #endregion

        private void RenderStars(HtmlTextWriter output, bool isForCallback) {
            output.Write(GetId());

            VELTELIX.Web.Rating _rat = RatingControl;
            IPanelControl _c = RatingControl;

            // Every orientation other than Vertical is laid out horizontally.
            bool _isH = !(_rat.Orientation == VELTELIX.Web.Orientation.Vertical);
            if (_isH) {
                // The container's length along the star axis is the stars plus the gaps between
                // them. For example, 5 stars of 16px with spacing 2 give 5*16 + 4*2 = 88px wide
                // and 16px high, and vertical swaps the axes. The style is set before Render2, so
                // the container picks it up.
                RatingControl.Style["width"] = string.Format("{0}px",
                                                     _rat.MaxStarCount*_rat.StarWidth +
                                                     (_rat.MaxStarCount - 1)*_rat.StarSpacing);
                RatingControl.Style["height"] = string.Format("{0}px",
                                                      _rat.StarHeight);
            }
            else {
                RatingControl.Style["width"] = string.Format("{0}px",
                                                     _rat.StarWidth);
                RatingControl.Style["height"] = string.Format("{0}px",
                                                      _rat.MaxStarCount*_rat.StarHeight +
                                                      (_rat.MaxStarCount - 1)*_rat.StarSpacing);
            }
            _c.Render2(output);
            // This inner div wraps the stars and is closed by RenderEndTag after the star loop.
            output.RenderBeginTag(HtmlTextWriterTag.Div);

            int _marg = _rat.StarSpacing;

            // In table form, a horizontal rating puts every star and spacer cell in one row, and a
            // vertical one gives each its own row. A square spacer of StarSpacing goes before
            // every star but the first, and only when the spacing is positive.
            if (isForCallback) {
                output.Write(
                    "<table dir=\"ltr\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"font-size:1px;\">");
                if (_isH) {
                    output.Write("<tr>");
                }
                for (int _idx = 0; _idx < _rat.MaxStarCount; _idx++) {
                    if (_idx > 0 && _marg > 0) {
                        if (!_isH) {
                            output.Write("<tr>");
                        }
                        output.Write("<td>");
                        output.Write("<div style=\"width:{0}px;height:{0}px;\">&nbsp;</div>",
                                     _marg);
                        output.Write("</td>");
                        if (!_isH) {
                            output.Write("</tr>");
                        }
                    }

                    if (!_isH) {
                        output.Write("<tr>");
                    }
                    output.Write("<td>");
                    _AddInner(output, _idx, true);
                    output.Write("</td>");
                    if (!_isH) {
                        output.Write("</tr>");
                    }
                }
                if (_isH) {
                    output.Write("</tr>");
                }
                output.Write("</table>");
            }
            else {
                // use ul and li tag
                output.Write("<ul dir=\"ltr\" class=\"eo_list\" style=\"font-size:1px;\">");
                // In list form, horizontal items float left and take the spacing as margin-left,
                // while vertical items take it as margin-top. The first item gets none.
                for (int _idx = 0; _idx < _rat.MaxStarCount; _idx++) {
                    if (_isH) {
                        output.Write("<li style=\"float:left;");
                        if (_idx > 0 && _marg > 0) {
                            output.Write("margin-left:{0}px;", _marg);
                        }
                        output.Write("\">");
                    }
                    else {
                        output.Write("<li");
                        if (_idx > 0 && _marg > 0) {
                            output.Write(" style=\"margin-top:{0}px;\"", _marg);
                        }
                        output.Write(">");
                    }
                    _AddInner(output, _idx, false);
                    output.Write("</li>");
                }
                output.Write("</ul>");
            }

            output.RenderEndTag();
            output.Write(GetCssText());
        }

        ///<summary>
        ///  Renders a single star.
        ///</summary>
        ///<param name = "output"></param>
        ///<param name = "index"></param>
        ///<param name = "asTable">if true use table, otherwise use ul-li</param>
        private void _AddInner(HtmlTextWriter output, int index, bool asTable) {
            VELTELIX.Web.Rating _c = RatingControl;
            bool _isReverse = _c.Reverse;
            bool _isH = !(_c.Orientation == VELTELIX.Web.Orientation.Vertical);
            // Value is counted in tenths of a star: 3.46 rounds to 35. Star index i covers tenths
            // i*10 up to i*10+10.
            var _value = (int) Math.Round(_c.Value*10f);

            string _fullSrc = _c.FullStarImageUrl;
            string _emptySrc = _c.EmptyStarImageUrl;

            // Table (callback) form passes both image URLs through GetClientScript.
            if (asTable) {
                _fullSrc = GetClientScript(_fullSrc);
                _emptySrc = GetClientScript(_emptySrc);
            }

            // class for empty star, with css style set
            output.Write("<div id=\"{0}_s{1}_0\"", _c.ClientID, index);
            // The outer layer {id}_s{i}_0 shows the empty star as its background.
            output.Write(" style=\"width:{0}px;height:{1}px;background-image:url({2});",
                         _c.StarWidth, _c.StarHeight, _emptySrc);
            // Relative positioning here anchors the absolutely placed fill layer inside the star
            // when Reverse is on.
            if (_isReverse) {
                output.Write("position:relative;");
            }
            output.Write("\">");

            // sub image class, with init css style set
            output.Write("<div id=\"{0}_s{1}_1\"", _c.ClientID, index);
            if (_isReverse) {
                // Reverse counts from the far end. With 5 stars and 35 tenths, the value becomes
                // 50 - 35 = 15 unfilled tenths, so the fill covers the last 3.5 stars.
                _value = _c.MaxStarCount*10 - _value;
                // A star lying wholly inside the unfilled count hides its fill layer: here index
                // 0, since 10 <= 15.
                if ((index + 1)*10 <= _value) {
                    output.Write(" style=\"display:none;width:{0}px;height:{1}px;",
                                 _c.StarWidth, _c.StarHeight);
                }
                else {
                    int _iWH = _isH ? _c.StarWidth : _c.StarHeight;
                    bool _bWH = false;
                    // A star straddling the boundary gets a partial fill. Index 1 with 16px stars
                    // gives 16*(20-15)/10 = 8px, and the image is shifted -8px so its right half
                    // shows.
                    if (index*10 < _value) {
                        _iWH = _iWH*((index + 1)*10 - _value)/10;
                        _bWH = true;
                    }

                    if (_isH) {
                        output.Write(" style=\"width:{0}px;height:{1}px;background-image:url({2});",
                                     _iWH, _c.StarHeight, _fullSrc);
                        if (_bWH) {
                            output.Write("background-position-x:-{0}px;",
                                         _c.StarWidth - _iWH);
                        }
                    }
                    else {
                        output.Write(" style=\"width:{0}px;height:{1}px;background-image:url({2});",
                                     _c.StarWidth, _iWH, _fullSrc);
                        if (_bWH) {
                            output.Write("background-position-y:-{0}px;",
                                         _c.StarHeight - _iWH);
                        }
                    }
                }
                // The fill is pinned to the right edge (horizontal) or the bottom (vertical), so a
                // partial fill grows from that side.
                output.Write("position:absolute;");
                if (_isH) {
                    output.Write("right:0px;");
                }
                else {
                    output.Write("left:0px;bottom:0px;");
                }
            }
            else {
                // In a forward fill, a star whose first tenth lies above the value hides its fill
                // layer. A value of exactly i*10 is not hidden but gets a width of 0.
                if (_value < index*10) {
                    output.Write(" style=\"display:none;width:{0}px;height:{1}px;",
                                 _c.StarWidth, _c.StarHeight);
                }
                else {
                    int _iWH = _isH ? _c.StarWidth : _c.StarHeight;
                    // Only the star holding the boundary is cut: value 35, index 3 and 16px stars
                    // give 16*(35-30)/10 = 8px. Lower stars keep the full size.
                    if (_value < (index + 1)*10) {
                        _value -= index*10;
                        _iWH = _iWH*_value/10;
                    }

                    if (_isH) {
                        output.Write(" style=\"width:{0}px;height:{1}px;background-image:url({2});",
                                     _iWH, _c.StarHeight, _fullSrc);
                    }
                    else {
                        output.Write(" style=\"width:{0}px;height:{1}px;background-image:url({2});",
                                     _c.StarWidth, _iWH, _fullSrc);
                    }
                }
            }
            output.Write("\">");

            // under cursor
            if (!asTable) {
                // List form adds a hidden full-size layer {id}_s{i}_2, pinned like the fill layer
                // when Reverse is on.
                output.Write("<div id=\"{0}_s{1}_2\" style=\"display:none;width:{2}px;height:{3}px;",
                             _c.ClientID, index, _c.StarWidth, _c.StarHeight);
                if (_isReverse) {
                    output.Write("position:absolute;");
                    if (_isH) {
                        output.Write("top:0px;right:0px;");
                    }
                    else {
                        output.Write("left:0px;bottom:0px;");
                    }
                }
                output.Write("\">");
            }
            output.Write("</div></div></div>");
        }
    }
}
