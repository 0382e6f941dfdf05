/*
 * Wizard page view model that collects the upload settings: server, archive room, user name,
 * password, port and file name prefix. Each value is written both into the shared UploadInfo and
 * into Configurator so it persists. The constructor loads the stored values and then rebuilds the
 * server list from ServerCollection.Default. Assigning Servers restores the selected server from a
 * stored index, and selecting a server in turn restores the stored room index within that server.
 * A typed address either picks a matching server, offers to add one built from a template file, or
 * falls back to the stored selection. CanMoveNext gates the wizard, and the next page shares the
 * same UploadInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DalviLio.Archivio.MOP.Common;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.UIHelper;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.MVVMFoundation;
using caltevia.Common.WPF.MVVM.ViewModels.Base;
using NLog;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls
{
    public class FirstArchivingSettingsUserControlViewModel : ViewModelBase, IWizardViewModelBase
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// LoadConfiguration assigns this to UserName on every construction, which also writes it
        /// back to Configurator.
        /// </summary>
        private const String USERNAME = "Archivioi";
        /// <summary>
        /// Used when the stored port is empty or cannot be parsed as an integer.
        /// </summary>
        private const int DEFAULTPORT = 21;
        private readonly UploadInfo _uploadInfo;

        /// <summary>
        /// Created by CreateNextViewModel on first call and returned unchanged afterwards.
        /// </summary>
        private IWizardViewModelBase _nextViewModel;
        private ObservableCollection<Server> _servers;
        private Server _selectedServer;
        private Helper.Legacy.Archivio _selectedArchivioRoom;
        private SecureString _passwordSecureString;
        private String _filename;
        private ICommand _removeServerCommand;

        #region Constructor

        public FirstArchivingSettingsUserControlViewModel(UploadInfo uploadInfo)
        {
            _uploadInfo = uploadInfo;
            this.IsLastPage = false;
            // Fixed at construction, so the Example preview keeps the same timestamp while the
            // prefix is edited.
            this.CurrentTime = DateTime.Now;

            // Must run after _uploadInfo is assigned, because the setters it calls write into
            // _uploadInfo.
            this.LoadConfiguration();
        }

        #endregion // Constructor

        #region Properties and Commands

        /// <summary>
        /// Returned as-is for the view; this view model does not itself check Filename against
        /// these characters.
        /// </summary>
        public string ValidFilenameCharacters
        {
            get { return "§$%&()=+#,;.-_"; }
        }

        public DateTime CurrentTime { get; set; }

        #region IWizardViewModelBase

        public bool IsLastPage { get; set; }

        public String ForwardButtonCaption
        {
            get { return UploadWizardWindowResources.Button_Caption_Next; }
        }

        public IWizardViewModelBase NextViewModel
        {
            get { return _nextViewModel; }
            set
            {
                _nextViewModel = value;
                base.OnPropertyChanged("NextViewModel");
            }
        }

        #endregion

        #region Servers

        public ObservableCollection<Server> Servers
        {
            get { return _servers; }
            set
            {
                _servers = value;
                base.RaisePropertyChanged("Servers");

                // The stored selection is re-applied each time the list is replaced, so a reload
                // keeps the previously chosen position.
                this.RestoreSelectedServerByIndex();
            }
        }

        /// <summary>
        /// Configurator.CurrentServer holds the index as a string. For example, a stored "2" with
        /// three servers selects the third one; with two servers, or with a non-numeric value,
        /// SelectedServer is left as it was.
        /// </summary>
        private void RestoreSelectedServerByIndex()
        {
            int selIdx;
            if (Int32.TryParse(Configurator.CurrentServer, out selIdx) && selIdx >= 0 && selIdx < Servers.Count)
                this.SelectedServer = this._servers[selIdx];
        }

        public Server SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                _selectedServer = value;
                base.RaisePropertyChanged("SelectedServer");

                // Assigning null only clears the field and notifies; UploadInfo, the stored index
                // and the room are not touched.
                if (_selectedServer != null)
                {
                    _uploadInfo.CurrentServerAddress = _selectedServer.IP;
                    try
                    {
                        // The position in the list is persisted, not the address, so the restored
                        // choice depends on the list order staying the same.
                        Configurator.CurrentServer = _servers.IndexOf(_selectedServer).ToString();
                    }
                    catch (Exception exc)
                    {
                        _logger.ErrorException("Error storing the Server selection index to the registry!", exc);
                    }

                    // The room is re-resolved against the new server's list, either to the stored
                    // index or to null.
                    this.RestoreSelectedArchivioRoomByIndex();
                }
            }
        }

        private void RestoreSelectedArchivioRoomByIndex()
        {
            int selIdx;
            // The room index is also a string. For example, a stored "1" with a server that has
            // three rooms selects the second room, while a server with one room gets null.
            if (_selectedServer != null && _selectedServer.Archivios != null && Int32.TryParse(Configurator.Archivio, out selIdx) 
                && selIdx >= 0 && selIdx < _selectedServer.Archivios.Count)
            {
                this.SelectedArchivioRoom = _selectedServer.Archivios[selIdx];
            }
            else
            {
                // The room of the previous server must not stay with this one.
                this.SelectedArchivioRoom = null;
            }
        }

        /// <summary>
        /// The getter mirrors the selected server's IP; the setter treats the entered text as a
        /// lookup or an add request.
        /// </summary>
        public string NewServerAddress
        {
            get
            {
                if (SelectedServer == null)
                    return null;
                return SelectedServer.IP;
            }

            set
            {
                // Trimmed before a case-insensitive comparison, so " Host " matches an entry
                // stored as "host".
                var checkNewServerAddress = value;
                if (checkNewServerAddress != null)
                    checkNewServerAddress = checkNewServerAddress.Trim();

                if (!String.IsNullOrWhiteSpace(checkNewServerAddress))
                {
                    var currServer = _servers.FirstOrDefault(s => String.Equals(s.IP, checkNewServerAddress, StringComparison.InvariantCultureIgnoreCase));
                    if (currServer != null)
                    {
                        SelectedServer = currServer;
                    }
                    else
                    {
                        // For an unknown address, the user must confirm before a template-based
                        // server entry is created and saved.
                        if (MessageBoxHelper.ShowYesNo(String.Format(Stringresources.FirstArchivingSettingsUserControlViewModel_CheckIsNewServerAddress_AddNewServer, checkNewServerAddress), System.Windows.Forms.MessageBoxIcon.Question))
                        {
                            // CreateNewServerEntry returns null on any failure, and assigning that
                            // null clears the selection.
                            SelectedServer = CreateNewServerEntry(checkNewServerAddress);
                        }
                        else
                        {
                            // If the user declines, the selection returned to is the one stored in
                            // Configurator.
                            RestoreSelectedServerByIndex();
                        }

                    }
                }
                else
                    RestoreSelectedServerByIndex();
            }
        }

        public Helper.Legacy.Archivio SelectedArchivioRoom
        {
            get
            {
                return _selectedArchivioRoom;
            }
            set
            {
                // A null room only updates the field; UploadInfo.ServerRoomIndex and the stored
                // index keep their previous values.
                _selectedArchivioRoom = value;
                if (_selectedArchivioRoom != null)
                {
                    // UploadInfo and Configurator both receive the room's position in the selected
                    // server's Archivios list.
                    _uploadInfo.ServerRoomIndex = _selectedArchivioRoom != null ? _selectedServer.Archivios.IndexOf(_selectedArchivioRoom) : -1;
                    try
                    {
                        Configurator.Archivio = _selectedServer.Archivios.IndexOf(_selectedArchivioRoom).ToString();
                    }
                    catch (Exception exc)
                    {
                        _logger.ErrorException("Error storing the ArchivioRoom selection index to the registry!", exc);
                    }
                }

                base.OnPropertyChanged("SelectedArchivioRoom");
            }
        }

        /// <summary>
        /// The room language is set from the current thread's culture name before the servers are
        /// copied. Assigning Servers then restores the selection, and any failure along the way is
        /// only logged.
        /// </summary>
        private void ReloadServers()
        {
            try
            {
                ServerCollection.Default.SetArchiviosLanguage(Thread.CurrentThread.CurrentCulture.Name);
                Servers = new ObservableCollection<Server>(ServerCollection.Default.Servers);
            }
            catch (Exception exc)
            {
                _logger.ErrorException("Error while loading the list of servers and restoring the selection!", exc);
            }
        }

        #endregion

        #region Credentials

        public SecureString PasswordSecureString
        {
            get { return _passwordSecureString; }
            set
            {
                _passwordSecureString = value;
                // Each assignment stores the plain-text form in both Configurator and UploadInfo.
                Configurator.Password = _passwordSecureString.ConvertToUnsecureString();
                _uploadInfo.Password = _passwordSecureString.ConvertToUnsecureString();
                base.OnPropertyChanged("PasswordSecureString");
            }
        }

        public String UserName
        {
            get { return _uploadInfo.UserName; }
            set
            {
                _uploadInfo.UserName = value;
                Configurator.UserName = value;
                base.OnPropertyChanged("UserName");
            }
        }

        public int Port
        {
            get { return _uploadInfo.Port; }
            set
            {
                _uploadInfo.Port = value;
                // Stored as a decimal string, which LoadConfiguration parses back with
                // Int32.Parse.
                Configurator.Port = value.ToString();
                base.OnPropertyChanged("Port");
            }
        }

        #endregion

        #region Filename Prefix
        public String Filename
        {
            get { return _filename; }
            set
            {
                _filename = value;

                Configurator.FileName = value;
                _uploadInfo.FilenamePrefix = _filename;
                base.OnPropertyChanged("Filename");
                // Example is raised as well, because the preview is derived from Filename.
                base.OnPropertyChanged("Example");
            }
        }

        public String Example
        {
            get
            {
                // Built from the current prefix and the CurrentTime captured in the constructor.
                return RemoteFilenameProvider
                        .GenerateRemoteFilename(Filename, CurrentTime);
            }
        }

        #endregion

        #region RemoveServerCommand

        public ICommand RemoveServerCommand
        {
            get
            {
                // Created on first access and cached; the command is enabled only while a server
                // is selected.
                if (_removeServerCommand == null)
                    _removeServerCommand = new RelayCommand(o => this.ExecuteRemoveSelectedServer(), o => this.CanExecuteRemoveServer());
                return _removeServerCommand;
            }
        }

        private bool CanExecuteRemoveServer()
        {
            return SelectedServer != null;
        }
        #endregion // RemoveServerCommand

        #endregion

        #region Methods

        #region Load stored configuration

        private void LoadConfiguration()
        {
            try
            {
                // Runs before any Configurator read or write below.
                RegistryManager.CreatRegistryHiveIfNeeded();

                this.UserName = USERNAME;

                // Load configuration from registry.
                if (Configurator.Password != String.Empty)
                    PasswordSecureString = Configurator.Password.ConvertToSecureString();
                // For example, a stored "abc" fails Int32.Parse and gives 21, an empty value also
                // gives 21, and "2121" gives 2121.
                if (Configurator.Port != String.Empty)
                {
                    try
                    {
                        Port = Int32.Parse(Configurator.Port);
                    }
                    catch (Exception)
                    {
                        Port = DEFAULTPORT;
                    }
                }
                else
                    Port = DEFAULTPORT;

                // The Filename setter writes the same value back to Configurator and copies it to
                // UploadInfo.
                Filename = Configurator.FileName;

                // Loads the servers, which also restores the server and room selection from the
                // stored indexes.
                this.ReloadServers();
            }
            catch (Exception exc)
            {
                _logger.ErrorException("Unexpected error, while loading configuration of ftp-upload. " +
                                    "For further information see the inner exception.", exc);
            }
        }

        #endregion // Load stored configuration

        /// <summary>
        /// Requires a server, a room, a non-blank user name, a non-null password, a positive port
        /// and a non-blank prefix of at most 20 characters. For example, a 21-character prefix
        /// fails even when everything else is set.
        /// </summary>
        public bool CanMoveNext(bool showMessage = false)
        {
            var canNext = this.SelectedServer != null && this.SelectedArchivioRoom != null &&
                        !String.IsNullOrWhiteSpace(this.UserName) && this.PasswordSecureString != null &&
                        this.Port > 0 && !String.IsNullOrWhiteSpace(this.Filename) && Filename.Length <= 20;

            if (!canNext && showMessage)
            {
                MessageBoxHelper.ShowWarning(Stringresources.WarningMessage_MissingData);
            }
            return canNext;
        }

        public IWizardViewModelBase CreateNextViewModel()
        {
            // Later calls return the same instance, which shares _uploadInfo with this page.
            if (this.NextViewModel == null)
                this.NextViewModel = new SecondArchivingSettingsUserControlViewModel(_uploadInfo);
            return this.NextViewModel;
        }

        private Server CreateNewServerEntry(string serverAddress)
        {
            Server newServer = null;
            try
            {
                // The template file must deserialize to exactly one server; that instance becomes
                // the new entry with the given address.
                var templateDummyServers = XMLHelper.Deserialize<ServerCollection>(XMLHelper.ArchivioTemplateFile);

                if (templateDummyServers == null)
                {
                    _logger.Error("CreateNewServerEntry: Could not Load ServerTemplate from programdirectory");
                    return null;
                }
                if (templateDummyServers.Servers.Count != 1)
                {
                    _logger.Error("CreateNewServerEntry: ServerTemplate should have 1 server but it has " + templateDummyServers.Servers.Count);
                    return null;
                }
                
                newServer = templateDummyServers.Servers[0];
                newServer.IP = serverAddress;

                // store & reload items...
                ServerCollection.Default.Servers.Add(newServer);
                ServerCollection.Default.Save();
                this.ReloadServers();

                return newServer;
            }
            catch (Exception exc)
            {
                _logger.ErrorException("Error creating a new server entry and adding it to the server collection!", exc);
                return null;
            }
        }

        /// <summary>
        /// Removes the server from ServerCollection.Default and saves, then clears the selection
        /// and reloads. The reload reselects whichever server now sits at the stored index, if that
        /// index is still in range.
        /// </summary>
        private void ExecuteRemoveSelectedServer()
        {
            try
            {
                // remove & reload items...
                ServerCollection.Default.Servers.Remove(_selectedServer);
                ServerCollection.Default.Save();
                // The removed server must not stay selected when the stored index no longer fits.
                this.SelectedServer = null;
                this.ReloadServers();
            }
            catch (Exception exc)
            {
                _logger.ErrorException(String.Format("Error removing server {0} from server collection!", _selectedServer.IP), exc);
            }
        }
        #endregion // Methods
    }
}
