using Microsoft.Office.Interop.Outlook;

namespace caltevia.Common.Outlook
{
    public static class OutlookColorHelper
    {
        /// <summary>
        /// A category as Outlook names and colours it; Color is the colour index that Redemption's
        /// RDOCategories.Add takes.
        /// </summary>
        public class OutlookCategory
        {
            public OutlookCategory(string name, OlCategoryColor olCategoryColor)
            {
                Name = name;
                Color = (int)olCategoryColor;
            }

            public string Name { get; private set; }

            public int Color { get; private set; }
        }
    }
}
