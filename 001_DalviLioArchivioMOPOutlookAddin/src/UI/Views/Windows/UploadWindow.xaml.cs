/*
 * Code-behind that builds the upload window from its XAML.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows
{
    public partial class UploadWindow
    {
        public UploadWindow()
        {
            InitializeComponent();
        }
    }
}
