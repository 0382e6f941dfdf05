/*
 * Code-behind that builds the folder selection control from its XAML.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Controls
{
    public partial class FolderSelectionUserControl
    {
        public FolderSelectionUserControl()
        {
            InitializeComponent();
        }
    }
}
