/*
 * Tests for the second archiving settings page: how it settles the two search-term options that
 * exclude each other when both are stored, how a new choice is written to both the UploadInfo and
 * the stored settings, and when search terms are needed before moving on.
 */
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls;
using DalviLioArchivio.Tests.Support;
using Xunit;

namespace DalviLioArchivio.Tests.UI
{
    /// <summary>
    /// Same collection as the other stored-settings tests, so stored values are never changed by
    /// two tests at once.
    /// </summary>
    [Collection(StoredSettingsTestBase.Collection)]
    public class SecondArchivingSettingsUserControlViewModelTests : StoredSettingsTestBase
    {
        [Fact]
        public void FirstPageAndAllPagesStayExclusive()
        {
            // Both options stored as true; on loading, the all-pages option is expected to win and
            // first-page to read false.
            Configurator.SaveFirstPageAsSearchTerms = true;
            Configurator.SaveAllPagesAsSearchTerms = true;
            var uploadInfo = new UploadInfo();

            var viewModel = new SecondArchivingSettingsUserControlViewModel(uploadInfo);

            Assert.False(viewModel.SaveContentOfFirstPageAsSearchTerms);
            Assert.True(viewModel.SaveContentOfAllPagesAsSearchTerms);

            // Choosing first-page must clear all-pages in the UploadInfo and in the stored
            // settings alike.
            viewModel.SaveContentOfFirstPageAsSearchTerms = true;

            Assert.True(uploadInfo.SaveContentOfFirstPageAsSearchTerms);
            Assert.False(uploadInfo.SaveContentOfAllPagesAsSearchTerms);
            Assert.True(Configurator.SaveFirstPageAsSearchTerms);
            Assert.False(Configurator.SaveAllPagesAsSearchTerms);
        }

        [Fact]
        public void CanMoveNextNeedsSearchTermsUnlessOptional()
        {
            var viewModel = new SecondArchivingSettingsUserControlViewModel(new UploadInfo());

            Assert.False(viewModel.CanMoveNext());
            // Whitespace alone counts as no search terms.
            viewModel.SearchTerms = " ";
            Assert.False(viewModel.CanMoveNext());
            viewModel.SearchTerms = "invoice";
            Assert.True(viewModel.CanMoveNext());
            // Passing true as the second argument makes search terms optional, so a page with none
            // can still move on.
            Assert.True(new SecondArchivingSettingsUserControlViewModel(new UploadInfo(), true).CanMoveNext());
        }
    }
}
