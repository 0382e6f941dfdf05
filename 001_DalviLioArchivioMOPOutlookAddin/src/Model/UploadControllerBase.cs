/*
 * Runs one upload on its own background thread. Start launches UploadThreadMain, which logs on a
 * Redemption RDO session with the Outlook profile name, gets the tasks from the subclass through
 * GetUploadTasks, and hands each one to ProcessUploadTask in turn. Between tasks the worker checks
 * the cancellation token that Shutdown cancels and the pause gate driven by PauseUpload and
 * ResumeUpload. Status, error and completion callbacks are posted to the synchronization context
 * captured at construction. Every path that posts a completion state also sets the event
 * WaitForUploadToComplete waits on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalviLio.Archivio.MOP.Common;
using caltevia.Common.Core;
using NLog;
using Redemption;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    /// <summary>
    /// TStatusCallback is a value type, so each status posted through RaiseStatusCallback is
    /// captured as a copy.
    /// </summary>
    public abstract class UploadControllerBase<TUploadInfo, TUploadTaskInfo, TStatusCallback>
        : IDisposable
        where TUploadInfo : class
        where TUploadTaskInfo : class
        where TStatusCallback : struct
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly Thread _uploadThread;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly CancellationToken _cancellationToken;

        private readonly string _outlookProfileName;
        private readonly TUploadInfo _uploadInfo;

        private readonly Action<TStatusCallback> _onStatusCallback;
        private readonly Action<Exception> _onErrorCallback;
        private readonly Action<CompletionState, TUploadInfo> _onCompletedCallback;

        /// <summary>
        /// Captured in the constructor; every callback is posted here instead of running on the
        /// upload thread.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// _uploadActive is set only while the worker is inside its run. _uploadNotPaused is the
        /// gate PauseUpload closes, and it starts open. _uploadPaused is set while the worker is
        /// parked at that gate. _uploadCompleted is set on each path that raises a completion
        /// callback.
        /// </summary>
        private readonly ManualResetEventSlim _uploadActive;
        private readonly ManualResetEventSlim _uploadNotPaused;
        private readonly ManualResetEventSlim _uploadPaused;
        private readonly ManualResetEventSlim _uploadCompleted;


        protected UploadControllerBase(string outlookProfileName, 
                                       TUploadInfo uploadInfo,
                                       Action<TStatusCallback> onStatusCallback, 
                                       Action<Exception> onErrorCallback, 
                                       Action<CompletionState, TUploadInfo> onCompletedCallback)
        {
            _outlookProfileName = outlookProfileName;
            _uploadInfo = uploadInfo;

            _onStatusCallback = onStatusCallback;
            _onErrorCallback = onErrorCallback;
            _onCompletedCallback = onCompletedCallback;

            _uploadThread = new Thread(UploadThreadMain);
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            _uploadActive = new ManualResetEventSlim();
            _uploadNotPaused = new ManualResetEventSlim(true);
            _uploadPaused = new ManualResetEventSlim(false);
            _uploadCompleted = new ManualResetEventSlim();

            // Capture the current synchronization context.
            // If there is no current synchronization context, create one and use it.
            if (SynchronizationContext.Current == null)
            {
                // Installing a WindowsFormsSynchronizationContext changes the calling thread's
                // context, and posts then run only when that thread pumps Windows messages.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }
            _synchronizationContext = SynchronizationContext.Current;
        }

        public void Start()
        {
            // A Thread object can be started once, so a controller runs at most one upload; a
            // second Start throws here rather than from Thread.Start.
            if (_uploadThread.ThreadState != System.Threading.ThreadState.Unstarted)
            {
                throw new InvalidOperationException("UploadControllerBase has already been started.");
            }

            _logger.Info("Starting upload thread...");
            _uploadThread.Start();
        }

        public bool IsUploadRunning()
        {
            return _uploadActive.IsSet;
        }

        public void PauseUpload()
        {
            // Closing the gate takes effect before the next task begins; a task already inside
            // ProcessUploadTask runs on.
            _uploadNotPaused.Reset();
        }

        public void ResumeUpload()
        {
            _uploadNotPaused.Set();
        }

        public bool WaitForUploadToComplete(int millisecondsTimeout)
        {
            // Returns false if the timeout elapses first. A run that sees cancellation at its very
            // start returns without setting this event, so the wait then times out.
            return _uploadCompleted.Wait(millisecondsTimeout);
        }

        public bool Shutdown(int? millisecondsTimeout = null)
        {
            bool result = true;
            // A thread that has not started or has already exited needs no action, and the result
            // stays true.
            if (_uploadThread.IsAlive)
            {
                _logger.Info("Shutting down upload thread...");
                // Cancelling stops the loop at its next check and wakes a worker parked in the
                // paused wait; the same token is passed to ProcessUploadTask.
                _cancellationTokenSource.Cancel();
                if (millisecondsTimeout.HasValue)
                {
                    // Join returns false if the thread is still running when the timeout ends;
                    // without a timeout it blocks until the thread exits.
                    result = _uploadThread.Join(millisecondsTimeout.Value);
                }
                else
                {
                    _uploadThread.Join();
                }

                _logger.Info("Upload thread " + (result ? "has been shut down." : "failed to shut down."));
            }
            return result;
        }

        private void UploadThreadMain()
        {
            _logger.Debug("Upload thread started...");
            // If Shutdown ran before the thread got here, the run leaves without setting any event
            // or posting a callback.
            if (_cancellationToken.IsCancellationRequested)
            {
                return;
            }

            _uploadActive.Set();
            RDOSession rdoSession = null;
            try
            {
                _logger.Trace("Logging on RDO session...");
                rdoSession = GetRDOSession();
                if (rdoSession == null)
                {
                    _logger.Warn("Could not log on RDO session.");
                    RaiseErrorCallback(new Exception("Could not log on RDO session."));
                    _uploadCompleted.Set();
                    RaiseCompletedCallback(CompletionState.Error, _uploadInfo);
                    return;
                }

                _logger.Trace("Preparing upload tasks...");
                IEnumerable<TUploadTaskInfo> uploadTasks = GetUploadTasks(_uploadInfo, rdoSession);
                // Materialising the tasks runs any lazy enumeration from the subclass once, inside
                // the try, and gives the total used in the log messages.
                List<TUploadTaskInfo> taskList = uploadTasks.ToList();
                if (taskList.Count == 0)
                {
                    _logger.Debug("No upload tasks found.");
                    _uploadCompleted.Set();
                    RaiseCompletedCallback(CompletionState.NoTasks, _uploadInfo);
                    return;
                }

                _logger.Debug("Processing upload tasks...");
                int i = 0;
                foreach (var uploadTaskInfo in taskList)
                {
                    // i is one-based for the log, so the third of five tasks logs as 3 of 5.
                    i++;

                    // check for an upload cancellation...
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        _uploadCompleted.Set();
                        RaiseCompletedCallback(CompletionState.Shutdown, _uploadInfo);
                        return;
                    }

                    // check whether the upload has been paused
                    if (!_uploadNotPaused.IsSet)
                    {
                        _logger.Trace("Upload paused before task {0} of {1}...", i, taskList.Count);
                        // Marks that the worker is actually parked, not merely asked to pause.
                        _uploadPaused.Set();
                        try
                        {
                            // Blocks until ResumeUpload opens the gate; a cancellation meanwhile
                            // makes Wait throw, and the catch below turns that into a Shutdown
                            // completion.
                            _uploadNotPaused.Wait(_cancellationToken);
                        }
                        catch
                        {
                            _logger.Error("Upload controller has been shut down while paused.");
                            _uploadCompleted.Set();
                            _uploadPaused.Reset();
                            RaiseCompletedCallback(CompletionState.Shutdown, _uploadInfo);
                            return;
                        }
                        _uploadPaused.Reset();
                    }


                    // process the current task info...
                    _logger.Debug("Processing upload task {0} of {1}...", i, taskList.Count);
                    ProcessUploadTask(_uploadInfo, uploadTaskInfo, rdoSession, _cancellationToken);
                }
            }
            catch (Exception ex)
            {
                // An exception from GetUploadTasks or ProcessUploadTask ends the run as Error, and
                // the error callback is posted before the completion callback.
                RaiseErrorCallback(ex);
                _logger.ErrorException("Unexpected error in UploadThreadMain.", ex);
                _uploadCompleted.Set();
                RaiseCompletedCallback(CompletionState.Error, _uploadInfo);
                return;
            }
            finally
            {
                // Every way out of the run ends it, and the session logged on for it is released.
                _uploadActive.Reset();
                COMHelper.ReleaseComObject(rdoSession);
            }

            // A cancel during the last task ends as one inside the loop does.
            if (_cancellationToken.IsCancellationRequested)
            {
                _uploadCompleted.Set();
                RaiseCompletedCallback(CompletionState.Shutdown, _uploadInfo);
                return;
            }

            // Only a run that processed every task without cancellation reaches Success. Here the
            // callback is posted before the event is set, the reverse of the other paths.
            RaiseCompletedCallback(CompletionState.Success, _uploadInfo);
            _uploadCompleted.Set();

            _logger.Debug("Upload thread shutting down...");
        }

        private RDOSession GetRDOSession()
        {
            RDOSession result = null;
            try
            {
                // If Logon throws, the partly created session is released and the exception is
                // logged, not rethrown.
                result = RedemptionLoader.CreateRDOSession();
                result.Logon(_outlookProfileName);
                return result;
            }
            catch (Exception ex)
            {
                COMHelper.ReleaseComObject(result);
                _logger.ErrorException("Unexpected error in GetRDOSession.", ex);
                return null;
            }
        }

        /// <summary>
        /// Called once per run on the upload thread with the logged-on session; an empty result
        /// completes the run as NoTasks.
        /// </summary>
        protected abstract IEnumerable<TUploadTaskInfo> GetUploadTasks(TUploadInfo uploadInfo, RDOSession rdoSession);

        /// <summary>
        /// Called once per task on the upload thread, in list order. It gets the cancellation token
        /// so a long task can stop early, and any exception it throws ends the whole run as Error.
        /// </summary>
        protected abstract void ProcessUploadTask(TUploadInfo uploadInfo, 
                                                  TUploadTaskInfo uploadTaskInfo, 
                                                  RDOSession rdoSession,
                                                  CancellationToken cancellationToken);

        /// <summary>
        /// Lets subclasses report progress from ProcessUploadTask. The post returns at once and the
        /// callback runs later on the captured context; nothing is posted when no status callback
        /// was supplied.
        /// </summary>
        protected void RaiseStatusCallback(TStatusCallback status)
        {
            if (_onStatusCallback != null)
            {
                _synchronizationContext.Post(o => _onStatusCallback(status), null);
            }
        }

        private void RaiseErrorCallback(Exception ex)
        {
            if (_onErrorCallback != null)
            {
                _synchronizationContext.Post(o => _onErrorCallback(ex), null);
            }
        }

        private void RaiseCompletedCallback(CompletionState completionState, TUploadInfo uploadInfo)
        {
            if (_onCompletedCallback != null)
            {
                _synchronizationContext.Post(o => _onCompletedCallback(completionState, uploadInfo), null);
            }
        }

        #region IDisposable

        /// <summary>
        /// Disposes only the four events; call Shutdown first, because the upload thread sets them
        /// and waits on them.
        /// </summary>
        public void Dispose()
        {
            _uploadActive.Dispose();
            _uploadPaused.Dispose();
            _uploadNotPaused.Dispose();
            _uploadCompleted.Dispose();
        }

        #endregion
    }
}
