using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>A control that raises callbacks (Callback, CallbackPanel): what CallbackRenderer asks of it.</summary>
    public interface ICallbackControl
    {
        object SaveState();
        bool HasPendingCallback();
        CallbackEventArgs CreateCallbackArgs(HtmlTextWriter output, string triggerId, string parameter);
        void HandleCallback(CallbackEventArgs e);
        bool CallbackEnabled { get; set; }
        CallbackTriggerCollection Triggers2 { get; set; }
        void ClearCallback();
        /// <summary>Script module types to render with the callback.</summary>
        string CallbackArgument { get; }
        /// <summary>Callback group name.</summary>
        string CallbackResult { get; }
        bool IsRenderable { get; }
        void LoadState(SerializableStateBag state);
        void Render3(HtmlTextWriter writer);
    }

    /// <summary>The callback renderer as its controls see it.</summary>
    public interface ICallbackSource
    {
        bool EnableCallback { get; }
        bool IsCallbackActive { get; }
        void Render(HtmlTextWriter writer);
        void SetState(string url);
        CallbackTrigger Trigger { get; }
        void SetArgs(string key, string script, bool wrapInScriptTag);
    }


    /// <summary>A renderer hooked into the page's output (callback responses, ASPXToPDF).</summary>
    internal interface IValidatable
    {
        string Name { get; }
        bool Validate(ArrayList controls);
        bool WriteTo(HttpResponse response, string html);
    }

    /// <summary>A dialog rendered in pieces by its renderer.</summary>
    public interface IRenderableBlock
    {
        void RenderStart(HtmlTextWriter w);
        void RenderEnd(HtmlTextWriter w);
        void RenderBody2(HtmlTextWriter w);
        void Finish();
        MessageBoxSpec GetStateProvider();
    }


    /// <summary>Editor parts its renderer places.</summary>
    public interface IControlHost
    {
        void Finish();
        System.Web.UI.Control GetHeader();
        System.Web.UI.Control GetFooter();
        System.Web.UI.Control GetBody();
        void SetTitle(string value);
        void SetStyle(string value);
        void SetScript(string value);
        string GetValue(string value);
    }

    public interface ISplitterPane
    {
        void SetSize(int width, int height);
        void SetState(SplitterPaneState state);
    }

    public interface ISelectable
    {
        void Select(string word);
    }

    /// <summary>ASPXToPDF as the PDF output hook sees it.</summary>
    public interface IArchiveWriter
    {
        void Write(object state);
        bool SaveFile(string html, Stream output);
    }

    public interface IStateRenderer
    {
        void Render(object context, HttpResponse response, string fileName, NameValueCollection args);
        void Reset();
    }

    public interface IPairTarget
    {
        void SetPair(string selectedFolder, string selectedFile);
    }

    public interface INameSink
    {
        void SetName(string data);
    }

    public interface IStringSink
    {
        void WriteText(string val);
    }

    /// <summary>A control that settles its skin and items before it renders (ToolBar).</summary>
    public interface IFinishable
    {
        void Finish();
    }

    public interface IAvailable
    {
        bool IsAvailable();
    }

    public interface IToolTipRenderer : IStyledRenderer
    {
    }

    public interface IFlyoutFeature : IStyledRenderer
    {
    }

    public interface IDialogRenderer : IStyledRenderer
    {
    }

    /// <summary>Upload session states (negative: not uploading).</summary>
    public enum Priority
    {
        MinusFive = -5,
        MinusFour = -4,
        MinusThree = -3,
        MinusTwo = -2,
        MinusOne = -1
    }
}
