/*
 * Code-behind that builds this second settings control from its XAML.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Controls
{
    public partial class SecondArchivingSettingsUserControl
    {
        public SecondArchivingSettingsUserControl()
        {
            InitializeComponent();
        }
    }
}
