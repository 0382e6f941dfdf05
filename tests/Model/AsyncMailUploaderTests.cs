/*
 * Drives AsyncMailUploader the way the upload window does. Each test builds an UploadInfo for the
 * inbox of a fresh profile, starts the uploader and waits for the completion callback. It then
 * checks the files that reached the FTP server, the uploaded flag and category on the mails, and
 * the reported state. NewUploader installs a plain synchronization context and resets the
 * completion event, so it runs before Start, and WaitForCompletion then shuts the uploader down
 * and returns the state the callback stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using caltevia.Common.Outlook.Extended.MAPI;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLioArchivio.Tests.Support;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Redemption;
using Xunit;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DalviLioArchivio.Tests.Model
{
    /// <summary>
    /// Runs AsyncMailUploader as the upload window does, on a stand-in profile, against a real FTP
    /// server.
    /// </summary>
    public class AsyncMailUploaderTests : IClassFixture<FtpServer>, IDisposable
    {
        /// <summary>
        /// One server is shared by all tests of the class through the xUnit class fixture, so each
        /// test picks out its own files by prefix.
        /// </summary>
        private readonly FtpServer _ftp;
        private readonly string _profile = StandInProfile.Create();
        private readonly RDOFolder _inbox;
        // A dot, as the prefix box allows, must not cut the remote names short.
        private readonly string _prefix = "T." + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Attachment source files are written here, and the whole directory is removed in Dispose.
        /// </summary>
        private readonly string _files = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The error callback adds to this list from a pool thread, so adding and counting both
        /// lock it.
        /// </summary>
        private readonly List<Exception> _errors = new List<Exception>();
        /// <summary>
        /// Set by the completion callback and reset for each new uploader.
        /// </summary>
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
        /// <summary>
        /// The state passed to the latest completion callback, read only after the event is set.
        /// </summary>
        private CompletionState _state;
        /// <summary>
        /// Taken just before Start, it bounds from below the times found in remote names.
        /// </summary>
        private DateTime _started;

        public AsyncMailUploaderTests(FtpServer ftp)
        {
            _ftp = ftp;
            _inbox = StandInProfile.Logon(_profile).GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            Directory.CreateDirectory(_files);
        }

        public void Dispose()
        {
            Directory.Delete(_files, true);
            // Removes any hold a test left on the shared server, so the next test's uploads are
            // not stopped.
            _ftp.Release();
        }

        [Fact]
        public void FolderUploadSendsUnflaggedMailThenFlagsIt()
        {
            RDOMail uploaded = StandInProfile.AddMail(_inbox, "Old", "bob@example.com");
            // This mail is already flagged as uploaded, so the folder upload skips it and only
            // Offer's two files arrive.
            uploaded.SetValue(MAPIPropertyDescriptions.UploadedToDalvilioPropertyDescription, true);
            uploaded.Save();
            RDOMail mail = StandInProfile.AddMail(_inbox, "Offer", "alice@example.com");
            // A folder item uploads the mails in it; the proxy names the inbox by entry ID and
            // store ID.
            var uploadInfo = NewUploadInfo(new MapiItemProxy { Type = MapiItemType.Folder, EntryID = _inbox.EntryID, StoreID = _inbox.StoreID });

            Assert.Equal(CompletionState.Success, Run(uploadInfo));

            // Two files, the mail as .msg and its metadata as .txt, sharing one base name.
            List<string> files = _ftp.Received(_prefix, 2);
            AssertRemoteNames(files, ".msg", ".txt");
            Assert.Equal(Path.GetFileNameWithoutExtension(files[0]), Path.GetFileNameWithoutExtension(files[1]));
            Assert.Contains("Offer", File.ReadAllText(Path.Combine(_ftp.Root, files[0])));
            // The metadata lines come from UploadInfo: room index 2, then search terms of sender,
            // subject, sent time (formatted in the current culture) and the configured terms, then
            // the three option flags, of which only the first-page one was set.
            Assert.Equal(new[]
            {
                "Room=2",
                String.Format("SearchTerms=alice@example.com; Offer; {0}; contract", mail.SentOn),
                "SaveContentOfFirstPageAsSearchTerms=True",
                "SaveContentOfAllPagesAsSearchTerms=False",
                "KeepOriginalPdfFormat=False"
            }, Metadata(files[1]));
            Assert.True(IsFlagged(mail));
            // Reading through a new logon shows the category that was stored, not the state of the
            // cached object.
            Assert.Equal(DalviLio.Archivio.MOP.Common.Stringresources.Category_Name_Archived, Reopen(mail).Categories);

            // A second run over the same folder finds only flagged mail and reports NoTasks.
            Assert.Equal(CompletionState.NoTasks, Run(uploadInfo));
        }

        [Fact]
        public void SingleMailIsFlaggedButMailOfSingleAttachmentIsNot()
        {
            RDOMail mail = StandInProfile.AddMail(_inbox, "Offer", "alice@example.com");
            RDOMail scan = StandInProfile.AddMail(_inbox, "Scan", "carol@example.com", WriteFile("invoice.pdf"));

            // Two items in one run: the whole first mail, then only attachment number 1 of Scan.
            Assert.Equal(CompletionState.Success, Run(NewUploadInfo(Item(mail),
                new MapiItemProxy { Type = MapiItemType.Attachment, EntryID = scan.EntryID, StoreID = _inbox.StoreID, AttachmentNumber = 1 })));

            List<string> files = _ftp.Received(_prefix, 4);
            // Files go item by item: the mail's .msg and .txt, then the attachment's .pdf and
            // .txt.
            AssertRemoteNames(files, ".msg", ".txt", ".pdf", ".txt");
            Assert.Equal("%PDF-1.4 invoice.pdf", File.ReadAllText(Path.Combine(_ftp.Root, files[2])));
            // For an attachment, the search terms are its file name and the configured terms,
            // without sender, subject or sent time.
            Assert.Equal("SearchTerms=invoice.pdf; contract", Metadata(files[3])[1]);
            Assert.True(IsFlagged(mail));
            // Uploading only an attachment leaves its mail unflagged.
            Assert.False(IsFlagged(scan));
        }

        [Fact]
        public void AttachmentOptionsAddPdfWordAsPdfAndExcelWithCsvTerms()
        {
            // Four attachments: a PDF, a Word and an Excel file built with Open XML, and a text
            // file that no option selects.
            RDOMail mail = StandInProfile.AddMail(_inbox, "Documents", "alice@example.com",
                WriteFile("report.pdf"), WriteWordFile("letter.docx"), WriteExcelFile("table.xlsx"), WriteFile("notes.txt"));
            UploadInfo uploadInfo = NewUploadInfo(Item(mail));
            uploadInfo.ArchivePdfsSeperately = true;
            uploadInfo.ArchiveWordFilesSeperatelyAsPdf = true;
            uploadInfo.ArchiveExcelFilesSeperately = true;

            Assert.Equal(CompletionState.Success, Run(uploadInfo));

            // Data files first, then the metadata files in reverse order; four distinct base names.
            List<string> files = _ftp.Received(_prefix, 8);
            // The .msg, the PDF as sent, the Word file converted to .pdf, the .xlsx, then four
            // metadata files; notes.txt is not uploaded on its own.
            AssertRemoteNames(files, ".msg", ".pdf", ".pdf", ".xlsx", ".txt", ".txt", ".txt", ".txt");
            // Four base names mean each data file shares its name only with its own metadata file.
            Assert.Equal(4, files.Select(Path.GetFileNameWithoutExtension).Distinct().Count());
            Assert.Equal("%PDF-1.4 report.pdf", File.ReadAllText(Path.Combine(_ftp.Root, files[1])));
            string letter = File.ReadAllText(Path.Combine(_ftp.Root, files[2]));
            Assert.StartsWith("%PDF-", letter);
            // The converted letter carries its text through a PDF text-showing operator.
            Assert.Contains("(Dear Sir) Tj", letter);
            // The Excel metadata shares the .xlsx base name, and its terms add the sheet as CSV:
            // row 1 gives the quoted cell with its comma, an empty field for the missing B1, and
            // 42, then row 2 gives x, each row followed by a space.
            Assert.Equal("SearchTerms=table.xlsx; contract; \"Gerät, neu\",,42 x ", Metadata(Path.ChangeExtension(files[3], ".txt"))[1]);
        }

        [Fact]
        public void RefusedLoginEndsInErrorCallbackAndError()
        {
            RDOMail mail = StandInProfile.AddMail(_inbox, "Offer", "alice@example.com");
            UploadInfo uploadInfo = NewUploadInfo(Item(mail));
            // A wrong password makes the server refuse the login.
            uploadInfo.Password = "wrong";

            Assert.Equal(CompletionState.Error, Run(uploadInfo));

            // Both callbacks are posted to the thread pool, so the error one may come second.
            Assert.True(SpinWait.SpinUntil(() => { lock (_errors) return _errors.Count == 1; }, 5000));
            // The refused login reaches the error callback as a WebException.
            Assert.IsType<WebException>(_errors[0]);
            Assert.False(IsFlagged(mail));
        }

        [Fact]
        public void PausedUploadWaitsBeforeTaskUntilContinued()
        {
            RDOMail mail = StandInProfile.AddMail(_inbox, "Offer", "alice@example.com");
            AsyncMailUploader uploader = NewUploader(NewUploadInfo(Item(mail)));
            // Pausing before Start makes the worker wait before its first task.
            uploader.PauseUpload();
            uploader.Start();

            // A second without completion shows the worker is waiting.
            Assert.False(_completed.Wait(1000));
            // A count of 0 returns at once with whatever has arrived, here nothing.
            Assert.Empty(_ftp.Received(_prefix, 0));

            uploader.ResumeUpload();
            Assert.Equal(CompletionState.Success, WaitForCompletion(uploader));
            Assert.True(IsFlagged(mail));
        }

        [Fact]
        public void ShutdownWhilePausedEndsShutdown()
        {
            RDOMail mail = StandInProfile.AddMail(_inbox, "Offer", "alice@example.com");
            AsyncMailUploader uploader = NewUploader(NewUploadInfo(Item(mail)));
            uploader.PauseUpload();
            uploader.Start();
            Assert.False(_completed.Wait(1000));

            // Shutdown while paused must finish within 5 s instead of running the waiting task.
            Assert.True(uploader.Shutdown(5000));

            Assert.Equal(CompletionState.Shutdown, WaitForCompletion(uploader));
            Assert.Empty(_ftp.Received(_prefix, 0));
            Assert.False(IsFlagged(mail));
        }

        [Fact]
        public void ShutdownDuringTheLastTaskLeavesTheMailUnflaggedAndEndsShutdown()
        {
            // Two data files: the stop during the first is seen before the second.
            RDOMail mail = StandInProfile.AddMail(_inbox, "Scan", "carol@example.com", WriteFile("invoice.pdf"));
            UploadInfo uploadInfo = NewUploadInfo(Item(mail));
            uploadInfo.ArchivePdfsSeperately = true;
            AsyncMailUploader uploader = NewUploader(uploadInfo);
            // The server waits at its next store until released, so the shutdown request arrives
            // in the middle of the upload.
            _ftp.Hold();
            uploader.Start();
            Assert.True(_ftp.WaitUntilHolding());

            // A zero timeout returns false while the first file is still held.
            Assert.False(uploader.Shutdown(0));
            _ftp.Release();
            // After release the .msg completes, the stop is seen before the PDF, and Shutdown
            // returns within 10 s.
            Assert.True(uploader.Shutdown(10000));

            Assert.Equal(new[] { ".msg" }, _ftp.Received(_prefix, 1).Select(Path.GetExtension));
            Assert.False(IsFlagged(mail));
            Assert.Equal(CompletionState.Shutdown, WaitForCompletion(uploader));
        }

        #region Support

        /// <summary>
        /// Each remote name is the whole prefix, the 24-hour time of the run and the extension.
        /// </summary>
        private void AssertRemoteNames(List<string> files, params string[] extensions)
        {
            Assert.Equal(extensions, files.Select(Path.GetExtension));
            foreach (string file in files)
            {
                Assert.StartsWith(_prefix + "_", file);
                // Substring drops the prefix and its underscore, and the rest must match the
                // format exactly or ParseExact throws.
                DateTime time = DateTime.ParseExact(Path.GetFileNameWithoutExtension(file).Substring(_prefix.Length + 1),
                    "yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture);
                Assert.InRange(time, _started.AddSeconds(-1), DateTime.Now);
            }
        }

        private UploadInfo NewUploadInfo(params MapiItemProxy[] items)
        {
            // Settings common to every test: this test's profile and prefix, the local server and
            // its account, room index 2, the configured search terms, and first-page terms on,
            // with the other options left at their defaults.
            return new UploadInfo
            {
                CurrentProfileName = _profile,
                FilenamePrefix = _prefix,
                CurrentServerAddress = "127.0.0.1",
                Port = _ftp.Port,
                UserName = FtpServer.UserName,
                Password = FtpServer.Password,
                ServerRoomIndex = 2,
                SearchTerms = "contract",
                SaveContentOfFirstPageAsSearchTerms = true,
                ItemsToUpload = items.ToList()
            };
        }

        private MapiItemProxy Item(RDOMail mail)
        {
            // The store ID is the inbox's, which holds every mail these tests create.
            return new MapiItemProxy { Type = MapiItemType.Item, EntryID = mail.EntryID, StoreID = _inbox.StoreID };
        }

        /// <summary>
        /// As UploadWindowViewModel joins it; a plain context runs the callbacks without a message loop.
        /// </summary>
        private AsyncMailUploader NewUploader(UploadInfo uploadInfo)
        {
            // With a plain context on the test thread, callbacks posted to it run on the thread
            // pool, which is why an error callback may arrive after completion.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // Reset so that a completion from an earlier uploader cannot satisfy the next wait.
            _completed.Reset();
            // Status updates are ignored, errors are collected, and completion stores the state
            // before signalling the test.
            return new AsyncMailUploader(uploadInfo.CurrentProfileName, uploadInfo, status => { },
                ex => { lock (_errors) _errors.Add(ex); },
                (state, info) => { _state = state; _completed.Set(); });
        }

        private CompletionState Run(UploadInfo uploadInfo)
        {
            AsyncMailUploader uploader = NewUploader(uploadInfo);
            _started = DateTime.Now;
            uploader.Start();
            return WaitForCompletion(uploader);
        }

        private CompletionState WaitForCompletion(AsyncMailUploader uploader)
        {
            // Sixty seconds bounds a run that never completes.
            Assert.True(_completed.Wait(60000));
            uploader.Shutdown();
            // However the run ended, it no longer counts as running.
            Assert.False(uploader.IsUploadRunning());
            return _state;
        }

        private string[] Metadata(string remoteFile)
        {
            return File.ReadAllLines(Path.Combine(_ftp.Root, remoteFile), Encoding.UTF8);
        }

        private RDOMail Reopen(RDOMail mail)
        {
            // A new logon reads the stored item, not the test's cached object.
            return StandInProfile.Logon(_profile).GetMessageFromID(mail.EntryID, _inbox.StoreID);
        }

        private bool IsFlagged(RDOMail mail)
        {
            bool flagged;
            // A mail without the flag property counts as unflagged.
            return Reopen(mail).TryGetValue(MAPIPropertyDescriptions.UploadedToDalvilioPropertyDescription, out flagged) && flagged;
        }

        private string WriteFile(string name)
        {
            string path = Path.Combine(_files, name);
            // The PDF header plus the file name make each file's content distinct, so tests can
            // compare uploaded bytes exactly.
            File.WriteAllText(path, "%PDF-1.4 " + name);
            return path;
        }

        private string WriteWordFile(string name)
        {
            string path = Path.Combine(_files, name);
            using (var document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                // One paragraph whose text must show up in the converted PDF.
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(
                    new W.Paragraph(new W.Run(new W.Text("Dear Sir")))));
            }
            return path;
        }

        private string WriteExcelFile(string name)
        {
            string path = Path.Combine(_files, name);
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new S.Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                // Row 1 has A1 and C1 but no B1, which yields the empty middle CSV field, and the
                // comma in A1 forces quoting.
                worksheetPart.Worksheet = new S.Worksheet(new S.SheetData(
                    new S.Row(InlineCell("A1", "Gerät, neu"), new S.Cell { CellReference = "C1", CellValue = new S.CellValue("42") }),
                    new S.Row(InlineCell("A2", "x"))));
                // The sheet is listed in the workbook so that the worksheet part can be found when
                // the file is read.
                workbookPart.Workbook.AppendChild(new S.Sheets(new S.Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Sheet1" }));
            }
            return path;
        }

        private static S.Cell InlineCell(string reference, string text)
        {
            // An inline string keeps the text in the cell itself, so the workbook needs no shared
            // string table.
            return new S.Cell { CellReference = reference, DataType = S.CellValues.InlineString, InlineString = new S.InlineString(new S.Text(text)) };
        }

        #endregion
    }
}
