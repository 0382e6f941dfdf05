// Stand-in for Add-in Express's ADXAddinModule (AddinExpress.MSO): the module that Office loads, with its host side.
namespace AddinExpress.MSO
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    public class ADXAddinModule : Component
    {
        private const string OutlookAddinsKey = @"Software\Microsoft\Office\Outlook\Addins";

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        public object HostApplication { get; private set; }

        public string AddinName { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXEvents_EventHandler AddinStartupComplete;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        /// <summary>Outlook loads the add-ins listed under its add-in key (LoadBehavior 3: at startup).</summary>
        public static void ADXRegister(Type t)
        {
            // This registers under Outlook's key only, ignoring SupportedApps, and writes only
            // LoadBehavior, whereas Add-in Express registers the add-in for each host named in
            // SupportedApps.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OutlookAddinsKey + @"\" + GetProgId(t)))
            {
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(OutlookAddinsKey + @"\" + GetProgId(t), false);
        }

        private static string GetProgId(Type t)
        {
            var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return progId != null ? progId.Value : t.FullName;
        }

        #region Host side
        /// <summary>Host side: Outlook has loaded the add-in and hands in its Application object.</summary>
        public void HostConnect(object hostApplication)
        {
            HostApplication = hostApplication;
        }

        public void HostStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Host side: clicks the control held in the module's field of that name.</summary>
        public void HostClick(string controlName, object context)
        {
            FieldInfo field = GetType().GetField(controlName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field == null)
                throw new ArgumentException("No control named " + controlName, "controlName");

            object control = field.GetValue(this);
            var ribbonButton = control as ADXRibbonButton;
            if (ribbonButton != null)
                ribbonButton.RaiseOnClick(context);
            else
                ((ADXCommandBarButton)control).RaiseClick();
        }

        public void HostQuit()
        {
            foreach (ADXOutlookAppEvents events in GetContainer().Components.OfType<ADXOutlookAppEvents>())
                events.RaiseQuit();
        }
        #endregion Host side
    }
}
