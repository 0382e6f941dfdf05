using System;
using System.Collections.Generic;
using DalviLio.Archivio.MOP.OutlookAddin;
using Redemption;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost
{
    /// <summary>
    /// Does what Outlook and Add-in Express do for the add-in and no more: opens the profile, loads
    /// the module, hands it the Application, raises startup, clicks one control, quits.
    /// Usage: OutlookHost multi|single|attachment|category [profile]; REDEMPTION_PROFILES names the
    /// folder of profiles.
    /// </summary>
    internal static class Program
    {
        // The module's controls behind each command-line name.
        private static readonly Dictionary<string, string> Controls = new Dictionary<string, string>
        {
            { "multi", "btnArchivioMop" },
            { "single", "btnSingleUpload" },
            { "attachment", "btnUploadAttachment" },
            { "category", "btnCategoryColor" }
        };

        private static int Main(string[] args)
        {
            if (args.Length < 1 || !Controls.ContainsKey(args[0]))
            {
                Console.Error.WriteLine("Usage: OutlookHost multi|single|attachment|category [profile]");
                return 2;
            }
            string profile = args.Length > 1 ? args[1] : "profile";

            var outlook = new Application(profile);
            var module = new AddinModule();
            module.HostConnect(outlook);
            module.HostStartupComplete();

            // The user selects the first mail of the Inbox; for an attachment, the first attachment
            // of the first mail that has one.
            var session = new RDOSession();
            session.Logon(profile);
            RDOItems items = session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items;
            RDOMail mail = items[1];
            var explorer = outlook.ActiveExplorer();
            object context = explorer;
            if (args[0] == "attachment")
            {
                for (int i = 2; mail.Attachments.Count == 0; i++)
                    mail = items[i];
                explorer.SetAttachmentSelection(mail.Attachments[1]);
                context = explorer.AttachmentSelection;
            }
            explorer.SetSelection(mail);
            try
            {
                module.HostClick(Controls[args[0]], context);
            }
            catch (Exception ex)
            {
                // Office reports an exception out of an add-in's handler and goes on.
                Console.Error.WriteLine("The add-in's handler failed: " + ex.Message);
            }

            module.HostQuit();
            return 0;
        }
    }
}
