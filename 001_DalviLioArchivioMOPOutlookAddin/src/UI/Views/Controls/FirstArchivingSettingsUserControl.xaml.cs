/*
 * Code-behind that builds this settings control from its XAML markup.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Controls
{
    public partial class FirstArchivingSettingsUserControl
    {
        public FirstArchivingSettingsUserControl()
        {
            InitializeComponent();
        }
    }
}
