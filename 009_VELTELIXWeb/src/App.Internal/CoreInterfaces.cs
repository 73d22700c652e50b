using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>The server-control side every VELTELIX.Web control shows its renderer and its wrapper.</summary>
    public interface IContainerControl
    {
        NameValueCollection Attributes { get; }
        bool HasChildren { get; }
        bool IsSelected { get; set; }
        bool HasState();
        object GetState();
        void AddChild(System.Web.UI.Control control);
        void SetText(string text);
        void SetId(string id);
        void Refresh();
        void RenderContent(HtmlTextWriter writer);
        void RenderChildren2(HtmlTextWriter writer);
        void ClearControls();
        void ClearState();
    }

    /// <summary>What a renderer asks of a <see cref="VELTELIX.Web.WebControl"/>: skin, CSS, script file and frame rendering.</summary>
    public interface IPanelControl
    {
        string Title { get; set; }
        string Caption { get; set; }
        string Key { get; }
        bool HasTitle { get; }
        bool IsDirty { get; }
        bool IsReady { get; }
        void Register(string value);
        void SetValues(string[] value);
        void SetGroups(string[][] value);
        void Clear();
        void Render2(HtmlTextWriter writer);
        string GetContent();
        void RenderContent(HtmlTextWriter writer);
        void RenderHeader(HtmlTextWriter writer);
        void RenderFooter(HtmlTextWriter writer);
        void Notify(string arg, EventArgs e);
    }

    /// <summary>Filters the properties a design-time grid shows.</summary>
    public interface IPropertyFilter
    {
        PropertyDescriptor FilterProperty(PropertyDescriptor descriptor);
    }

    /// <summary>A configuration item applied once its settings are read.</summary>
    public interface IInitializable
    {
        void Apply();
    }

    /// <summary>A source a data binding host reads its values from.</summary>
    public interface IScopeProvider
    {
    }

    /// <summary>The four sides of an element (left, right, top, bottom).</summary>
    public enum ResultKind
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
    }

    /// <summary>Marks a property whose change re-renders the design-time view.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DesignMarkerAttribute : Attribute
    {
    }
}

namespace App.Internal
{
    /// <summary>Marks a child control a navigator's read-only control collection accepts (it owns its state).</summary>
    public interface IStateOwner
    {
    }
}
