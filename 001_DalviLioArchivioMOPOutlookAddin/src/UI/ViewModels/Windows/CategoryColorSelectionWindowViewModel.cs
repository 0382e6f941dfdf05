/*
 * Backs a dialog where the user picks one entry from the Outlook-to-WPF color mapping. The
 * constructor fills AvailableColors from OlColorHelper, and a bound view sets SelectedColor. Both
 * the accept handler and the close handler refuse to go on while SelectedColor is null. Closing
 * also asks a yes/no question before it is allowed.
 */
using System;
using System.Collections.ObjectModel;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.OutlookColorHelper;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.ViewModels.Base;
using NLog;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Windows
{
    public class CategoryColorSelectionWindowViewModel : DialogViewModelBase
    {
        #region Fields

        /// <summary>
        /// Static, so one logger serves every instance; it records only the exceptions caught in
        /// the two handlers.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private ObservableCollection<OutlookWPFColorMappingViewModel> _availableColors;
        private OutlookWPFColorMappingViewModel _selectedColor;
        #endregion

        #region Constructor

        public CategoryColorSelectionWindowViewModel()
        {
            // The ObservableCollection constructor copies the helper's items into a new list, so
            // adding or removing entries here leaves the helper's mapping unchanged.
            AvailableColors = new ObservableCollection<OutlookWPFColorMappingViewModel>(OlColorHelper.OutlookWpfColorMapping);
        }

        #endregion

        #region Properties

        public ObservableCollection<OutlookWPFColorMappingViewModel> AvailableColors
        {
            get { return _availableColors; }
            set
            {
                _availableColors = value;
                // The name string must match the property exactly, or bound views will not refresh
                // when the whole collection is replaced.
                OnPropertyChanged("AvailableColors");
            }
        }

        /// <summary>
        /// Gets/sets the color chosen by the user
        /// </summary>
        public OutlookWPFColorMappingViewModel SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                _selectedColor = value;
                OnPropertyChanged("SelectedColor");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Gets called when user clicked on OK button
        /// </summary>
        protected override bool OnAccept()
        {
            try
            {
                // Null means nothing has been picked yet; the user is told so and false declines
                // the accept.
                if (SelectedColor == null)
                {
                    MessageBoxHelper.ShowInfo(CategoryColorSelectionWindowResources.InfoMessage_ChooseColorFirst);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are only logged, not shown; control falls through to return false.
                _logger.ErrorException("An unexpected error occured on saving the color!", ex);
            }

            return false;
        }
        /// <summary>
        /// Gets called when OK button clicked or user closes windows otherwise
        /// </summary>
        protected override bool OnRequestClose()
        {
            try
            {
                // Same null check as OnAccept, so a close cannot succeed without a chosen color.
                if (SelectedColor == null)
                {
                    MessageBoxHelper.ShowInfo(CategoryColorSelectionWindowResources.InfoMessage_ChooseColorFirst);
                    return false;
                }

                // A No answer declines the close, so closing needs both a color and a Yes answer.
                if (!MessageBoxHelper.ShowYesNo(CategoryColorSelectionWindowResources.YesNoMessage_ChooseNewOrSaveColor))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("An unexpected error occured on saving the color!", ex);
            }

            return false;
        }

        #endregion
    }
}
