using Microsoft.Office.Interop.Outlook;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data
{
    /// <summary>
    /// One of Outlook's category colours as the colour dialog shows it. Color is a "#RRGGBB"
    /// string, which WPF turns into a brush when bound, so no WPF type is made here.
    /// </summary>
    public class OutlookWPFColorMappingViewModel
    {
        public OutlookWPFColorMappingViewModel(OlCategoryColor olCategoryColor, string color, string name)
        {
            OlCategoryColor = olCategoryColor;
            Color = color;
            Name = name;
        }

        public OlCategoryColor OlCategoryColor { get; private set; }

        public string Color { get; private set; }

        public string Name { get; private set; }
    }
}
