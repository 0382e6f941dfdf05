using System;
using System.IO;
using Redemption;

namespace DalviLioArchivio.Tests.Support
{
    /// <summary>
    /// Fresh stand-in profiles for tests, all under one temporary root that is set once into
    /// REDEMPTION_PROFILES for the whole test process.
    /// </summary>
    public static class StandInProfile
    {
        public const string StoreName = "Mailbox - Test User";

        private static readonly string _root = CreateRoot();

        private static string CreateRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "standin-profiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("REDEMPTION_PROFILES", root);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(root)) Directory.Delete(root, true); };
            return root;
        }

        /// <summary>
        /// A new profile of its own with one store holding an empty Inbox; returns its name.
        /// </summary>
        public static string Create()
        {
            string name = "profile-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(_root, name, StoreName, "Inbox"));
            return name;
        }

        /// <summary>
        /// A session logged on to the profile through the loader, as the product code makes one.
        /// </summary>
        public static RDOSession Logon(string profileName)
        {
            RDOSession session = RedemptionLoader.CreateRDOSession();
            session.Logon(profileName);
            return session;
        }

        /// <summary>
        /// Puts a saved mail into the folder, with the files given as its attachments.
        /// </summary>
        public static RDOMail AddMail(RDOFolder folder, string subject, string sender, params string[] attachmentFiles)
        {
            RDOMail mail = folder.Items.Add("IPM.Note");
            mail.Subject = subject;
            mail.SenderEmailAddress = sender;
            mail.SentOn = DateTime.Now;
            foreach (string file in attachmentFiles)
            {
                mail.Attachments.Add(file);
            }
            mail.Save();
            return mail;
        }
    }
}
