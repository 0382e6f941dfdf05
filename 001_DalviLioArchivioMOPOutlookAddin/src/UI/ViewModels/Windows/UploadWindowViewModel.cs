using DalviLio.Archivio.MOP.Common;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.MVVMFoundation;
using caltevia.Common.WPF.MVVM.ViewModels.Base;
using NLog;
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Windows
{
    /// <summary>
    /// Runs one upload and shows its progress. It supports pausing, resuming and cancelling, and
    /// persists the upload info so an interrupted session can be resumed.
    /// </summary>
    public class UploadWindowViewModel : DialogViewModelBase
    {
        #region Fields
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly Stopwatch _uploadTimeElapsedStopwatch = new Stopwatch();
        private bool _isSingleUpload = false;
        private bool _isSingleAttachmentUpload = false;
        private TimeSpan _timeRemaining;
        private int _mailsUploaded;
        private int _mailsTotal;
        private bool _isPaused;
        private ICommand _pauseCommand;

        #endregion

        #region Constructor
        public UploadWindowViewModel(UploadInfo uploadInfo, bool isSingleUpload = false, bool isSingleAttachmentUpload = false)
        {
            _isSingleUpload = isSingleUpload;
            _isSingleAttachmentUpload = isSingleAttachmentUpload;
            // The uploader reports back only through these three callbacks. The order below
            // matters: the info is persisted before the upload starts, so a crash mid-upload still
            // leaves a resumable session.
            AsyncMailUploader = new AsyncMailUploader(uploadInfo.CurrentProfileName,  uploadInfo,
                OnStatusCallback,
                OnErrorCallback,
                OnCompletedCallback);

            UploadSessionManager.PersistUploadInfo(uploadInfo);

            //start timer to calculate remaining upload time
            _uploadTimeElapsedStopwatch.Start();
            // The stopwatch is started before the uploader, so the first status report already
            // sees a non-zero elapsed time.
            AsyncMailUploader.Start();
        }
        #endregion

        #region Properties
        public AsyncMailUploader AsyncMailUploader { get; private set; }

        #endregion

        #region Private methods
        /// <summary>
        /// Persisted info is cleared on success, cancel and no-tasks. It is kept on shutdown and
        /// error, so those sessions can be resumed later.
        /// </summary>
        private void OnCompletedCallback(CompletionState result, UploadInfo uploadInfo)
        {
            switch (result)
            {
                case CompletionState.Success:
                    _logger.Info("Upload completed successfully!");
                    if (_isSingleUpload)
                        MessageBoxHelper.ShowInfo(Stringresources.UploadWindowViewModel_OnCompletedCallback_SingleUploadCompletedSuccessfully);
                    else if (_isSingleAttachmentUpload)
                       MessageBoxHelper.ShowInfo(Stringresources.UploadWindowViewModel_OnCompletedCallback_AttachmentUploadSuccessfully);
                    else
                        MessageBoxHelper.ShowInfo(Stringresources.UploadWindowViewModel_OnCompletedCallback_UploadCompletedSuccessfully);
                    UploadSessionManager.ClearPersistedUploadInfo();
                    break;
                case CompletionState.Cancelled:
                    _logger.Info("Upload was cancelled.");
                    UploadSessionManager.ClearPersistedUploadInfo();
                    break;
                case CompletionState.NoTasks:
                    _logger.Info("No mails were found (which were not uploaded yet).");
                    MessageBoxHelper.ShowInfo(Stringresources.UploadWindowViewModel_UploadWindowViewModel_NoMailsFound);
                    UploadSessionManager.ClearPersistedUploadInfo();
                    break;
                // The persisted session is intentionally left in place so that the upload can
                // resume after restart.
                case CompletionState.Shutdown:
                    _logger.Info("Upload was cancelled because a shutdown is in progress.");
                    break;
                case CompletionState.Error:
                    break;
                default:
                    // Any new CompletionState value must be handled here, or it throws.
                    throw new ArgumentOutOfRangeException("result");
            }

            // In every handled state the window closes through accept after the stopwatch stops.
            _uploadTimeElapsedStopwatch.Stop();
            ExecuteAccept();
        }

        private void OnErrorCallback(Exception ex)
        {
            // The window is closed first, and the message box appears afterwards.
            _logger.ErrorException("Error during upload!", ex);
            _uploadTimeElapsedStopwatch.Stop();
            ExecuteAccept();

            MessageBoxHelper.ShowInfo(Stringresources.UploadWindowViewModel_OnCompletedCallback_ErrorWhileUploading);
        }

        /// <summary>
        /// Estimate: elapsed ticks times (1 - Progress) divided by Progress. For example, 10 minutes
        /// elapsed at Progress 0.25 gives 30 minutes. With no progress the value is zero, which
        /// avoids dividing by zero.
        /// </summary>
        private void OnStatusCallback(UploadStatusCallback uploadStatusCallback)
        {
            MailsTotal = uploadStatusCallback.ItemsTotal;
            MailsUploaded = uploadStatusCallback.ItemsCompleted;
            TimeRemaining = uploadStatusCallback.Progress > 0 ?
                                TimeSpan.FromTicks((long)(_uploadTimeElapsedStopwatch.Elapsed.Ticks * (1d - uploadStatusCallback.Progress) / uploadStatusCallback.Progress))
                                    : TimeSpan.Zero;
        }
        #endregion

        #region Bindings
        /// <summary>
        /// Gets/sets the remaining upload time
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get { return _timeRemaining; }
            set
            {
                _timeRemaining = value;
                // The caption is derived from this value, so it must be notified too.
                RaisePropertyChanged("TimeRemaining");
                RaisePropertyChanged("TimeCounterCaption");
            }
        }
        /// <summary>
        /// Gets the caption to display the count of the already uploaded mails as a string
        /// </summary>
        public string MailCounterCaption
        {
            get
            {
                // Until the total is known (zero or less), a "preparing" text is shown instead of
                // a count.
                if (MailsTotal <= 0)
                    return Stringresources.UploadWindowViewModel_MailCounterCaption_PreparingUpload;

                return string.Format(UploadWindowResources.Textblock_Caption_MailCounter, MailsUploaded, MailsTotal);
            }
        }
        /// <summary>
        /// Gets the caption to display the remaining upload time
        /// </summary>
        public string TimeCounterCaption
        {
            get
            {
                // While paused, the time estimate is replaced by a paused notice.
                if (_isPaused)
                    return Stringresources.UploadWindowViewModel_TimeCounterCaption_UploadPaused;
                // Hours are not wrapped at 24. For example, 26.5 hours is shown as "26:30", and
                // minutes always take two digits.
                return string.Format(UploadWindowResources.Textblock_Caption_TimeCounter, string.Format("{0}:{1:D2}", (int)TimeRemaining.TotalHours, TimeRemaining.Minutes));
            }
        }

        /// <summary>
        /// Gets/sets the amount of already uploaded mails
        /// </summary>
        public int MailsUploaded 
        {
            get { return _mailsUploaded; } 
            set 
            { 
                // The counter caption and progress depend on this value and are notified with it.
                _mailsUploaded = value;
                RaisePropertyChanged("MailsUploaded");
                RaisePropertyChanged("MailCounterCaption");
                RaisePropertyChanged("UploadProgress");
            }
        }

        /// <summary>
        /// Gets/sets the total amount of mails
        /// </summary>
        public int MailsTotal
        {
            get { return _mailsTotal; }
            set
            {
                // Both captions and progress depend on the total, so all three are notified.
                _mailsTotal = value;
                RaisePropertyChanged("MailsTotal");
                RaisePropertyChanged("MailCounterCaption");
                RaisePropertyChanged("UploadProgress");
            }
        }
        /// <summary>
        /// Gets the upload progress as double value between and including 0 and 100
        /// </summary>
        public double UploadProgress { get { return (double)(_mailsUploaded * 100) / _mailsTotal; } }

        /// <summary>
        /// Determines wether this uploader instance is currently paused or not
        /// </summary>
        public bool IsPaused
        {
            // The setter drives the uploader itself, so setting it is an action, not just state.
            get { return _isPaused; }
            set
            {
                //Is null when we load settings from a backup. If so there is no process running.
                if(AsyncMailUploader == null)
                    return;
                //pause upload if we want to pause upload
                if (value)
                {
                    // The stopwatch is stopped on pause, so the paused time is not counted.
                    AsyncMailUploader.PauseUpload();
                    _uploadTimeElapsedStopwatch.Stop();
                }
                else
                {
                    //resume the upload if we want to continue the current process
                    AsyncMailUploader.ResumeUpload();
                    _uploadTimeElapsedStopwatch.Start();
                }
                // The field is updated only after the uploader call, so the captions read the new
                // state.
                _isPaused = value;
                RaisePropertyChanged("PauseContinueButtonCaption");
                RaisePropertyChanged("TimeCounterCaption");
                RaisePropertyChanged("IsPaused");
            }
        }
        /// <summary>
        /// Gets the caption for the pause/continue button depending of the current status
        /// </summary>
        public string PauseContinueButtonCaption
        {
            get
            {
                if(!_isPaused)
                    return UploadWindowResources.Button_Caption_Pause;

                return UploadWindowResources.Button_Caption_Continue;
            }
        }

        /// <summary>
        /// Gets the command to continue the upload or pause it
        /// </summary>
        public ICommand PauseCommand
        {
            get
            {
                // The command is created lazily and cached, and pausing is allowed only while an
                // upload is running.
                return _pauseCommand ?? (_pauseCommand = new RelayCommand(o => ExecutePause(), o => CanExecutePause()));
            }
        }

        private bool CanExecutePause()
        {
            return AsyncMailUploader != null && AsyncMailUploader.IsUploadRunning();
        }

        private void ExecutePause()
        {
            // Toggles between pause and resume through the property setter.
            IsPaused = !_isPaused;
        }
        #endregion

        #region Implementation of DialogViewModelBase
        /// <summary>
        /// Cancel asks for confirmation. It stops the upload and clears the session only if the
        /// user agrees.
        /// </summary>
        protected override bool OnCancel()
        {
            return MayClose();
        }

        protected override bool OnRequestClose()
        {
            // Other closes stop the uploader, waiting 5000, but keep the persisted session so it
            // can resume.
            if (AsyncMailUploader != null)
                AsyncMailUploader.Shutdown(5000);
           
            return base.OnRequestClose();
        }

        private bool MayClose()
        {
            if (!MessageBoxHelper.ShowYesNo(UploadWindowResources.YesNo_StopUpload))
                return false;
            
            if (AsyncMailUploader != null)
                AsyncMailUploader.Shutdown(5000);
            
            // A confirmed cancel drops the persisted session, so nothing is resumed later.
            UploadSessionManager.ClearPersistedUploadInfo();

            return base.OnRequestClose();
        }
        #endregion
    }
}
