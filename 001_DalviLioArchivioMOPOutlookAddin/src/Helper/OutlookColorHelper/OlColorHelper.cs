/*
 * Maps each of Outlook's 25 category colours, olCategoryColorRed through
 * olCategoryColorDarkMaroon, to a "#RRGGBB" string and an English display name for the colour
 * dialog. A caller finds the entry for a category by scanning the list for its OlCategoryColor.
 * olCategoryColorNone has no entry, so a category without a colour finds nothing.
 */
using System.Collections.Generic;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data;
using Microsoft.Office.Interop.Outlook;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.OutlookColorHelper
{
    /// <summary>
    /// Holds no state; the mapping list is its only member.
    /// </summary>
    public static class OlColorHelper
    {
        /// <summary>
        /// Outlook's category colours in its own order, each with the colour Outlook shows for it.
        /// </summary>
        public static IEnumerable<OutlookWPFColorMappingViewModel> OutlookWpfColorMapping
        {
            // The array is built anew on every read, so two reads give different instances. The
            // entries do not override Equals, so an entry kept from one read never equals the same
            // colour from a later read and must be matched by OlCategoryColor.
            get
            {
                // The names are literal English text, not read from resources, so they show the
                // same in every Outlook language. Changing a hex string changes only what the
                // dialog shows, not the category's colour in Outlook.
                return new[]
                {
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorRed, "#E7A1A2", "Red"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorOrange, "#F9BA89", "Orange"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorPeach, "#F7DD8F", "Peach"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorYellow, "#FCFA90", "Yellow"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorGreen, "#78D168", "Green"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorTeal, "#9FDCC9", "Teal"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorOlive, "#C6D2B0", "Olive"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorBlue, "#9DB7E8", "Blue"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorPurple, "#B5A1E2", "Purple"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorMaroon, "#DAAEC2", "Maroon"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorSteel, "#DAD9DC", "Steel"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkSteel, "#6B7994", "Dark Steel"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorGray, "#BFBFBF", "Gray"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkGray, "#6F6F6F", "Dark Gray"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorBlack, "#4F4F4F", "Black"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkRed, "#C11A25", "Dark Red"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkOrange, "#E2620D", "Dark Orange"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkPeach, "#C79930", "Dark Peach"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkYellow, "#B9B300", "Dark Yellow"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkGreen, "#368F2B", "Dark Green"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkTeal, "#329B7A", "Dark Teal"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkOlive, "#778B45", "Dark Olive"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkBlue, "#2858A5", "Dark Blue"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkPurple, "#5C3FA3", "Dark Purple"),
                    new OutlookWPFColorMappingViewModel(OlCategoryColor.olCategoryColorDarkMaroon, "#93446B", "Dark Maroon")
                };
            }
        }
    }
}
