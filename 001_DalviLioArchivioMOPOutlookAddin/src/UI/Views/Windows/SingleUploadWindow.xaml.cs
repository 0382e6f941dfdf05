/*
 * Code-behind that builds the single upload window from XAML.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows
{
    public partial class SingleUploadWindow
    {
        public SingleUploadWindow()
        {
            InitializeComponent();
        }
    }
}
