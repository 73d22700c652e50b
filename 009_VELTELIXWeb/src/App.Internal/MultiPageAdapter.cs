/*
 * Renders a MultiPage as a one-row, one-cell table that holds every page view. Outside design mode
 * it then emits a client object built from the views' IDs and client IDs and the selected and
 * last-selected indices. The client posts those two indices back as one string, which
 * ApplyPostback splits and writes back to the control. RenderHeader and PrepareRender run before
 * any markup is written, and PrepareRender's result is passed on to ClientScripts.RenderControl.
 */
namespace App.Internal {
    using System.Globalization;
    using System.Web.UI;
    using VELTELIX.Web;

    internal class MultiPageAdapter : WebControlAdapter, IOutputRenderer, IStyledRenderer {
        protected override void ConfigureScripts() {
            base.ConfigureScripts();

            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("C512F7A3-5856-4B4A-AF65-B8D642BAB5E9");
        }

        /// <summary>
        /// The posted value is "last|selected": "0|2" sets LastSelectedIndex to 0 and SelectedIndex
        /// to 2. Both parts are parsed in the invariant culture, and a value with no '|' or with a
        /// non-numeric part throws.
        /// </summary>
        protected override void ApplyPostback(StateEntry _args) {
            MultiPage _mpg = (MultiPage)HostControl;
            string[] _arrs = _args.Value.Split('|');
            int _lastIdx = int.Parse(_arrs[0], CultureInfo.InvariantCulture);
            int _selIdx = int.Parse(_arrs[1], CultureInfo.InvariantCulture);
            _mpg.LastSelectedIndex = _lastIdx;
            _mpg.SelectedIndex = _selIdx;
        }

        /// <summary>Writes the trial notice apart from the output's pending attributes: MultiPage.Render has added the
        /// control's own (its id), which belong to its table.</summary>
        protected override void RenderTrialNotice(HtmlTextWriter writer) {
            // An HtmlTextWriter applies queued attributes to the next tag it begins. The notice is
            // therefore rendered through a fresh writer over a StringWriter, and only its finished
            // text is copied into the output.
            System.IO.StringWriter notice = new System.IO.StringWriter(CultureInfo.InvariantCulture);
            base.RenderTrialNotice(new HtmlTextWriter(notice));
            writer.Write(notice.ToString());
        }

        public void Render(HtmlTextWriter output) {
            MultiPage _mpg = (MultiPage)HostControl;

            bool _bRes = true;
            // In design mode the header and PrepareRender are skipped, and _bRes stays true.
            bool _isDesignMode = IsDesignMode();
            if (! _isDesignMode) {
                RenderHeader(output);
                _bRes = PrepareRender(output);
            }

            //
            // render the inner controls
            if ((_mpg.ID == null)) {
                // With no ID set, the generated ClientID is queued as the table's id.
                output.AddAttribute(HtmlTextWriterAttribute.Id, _mpg.ClientID);
            }
            output.AddAttribute("cellpadding", "0");
            output.AddAttribute("cellspacing", "0");
            output.RenderBeginTag(HtmlTextWriterTag.Table);
            output.RenderBeginTag(HtmlTextWriterTag.Tr);
            output.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            output.RenderBeginTag(HtmlTextWriterTag.Td);

            //
            // render the page views
            int _selIdx = _mpg.SelectedIndex;
            // Every page view is rendered. Each view other than the selected one is first run
            // through IProcessor.Process, so a SelectedIndex that matches no view, such as -1,
            // processes all of them.
            for (int _idx = 0; _idx < _mpg.PageViews.Count; _idx++) {
                PageView _pv = _mpg.PageViews[_idx];
                if (_idx != _selIdx) {
                    ((IProcessor)_pv).Process();
                }
                _pv.RenderControl(output);
            }
            output.RenderEndTag();
            output.RenderEndTag();
            output.RenderEndTag();

            //
            // render the javascript control
            if (! _isDesignMode) {
                string _strAttrs = GetScriptBuffer();
                ClientScripts.RenderControl(this, _bRes, true,
                                            output, GetClientObjectScript(_mpg), null,
                                            "MultiPage", _strAttrs);
            }
        }

        /// <summary>
        /// Builds a constructor call such as new F("mp1", ids, clientIds, 2, 0). F is the name
        /// ClientScripts maps _fx_MultiPage to, and both arrays are serialized in page view order.
        /// The selected index comes before the last one here, which is the reverse of the postback
        /// order.
        /// </summary>
        private static string GetClientObjectScript(MultiPage _pg) {
            string[] _arClientId = new string[_pg.PageViews.Count];
            string[] _arClientId2 = new string[_pg.PageViews.Count];
            for (int i = 0; i < _arClientId.Length; i++) {
                _arClientId[i] = _pg.PageViews[i].ID;
                _arClientId2[i] = _pg.PageViews[i].ClientID;
            }

            return string.Format("new {0}(\"{1}\", {2}, {3}, {4}, {5})",
                                 ClientScripts.GetFunctionName("_fx_MultiPage"), _pg.ClientID,
                                 ClientScripts.Emitter.SerializeObject(_arClientId),
                                 ClientScripts.Emitter.SerializeObject(_arClientId2),
                                 _pg.SelectedIndex, _pg.LastSelectedIndex);
        }
    }
}
