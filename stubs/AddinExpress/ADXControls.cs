// Stand-in for Add-in Express's (AddinExpress.MSO) ribbon, command bar and Outlook event components.
namespace AddinExpress.MSO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>Components join the module's container, where the host finds them.</summary>
    public abstract class ADXComponent : Component
    {
        protected ADXComponent(IContainer container)
        {
            container.Add(this);
        }
    }

    public class ADXRibbonTab : ADXComponent
    {
        public ADXRibbonTab(IContainer container) : base(container) { }

        public string Caption { get; set; }
        public List<Component> Controls { get; } = new List<Component>();
        public string Id { get; set; }
        public string IdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonGroup : ADXComponent
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }

        public string Caption { get; set; }
        public List<Component> Controls { get; } = new List<Component>();
        public string Id { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonContextMenu : ADXComponent
    {
        public ADXRibbonContextMenu(IContainer container) : base(container) { }

        public List<string> ContextMenuNames { get; } = new List<string>();
        public List<Component> Controls { get; } = new List<Component>();
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonButton : ADXComponent
    {
        public ADXRibbonButton(IContainer container) : base(container) { }

        public string Caption { get; set; }
        public string Id { get; set; }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool Visible { get; set; } = true;

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Host side: the user clicks the button; context is what Office hands the callback.</summary>
        internal void RaiseOnClick(object context)
        {
            OnClick?.Invoke(this, new RibbonControl(context), false);
        }

        /// <summary>
        /// This carries only Context, whereas Add-in Express's IRibbonControl, like Office's, also
        /// gives the control's Id and Tag, which this stub's interface leaves out.
        /// </summary>
        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(object context)
            {
                Context = context;
            }

            public object Context { get; private set; }
        }
    }

    public class ADXOlExplorerCommandBar : ADXComponent
    {
        public ADXOlExplorerCommandBar(IContainer container) : base(container) { }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public List<Component> Controls { get; } = new List<Component>();
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
    }

    public class ADXCommandBarButton : ADXComponent
    {
        public ADXCommandBarButton(IContainer container) : base(container) { }

        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public int Image { get; set; }
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool Visible { get; set; } = true;

        public event ADXClick_EventHandler Click;

        /// <summary>Host side: the user clicks the button.</summary>
        internal void RaiseClick()
        {
            Click?.Invoke(this);
        }
    }

    public class ADXOutlookAppEvents : ADXComponent
    {
        public ADXOutlookAppEvents(IContainer container) : base(container) { }

        public event ADXEvents_EventHandler Quit;

        /// <summary>Host side: Outlook quits.</summary>
        internal void RaiseQuit()
        {
            Quit?.Invoke(this, EventArgs.Empty);
        }
    }
}
