// Stand-in for Add-in Express's (AddinExpress.MSO) enums, event handler delegates and IRibbonControl.
namespace AddinExpress.MSO
{
    using System;

    public enum ADXRibbons
    {
        msrOutlookExplorer
    }

    public enum ADXRibbonXControlSize
    {
        Large
    }

    public enum ADXOfficeHostApp
    {
        ohaOutlook
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXClick_EventHandler(object sender);

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    /// <summary>The clicked ribbon control as the handler sees it; Context is what the host hands in.</summary>
    public interface IRibbonControl
    {
        object Context { get; }
    }
}
