namespace DalviLio.Archivio.MOP.OutlookAddin
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using DalviLio.Archivio.MOP.Common.UI.Windows;

  partial class AddinModule : AddinExpress.MSO.ADXAddinModule
  {
    private IContainer components;

    #region Properties
    public static AddinModule CurrentInstance
    {
      get { return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule; }
    }

    public Microsoft.Office.Interop.Outlook._Application OutlookApp
    {
      get
      {
        return (HostApplication as Microsoft.Office.Interop.Outlook._Application);
      }
    }
    #endregion

    public override IContainer GetContainer()
    {
      if (components == null)
        components = new Container();
      return components;
    }

    #region Add-in Express automatic code
    /// <summary>
    ///  Required by Add-in Express - do not modify
    ///  the methods within this region.
    /// </summary>
    /// <param name="t">type</param>
    [System.Runtime.InteropServices.ComRegisterFunction()]
    public static void AddinRegister(Type t)
    {
      AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
    }


    /// <summary>
    ///  Required by Add-in Express - do not modify
    ///  the methods within this region.
    /// </summary>
    /// <param name="t">type</param>
    [System.Runtime.InteropServices.ComUnregisterFunction()]
    public static void AddinUnregister(Type t)
    {
      AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
    }

    public override void UninstallControls()
    {
      base.UninstallControls();
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
      this.adxRibbonTabMultiPlugIn = new AddinExpress.MSO.ADXRibbonTab(this.components);
      this.adxRbnGrpMultiPlugIn = new AddinExpress.MSO.ADXRibbonGroup(this.components);
      this.btnArchivioMop = new AddinExpress.MSO.ADXRibbonButton(this.components);
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.btnSingleUpload = new AddinExpress.MSO.ADXRibbonButton(this.components);
      this.btnCategoryColor = new AddinExpress.MSO.ADXRibbonButton(this.components);
      this.adxOlExplorerCommandBar1 = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
      this.expCommandButtonMulti = new AddinExpress.MSO.ADXCommandBarButton(this.components);
      this.expCommandButtonSingle = new AddinExpress.MSO.ADXCommandBarButton(this.components);
      this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
      this.adxRibbonContextMenu = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
      this.btnUploadAttachment = new AddinExpress.MSO.ADXRibbonButton(this.components);
      // 
      // adxRibbonTabMultiPlugIn
      // 
      this.adxRibbonTabMultiPlugIn.Caption = "DalviLio";
      this.adxRibbonTabMultiPlugIn.Controls.Add(this.adxRbnGrpMultiPlugIn);
      this.adxRibbonTabMultiPlugIn.Id = "adxRibbonTab_388e1c54c36447d99817590a8e662b06";
      this.adxRibbonTabMultiPlugIn.IdMso = "TabMail";
      this.adxRibbonTabMultiPlugIn.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // adxRbnGrpMultiPlugIn
      // 
      this.adxRbnGrpMultiPlugIn.Caption = "DalviLioArchivio®";
      this.adxRbnGrpMultiPlugIn.Controls.Add(this.btnArchivioMop);
      this.adxRbnGrpMultiPlugIn.Controls.Add(this.btnSingleUpload);
      this.adxRbnGrpMultiPlugIn.Controls.Add(this.btnCategoryColor);
      this.adxRbnGrpMultiPlugIn.Id = "adxRibbonGroup_f861a6247fd943e59e5029a40fb8b447";
      this.adxRbnGrpMultiPlugIn.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.adxRbnGrpMultiPlugIn.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // btnArchivioMop
      // 
      this.btnArchivioMop.Caption = "Multi";
      this.btnArchivioMop.Id = "adxRibbonButton_f3d016f4075f4a64adb33b9dd0b602a7";
      this.btnArchivioMop.Image = 0;
      this.btnArchivioMop.ImageList = this.imageList1;
      this.btnArchivioMop.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnArchivioMop.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      this.btnArchivioMop.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
      this.btnArchivioMop.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnArchivioMop_OnClick);
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "Icon-DalviLioArchivio_REcke_32x32.png");
      // 
      // btnSingleUpload
      // 
      this.btnSingleUpload.Caption = "Single";
      this.btnSingleUpload.Id = "adxRibbonButton_ff6b1968f91a4bcfaae320a25a2fcd2e";
      this.btnSingleUpload.Image = 0;
      this.btnSingleUpload.ImageList = this.imageList1;
      this.btnSingleUpload.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnSingleUpload.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      this.btnSingleUpload.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
      this.btnSingleUpload.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnSingleUpload_OnClick);
      // 
      // btnCategoryColor
      // 
      this.btnCategoryColor.Caption = "adxRibbonButton1";
      this.btnCategoryColor.Id = "adxRibbonButton_e4e774045a2144b9a6899a47d8427a97";
      this.btnCategoryColor.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnCategoryColor.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      this.btnCategoryColor.Visible = false;
      this.btnCategoryColor.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnCategoryColor_OnClick);
      // 
      // adxOlExplorerCommandBar1
      // 
      this.adxOlExplorerCommandBar1.CommandBarName = "adxOlExplorerCommandBar1";
      this.adxOlExplorerCommandBar1.CommandBarTag = "2c1c4535-900b-4886-9bd3-08ae02e8f430";
      this.adxOlExplorerCommandBar1.Controls.Add(this.expCommandButtonMulti);
      this.adxOlExplorerCommandBar1.Controls.Add(this.expCommandButtonSingle);
      this.adxOlExplorerCommandBar1.Temporary = true;
      this.adxOlExplorerCommandBar1.UpdateCounter = 5;
      // 
      // expCommandButtonMulti
      // 
      this.expCommandButtonMulti.Caption = "DalviLioArchivio MOP Multi";
      this.expCommandButtonMulti.ControlTag = "84f15060-d163-48d9-bf4f-be3ed9574a2f";
      this.expCommandButtonMulti.Image = 0;
      this.expCommandButtonMulti.ImageList = this.imageList1;
      this.expCommandButtonMulti.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.expCommandButtonMulti.Temporary = true;
      this.expCommandButtonMulti.UpdateCounter = 7;
      this.expCommandButtonMulti.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.expCommandButtonMulti_Click);
      // 
      // expCommandButtonSingle
      // 
      this.expCommandButtonSingle.Caption = "DalviLioArchivio MOP Single";
      this.expCommandButtonSingle.ControlTag = "6d439ae6-2ce9-4501-ad0d-e54e8045d922";
      this.expCommandButtonSingle.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.expCommandButtonSingle.Temporary = true;
      this.expCommandButtonSingle.UpdateCounter = 4;
      this.expCommandButtonSingle.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.expCommandButtonSingle_Click);
      // 
      // adxRibbonContextMenu
      // 
      this.adxRibbonContextMenu.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuAttachments"});
      this.adxRibbonContextMenu.Controls.Add(this.btnUploadAttachment);
      this.adxRibbonContextMenu.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      // 
      // btnUploadAttachment
      // 
      this.btnUploadAttachment.Caption = "DalviLioArchivio®";
      this.btnUploadAttachment.Id = "adxRibbonButton_4b0902887bb8496da39bd85535e7b8dc";
      this.btnUploadAttachment.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnUploadAttachment.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
      this.btnUploadAttachment.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnUploadAttachment_OnClick);
      // 
      // AddinModule
      // 
      this.AddinName = "DalviLioArchivio MOP";
      this.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook));
      this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
    }
    #endregion

    private AddinExpress.MSO.ADXOlExplorerCommandBar adxOlExplorerCommandBar1;
    private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
    private AddinExpress.MSO.ADXRibbonButton btnSingleUpload;
    private AddinExpress.MSO.ADXCommandBarButton expCommandButtonSingle;
    private AddinExpress.MSO.ADXCommandBarButton expCommandButtonMulti;
    private AddinExpress.MSO.ADXRibbonButton btnCategoryColor;
    private AddinExpress.MSO.ADXRibbonContextMenu adxRibbonContextMenu;
    private AddinExpress.MSO.ADXRibbonButton btnUploadAttachment;
    private AddinExpress.MSO.ADXRibbonTab adxRibbonTabMultiPlugIn;
    private AddinExpress.MSO.ADXRibbonGroup adxRbnGrpMultiPlugIn;
    private AddinExpress.MSO.ADXRibbonButton btnArchivioMop;
    private ImageList imageList1;
  }
}
