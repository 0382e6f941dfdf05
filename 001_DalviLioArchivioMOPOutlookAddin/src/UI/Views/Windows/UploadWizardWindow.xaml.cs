/*
 * Code-behind that builds the wizard window from its XAML.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows
{
    public partial class UploadWizardWindow
    {
        public UploadWizardWindow()
        {
            InitializeComponent();
        }
    }
}
