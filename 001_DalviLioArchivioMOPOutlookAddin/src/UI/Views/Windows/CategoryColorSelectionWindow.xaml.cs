/*
 * Code-behind that builds the category colour window from its XAML.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows
{
    public partial class CategoryColorSelectionWindow
    {
        public CategoryColorSelectionWindow()
        {
            InitializeComponent();
        }
    }
}
