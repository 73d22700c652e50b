/*
 * Builds default ContentTemplate markup for the spell checker dialog by running
 * SpellCheckerDialog.BuildDialogContent through TemplateBuilder2. Any other template name goes to
 * the base dialog designer.
 */
#pragma warning disable 1591

namespace App.Internal
{
    internal class SpellCheckerTemplateDesigner : DialogDesigner
    {
        protected override string GetTemplateHtml(string templateName)
        {
            if (templateName == "ContentTemplate")
            {
                return new TemplateBuilder2(new ControlAction(VELTELIX.Web.SpellCheckerDialog.BuildDialogContent), this).ToString();
            }

            return base.GetTemplateHtml(templateName);
        }
    }
}
