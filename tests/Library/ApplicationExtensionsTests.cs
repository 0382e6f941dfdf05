/*
 * Checks that GetRDOSession, called on an Outlook Application created for a profile name, returns
 * a Redemption session logged on to that same profile and seeing the mail stored there.
 */
using caltevia.Common.Outlook.Extended.Extensions;
using DalviLioArchivio.Tests.Support;
using Redemption;
using Xunit;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace DalviLioArchivio.Tests.Library
{
    public class ApplicationExtensionsTests
    {
        [Fact]
        public void GetRDOSessionLogsOnToOutlooksProfile()
        {
            string profile = StandInProfile.Create();
            RDOFolder inbox = StandInProfile.Logon(profile).GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            StandInProfile.AddMail(inbox, "Report", "anna@example.com");

            RDOSession session = new Application(profile).GetRDOSession();

            Assert.Equal(profile, session.ProfileName);
            // Items is 1-based, so Items[1] is the single mail added through the first logon.
            Assert.Equal("Report", session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Items[1].Subject);
        }
    }
}
