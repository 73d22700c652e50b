using System;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>
    /// A template (TemplateBuilder) built by code: instantiating it runs the action on the container (the Editor's
    /// tool bar drop downs and its dialogs' contents).
    /// </summary>
    internal class ActionTemplateBuilder : TemplateBuilder
    {
        private readonly ControlAction action;
        private readonly object owner;

        public ActionTemplateBuilder(ControlAction action, object owner)
        {
            this.action = action;
            this.owner = owner;
        }

        public override void InstantiateIn(System.Web.UI.Control container)
        {
            action(container);
        }
    }
}
