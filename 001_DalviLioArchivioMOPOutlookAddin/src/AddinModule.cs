/*
 * Runs the Outlook add-in. At startup it sets up logging, a WPF application and the UI culture
 * from Office's language, reads registry flags that hide buttons, and makes sure an archiving
 * category exists. Its click handlers start three kinds of upload: multi-mailbox, single-mail and
 * single-attachment. Each one first brings an already open upload window forward, then offers to
 * resume a persisted upload session, and only then opens its own modal dialog. Outlook and
 * Redemption RDO objects are registered with COMHelper scopes as they are read. When Outlook shuts
 * down, running uploads in open upload windows are told to shut down.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin
{
  using System;
  using System.Drawing;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Windows;
  using System.Windows.Forms;
  using Microsoft.Office.Interop.Outlook;
  using Microsoft.Win32;
  using Model;
  using MOP.Common;
  using Common =  DalviLio.Archivio.MOP.Common;
  using caltevia.Common.Core;
  using caltevia.Common.Outlook;
  using caltevia.Common.Outlook.Extended.Extensions;
  using caltevia.Common.WPF.MVVM.Dialogs;
  using NLog;
  using OutlookAddin.Helper;
  using UI;
  using UI.ViewModels.Data;
  using UI.ViewModels.Windows;
  using UI.Views.Windows;
  using Action = System.Action;
  using Exception = System.Exception;
  using Redemption;
  using Application = System.Windows.Application;
  using Category = Redemption.RDOCategory;
  using MessageBox = System.Windows.Forms.MessageBox;
  using MessageBoxButton = System.Windows.MessageBoxButton;
  using MessageBoxImage = System.Windows.MessageBoxImage;
  using MessageBoxResult = System.Windows.MessageBoxResult;
  using OlCategoryColor = Microsoft.Office.Interop.Outlook.OlCategoryColor;
  using Point = System.Drawing.Point;

  [Guid("2F821C81-0214-4099-B8B3-89FCD17AB391")]
  [ProgId("DalviLioArchivioMOPOutlookAddin.AddinModule")]
  public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
  {
    #region Fields
    /// <summary>
    /// Static logger shared by the instance handlers and the static helpers; its output follows the
    /// configuration that InitLogger loads at startup.
    /// </summary>
    private static Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Start as true but are overwritten from the registry during startup, where each one hides
    /// both a ribbon button and a command bar button.
    /// </summary>
    private bool _hideMultiButton = true;
    private bool _hideSingleButton = true;
    #endregion Fields

    #region CTOR
    public AddinModule()
    {
      // Called before InitializeComponent creates any Windows Forms components, because visual
      // styles only affect controls created after this call.
      System.Windows.Forms.Application.EnableVisualStyles();
      InitializeComponent();
    }
    #endregion CTOR

    #region AddinModule Events
    /// <summary>
    /// Startup order matters: logging is configured first so the later trace calls use it, and WPF
    /// is initialised before any WPF window or dialog can be shown. Every failure is caught and
    /// logged, so no exception escapes the add-in's startup event.
    /// </summary>
    private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
    {
      try
      {
        InitLogger();
        InitWpf();

        using (COMHelper comHelper = new COMHelper())
        {
          // The Office UI language ID is an LCID; for example 1033 gives the en-US culture. It is
          // applied to both culture properties of the current thread, so resource strings and
          // formatting used later on this thread follow Office's language.
          Microsoft.Office.Core.LanguageSettings currentLanguageSettings = OutlookApp.LanguageSettings;
          comHelper.Add(currentLanguageSettings);
          int currentLanguageID = currentLanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
          var ci = new System.Globalization.CultureInfo(currentLanguageID);
          System.Threading.Thread.CurrentThread.CurrentCulture =
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }
        
        _logger.Trace("Office version was set.");

        _logger.Debug("Addin StartupComplete finished.");

        // Get notified if the application shuts down.
        var osw = new OutlookShutdownWrapper(this, adxOutlookEvents);
        // Without this subscription, uploads still running in open windows would not be told to
        // stop when Outlook closes.
        osw.Shutdown += osw_Shutdown;

        MessageBoxHelper.MessageBoxTitle = MOP.Common.UI.Windows.UploadWindowResources.Window_Title;

        // Flags come from HKEY_LOCAL_MACHINE, so they apply machine-wide; a missing value reads as
        // false and leaves the button visible.
        var ra = new RegistryAccessor(RegistryHive.LocalMachine, @"Software\DalviLio Archivio\Multi Outlook Plug-In");
        _hideMultiButton = ra.GetBoolValue(@"HideButtonMulti", false);
        _hideSingleButton = ra.GetBoolValue(@"HideButtonSingle", false);

        // The multi flag hides both entry points for the mailbox wizard, the legacy explorer
        // command bar button and the ribbon button.
        if (_hideMultiButton)
        {
          _logger.Trace("Hiding multiple upload button.");
          expCommandButtonMulti.Visible = false;
          btnArchivioMop.Visible = false;
        }

        if (_hideSingleButton)
        {
          _logger.Trace("Hiding single upload button.");
          expCommandButtonSingle.Visible = false;
          btnSingleUpload.Visible = false;
        }

        // Add cat if not exists
        InitArchivingCategory();
      }
      catch (System.Exception ex)
      {
        _logger.ErrorException("Unexpected error occured during add-in startup.", ex);
      }
    }

    /// <summary>
    /// Visits every open upload window. When its view model has an uploader with an upload running,
    /// it calls Shutdown(5000) on that uploader. Windows whose DataContext is not an
    /// UploadWindowViewModel are skipped. Any error is only logged, so Outlook's shutdown goes on.
    /// </summary>
    private void osw_Shutdown(object sender, OutlookShutdownWrapper.ShutdownEventArgs e)
    {
      try
      {
        foreach (var windowInstance in WindowInstanceService.Current.GetWindowInstances(WindowTypeDefinitions.UploadWindowDefinition))
        {
          var vm = windowInstance.Window.DataContext as UploadWindowViewModel;
          if (vm != null)
          {
            var uploader = vm.AsyncMailUploader;
            if (uploader != null && uploader.IsUploadRunning())
            {
              uploader.Shutdown(5000);
            }
          }
        }
      }
      catch (Exception ex)
      {
        _logger.ErrorException(@"Error handling shutdown!", ex);
      }
    }
    #endregion AddinModule Events

    #region Local Events
    private void btnArchivioMop_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
    {
      ShowUploadWizard();
    }

    private void expCommandButtonMulti_Click(object sender)
    {
      ShowUploadWizard();
    }

    /// <summary>
    /// The command bar button and the ribbon button below lead to the same single-mail flow; each
    /// one logs its own exceptions.
    /// </summary>
    private void expCommandButtonSingle_Click(object sender)
    {
      try
      {
        RequestSingleMailUpload();
      }
      catch (Exception ex)
      {
        _logger.ErrorException("An unexpected error occured on archiving the selected e-mail!", ex);
      }
    }

    private void btnSingleUpload_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
    {
      try
      {
        RequestSingleMailUpload();
      }
      catch (Exception ex)
      {
        _logger.ErrorException("An unexpected error occured on archiving the selected e-mail!", ex);
      }
    }
    
    /// <summary>
    /// The context the ribbon passes in is either the attachment selection itself or the Explorer.
    /// In the Explorer case the selection is read late-bound through InvokeMember as the
    /// AttachmentSelection property. Any other context type does nothing.
    /// </summary>
    private void btnUploadAttachment_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
    {
      _logger.Trace("UploadAttachment called.");
      object attachmentSelection = null;

      try
      {
        attachmentSelection = control.Context;

        var context = control.Context as AttachmentSelection;
        if (context != null)
        {
          _logger.Trace("Requesting single attachment upload from AttachmentSelection context...");
          RequestSingleAttachmentUpload(context);
        }
        else
        {
          var explorer = control.Context as Explorer;
          if (explorer != null)
          {
            _logger.Trace("Requesting single attachment upload from Explorer context...");
            context = (AttachmentSelection) explorer.GetType().InvokeMember(@"AttachmentSelection",
                                                                      BindingFlags.GetProperty,
                                                                      null,
                                                                      explorer,
                                                                      null);
            RequestSingleAttachmentUpload(context);
            COMHelper.ReleaseComObject(context);
          }
        }
      }
      catch (Exception ex)
      {
        _logger.ErrorException("Unexpected error in btnUploadAttachment_OnClick!", ex);
      }
      finally
      {
        // The raw control context is released here whichever branch ran; attachmentSelection holds
        // the object the ribbon passed in, and the selection read from the Explorer is released
        // in its branch.
        COMHelper.ReleaseComObject(attachmentSelection);
      }
    }
    #endregion Local Events

    #region Init
    /// <summary>
    /// Loads NLog.config from the add-in's assembly folder. It stores the assembly version and an
    /// application name in the global diagnostics context, so layouts in that config can refer to
    /// them.
    /// </summary>
    private void InitLogger()
    {
      LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(
          System.IO.Path.Combine(PathHelper.AssemblyPath, @"NLog.config"));
      NLog.GlobalDiagnosticsContext.Set(@"version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
      NLog.GlobalDiagnosticsContext.Set(@"appname", @"DalviLioArchivio\MOP");

      _logger.Trace(@"Logger initialised.");
    }

    /// <summary>
    /// WPF allows only one Application per AppDomain, and creating App sets Application.Current.
    /// The check keeps a second instance from being created when another component in the process
    /// has already made one.
    /// </summary>
    private void InitWpf()
    {
      if (Application.Current == null)
      {
        new App();
      }
    }

    /// <summary>
    /// Returns true only when a persisted session exists and the user agrees to resume it, in which
    /// case the upload window opens with the restored info. Declining clears the persisted info, so
    /// the prompt is not repeated next time; with nothing persisted it returns false at once.
    /// </summary>
    private static bool TryResumePersistedUploadSession(bool isSingleUpload = false)
    {
      UploadInfo uploadInfo;
      if (UploadSessionManager.TryRestoreUploadInfo(out uploadInfo))
      {
        if (MessageBoxHelper.ShowYesNo(Stringresources.AddinModule_AddinStartupComplete_ContinuePreviousUploadSession, MessageBoxIcon.Question))
        {
          WindowInstanceService.Current.ShowWindow<UploadWindow>(WindowTypeDefinitions.UploadWindowDefinition,
            () => new UploadWindowViewModel(uploadInfo, isSingleUpload, false));
          return true;
        }
        else
        {
          UploadSessionManager.ClearPersistedUploadInfo();
        }
      }
      return false;
    }
    #endregion Init

    /// <summary>
    /// Builds the roaming application-data path with DoNotVerify, so a path is produced even if the
    /// folder is missing. Creation errors are logged and the path is still returned, so callers can
    /// receive a folder that does not exist.
    /// </summary>
    public static string GetAppDataFolderPath()
    {
      string root = System.IO.Path.Combine(
          Environment.GetFolderPath(
              Environment.SpecialFolder.ApplicationData,
              Environment.SpecialFolderOption.DoNotVerify),
          @"Northwind Labs",
          @"DalviLioArchivio"
      );

      try
      {
        if (!System.IO.Directory.Exists(root))
        {
          System.IO.Directory.CreateDirectory(root);
        }
      }
      catch (System.Exception ex)
      {
        _logger.ErrorException("Error ensuring the appdata folder exists!", ex);
      }

      return root;
    }

    /// <summary>
    /// The same three-step order as the single-upload requests: activate an open upload window,
    /// else offer to resume a persisted session, else collect all stores and show the wizard.
    /// </summary>
    private void ShowUploadWizard()
    {
      try
      {
        var openWizard = WindowInstanceService.Current.GetWindowInstances(WindowTypeDefinitions.UploadWindowDefinition).FirstOrDefault();
        if (openWizard != null)
        {
          openWizard.Activate();
          return;
        }

        if (TryResumePersistedUploadSession())
          return;

        _logger.Debug("DalviLio Archivio MOP starting...");

        using (COMHelper comHelper = new COMHelper())
        {
          NameSpace session = OutlookApp.Session;
          comHelper.Add(session);
          Stores stores = session.Stores;
          comHelper.Add(stores);

          var mailboxes = new System.Collections.ObjectModel.ObservableCollection<MailboxViewModel>();

          _logger.Trace(@"Trying to get all mailboxes.");

          #region Mailboxes
          // Outlook collections are 1-based, so the loop runs from 1 to Count inclusive. Each
          // Store goes into a COMHelper scoped to one iteration rather than the outer one, and its
          // view model is built while that scope is open.
          for (int i = 1; i <= stores.Count; i++)
          {
            using (COMHelper stCommHelper = new COMHelper())
            {
              Store st = stores[i];
              stCommHelper.Add(st);

              MailboxViewModel mailbox = new MailboxViewModel(st);
              mailboxes.Add(mailbox);

              _logger.Trace(String.Format(@"Adding mailbox '{0}'.", st.DisplayName));
            }
          }
          #endregion Mailboxes

          _logger.Trace(String.Format(@"Displaying UploadScreen for '{0}' mailboxes.", mailboxes.Count));

          // The modal wizard is shown inside the outer using block, so the session and stores
          // registered there stay in scope until the dialog closes.
          ModalDialogService.ShowDialog<UploadWizardWindow>(new UploadWizardWindowViewModel(mailboxes, session.CurrentProfileName));
        }

        _logger.Debug("DalviLio Archivio MOP end.");
      }
      catch (Exception ex)
      {
        _logger.ErrorException("Error on archiving the selected mailboxes!", ex);
      }
    }

    /// <summary>
    /// Returning from inside the using block after a resumed session still disposes the COMHelper.
    /// A mail whose Parent is not a MAPIFolder makes the cast throw, and that exception is logged
    /// by the catch below.
    /// </summary>
    private void RequestSingleMailUpload()
    {
      try
      {
        using (COMHelper comHelper = new COMHelper())
        {
          _logger.Trace("RequestSingleMailUpload Step 1 (TryBringExistingUploadInFront).");
          if (!TryBringExistingUploadInFront())
          {
            _logger.Trace("RequestSingleMailUpload Step 2 (TryResumePersistedUploadSession).");
            if (TryResumePersistedUploadSession(true))
            {
              _logger.Trace("TryResumePersistedUploadSession was successful. Returning...");
              return;
            }

            _logger.Debug("DalviLio Archivio MOP starting...");

            Explorer explorer = OutlookApp.ActiveExplorer();
            comHelper.Add(explorer);
            Selection selection = explorer.Selection;
            comHelper.Add(selection);

            // Only exactly one selected mail is uploaded; no selection, several items or an item
            // that is not a mail end in the same info message.
            MailItem mailItem = selection.Count == 1 ? selection[1] as MailItem : null;
            if (mailItem != null)
            {
              comHelper.Add(mailItem);
              MAPIFolder folder = (MAPIFolder)mailItem.Parent;
              comHelper.Add(folder);

              RDOSession rdoSession = GetRDOSession();
              comHelper.Add(rdoSession);
              RDOMail rdoMail = (RDOMail)rdoSession.GetRDOObjectFromOutlookObject(mailItem);
              comHelper.Add(rdoMail);

              // The proxy records the mail's EntryID and its folder's StoreID, which together
              // locate the item again. The RDO mail and the profile name are passed alongside it.
              ModalDialogService.ShowDialog<SingleUploadWindow>(
                new SingleMailUploadWindowViewModel(
                  new MapiItemProxy()
                  {
                    Type = MapiItemType.Item,
                    EntryID = mailItem.EntryID,
                    StoreID = folder.StoreID
                  },
                  rdoMail,
                  rdoSession.ProfileName
                  )
                );

              _logger.Debug("DalviLio Archivio MOP end.");
            }
            else
            {
              MessageBoxHelper.ShowInfo(MOP.Common.UI.Windows.SingleUploadWindowResources.InfoMessage_MoreThanOneMailSelected);
            }
          }
        }
      }
      catch (Exception ex)
      {
        _logger.ErrorException("Error on archiving the selected e-mail!", ex);
      }
    }

    /// <summary>
    /// Only a selection of exactly one attachment is uploaded, otherwise an info message is shown.
    /// The attachment's Parent is cast to MailItem, so attachments whose parent is not a mail
    /// throw, and that exception is logged by the catch.
    /// </summary>
    private void RequestSingleAttachmentUpload(Microsoft.Office.Interop.Outlook.AttachmentSelection attachmentSelection)
    {
      try
      {
        using (COMHelper comHelper = new COMHelper())
        {
          _logger.Trace("RequestSingleAttachmentUpload Step 1 (TryBringExistingUploadInFront).");
          if (!TryBringExistingUploadInFront())
          {
            _logger.Trace("RequestSingleAttachmentUpload Step 2 (TryResumePersistedUploadSession).");
            if (TryResumePersistedUploadSession(true))
            {
              _logger.Trace("TryResumePersistedUploadSession was successful. Returning...");
              return;
            }

            _logger.Debug("DalviLio Archivio MOP starting...");

            if (attachmentSelection.Count == 1)
            {
              RDOSession rdoSession = GetRDOSession();
              comHelper.Add(rdoSession);
              Microsoft.Office.Interop.Outlook.Attachment attachment = attachmentSelection[1];
              comHelper.Add(attachment);

              MailItem mailItem = (MailItem)attachment.Parent;
              comHelper.Add(mailItem);
              MAPIFolder folder = (MAPIFolder)mailItem.Parent;
              comHelper.Add(folder);

              // Holds the 1-based position of the selected attachment in its mail: the third
              // attachment gives 3. It stays 0 when no index matches.
              Int32 aNr = 0;
              Microsoft.Office.Interop.Outlook.Attachments a = mailItem.Attachments;
              comHelper.Add(a);
              for (int i = 1; i <= a.Count; i++)
              {
                Microsoft.Office.Interop.Outlook.Attachment at = a[i];
                comHelper.Add(at);

                // Outlook gives a new wrapper on each access, so the attachments are compared by
                // their position in the mail.
                if (at.Index == attachment.Index)
                {
                  aNr = i;
                  break;
                }
              }

              RDOAttachment attach = (RDOAttachment)rdoSession.GetRDOObjectFromOutlookObject(attachment);
              comHelper.Add(attach);

              ModalDialogService.ShowDialog<SingleUploadWindow>(
                new SingleAttachmentUploadWindowViewModel(
                  new MapiItemProxy()
                  {
                    Type = MapiItemType.Attachment,
                    EntryID = mailItem.EntryID,
                    StoreID = folder.StoreID,
                    AttachmentNumber = aNr
                  },
                  rdoSession.ProfileName,
                  attach.FileName
                  )
                );

              _logger.Debug("DalviLio Archivio MOP end.");
            }
            else
            {
              MessageBoxHelper.ShowInfo(MOP.Common.UI.Windows.SingleUploadWindowResources.InfoMessage_MoreThanOneAttachmentSelected);
            }
          }
        }
      }
      catch (Exception ex)
      {
        _logger.ErrorException("Error on archiving the selected e-mail!", ex);
      }
    }

    /// <summary>
    /// Looks up the archiving category by its resource name. When the category is missing, the user
    /// picks a colour in a modal dialog during startup and the category is added with that colour.
    /// When it exists, it is left unchanged.
    /// </summary>
    private void InitArchivingCategory()
    {
      try
      {
        using (COMHelper comHelper = new COMHelper())
        {
          RDOSession session = GetRDOSession();
          comHelper.Add(session);
          RDOCategories categories = session.Categories;
          comHelper.Add(categories);
          RDOCategory c = categories[Common.Stringresources.Category_Name_Archived];

          if (c == null)
          {
            //select color
            var viewModel = new CategoryColorSelectionWindowViewModel();
            ModalDialogService.ShowDialog<CategoryColorSelectionWindow>(viewModel);

            OutlookColorHelper.OutlookCategory category =
              new OutlookColorHelper.OutlookCategory(Common.Stringresources.Category_Name_Archived, viewModel.SelectedColor.OlCategoryColor);

            c = categories.Add(Common.Stringresources.Category_Name_Archived, category.Color);
            comHelper.Add(c);
          }
          else
          {
            comHelper.Add(c);
          }
        }
      }
      catch (Exception ex)
      {
        _logger.ErrorException(@"An unexpected error occured on creating the archiving category!", ex);
      }
    }

    /// <summary>
    /// Activates the first open upload window and returns true; with no window open it returns
    /// false and the caller goes on to its next step.
    /// </summary>
    private bool TryBringExistingUploadInFront()
    {
      var openWizard = WindowInstanceService.Current.GetWindowInstances(WindowTypeDefinitions.UploadWindowDefinition).FirstOrDefault();
      if (openWizard != null)
      {
        openWizard.Activate();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Obtains the RDO session through an extension on the Outlook application. Every caller
    /// registers the result with its own COMHelper.
    /// </summary>
    private RDOSession GetRDOSession()
    {
      RDOSession session = OutlookApp.GetRDOSession();
      _logger.Debug(@"New RDO session created and logged on.");
      return session;
    }

    /// <summary>
    /// Always shows the colour picker first. An existing archiving category is deleted and
    /// re-added, since that is how its colour is replaced here. Unlike the other click handlers,
    /// exceptions are not logged here but passed on to the caller.
    /// </summary>
    private void btnCategoryColor_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
    {
      try
      {
        using (COMHelper comHelper = new COMHelper())
        {
          RDOSession session = GetRDOSession();
          comHelper.Add(session);
          RDOCategories categories = session.Categories;
          comHelper.Add(categories);

          var viewModel = new CategoryColorSelectionWindowViewModel();
          ModalDialogService.ShowDialog<CategoryColorSelectionWindow>(viewModel);

          OutlookColorHelper.OutlookCategory category =
              new OutlookColorHelper.OutlookCategory(Common.Stringresources.Category_Name_Archived, viewModel.SelectedColor.OlCategoryColor);

          RDOCategory c = categories[Common.Stringresources.Category_Name_Archived];
          if (c == null)
          {
            c = categories.Add(Common.Stringresources.Category_Name_Archived, category.Color);
            comHelper.Add(c);
          }
          else
          {
            c.Delete();
            c = categories.Add(Common.Stringresources.Category_Name_Archived, category.Color);
            comHelper.Add(c);
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }
  }
}
