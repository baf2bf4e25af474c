using System;
using System.ComponentModel;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom
{
    /// <summary>
    /// Tracks which wizard page is showing and derives the back and forward targets from it,
    /// raising change notifications so bound buttons follow. The page order is kept in two switches
    /// that must mirror each other.
    /// </summary>
    public class Navigator : INotifyPropertyChanged
    {
        #region Private Members

        private CanComPage _currentPage; 

        #endregion
        #region Public Members

        /// <summary>
        /// Allows other classes to access the current page, and property 
        /// changed events can setup the _currentPage member variable as such.
        /// 
        /// Any time the current page is updated, the previous and next page 
        /// also updates, and these are stored in their own public members to 
        /// be accessable at all times.
        /// </summary>
        public CanComPage CurrentPage 
        {
            get { return _currentPage; }
            set
            {
                // The field must be set before the two lookups so that anything answering the
                // change events already sees the new page.
                _currentPage = value;
                // PreviousPage and NextPage have private setters, so assigning CurrentPage is the
                // only way they change and they never drift from it.
                PreviousPage = UpdatePreviousPage(_currentPage);
                NextPage = UpdateNextPage(_currentPage);

                // Notify these values have been changed.
                OnPropertyChanged("CurrentPage");
                // All three notifications fire on every assignment, even when the same page is set
                // again.
                OnPropertyChanged("PreviousPage");
                OnPropertyChanged("NextPage");
            }
        }
        public Boolean IsNewConfiguration { get; set; }
        public CanComPage NextPage { get; private set; }
        public CanComPage PreviousButtonActionsPage { get; set; }
        public CanComPage PreviousPage { get; private set; }

        #endregion
        #region Constructor

        public Navigator()
        {
            // The constructor goes through the property rather than the field, so PreviousPage and
            // NextPage are filled from the start: EndOfPages gives EndOfPages both ways.
            CurrentPage = CanComPage.EndOfPages;
            IsNewConfiguration = false;
            PreviousButtonActionsPage = CanComPage.None;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Determines if the current page is a Button Action Page
        /// </summary>
        /// <returns>True if on a Button Action Page</returns>
        public Boolean CurrentPageIsButtonActionPage()
        {
            // The same pages as UpdatePreviousButtonActionsPage lists.
            switch(CurrentPage)
            {
                case CanComPage.Inputs:
                case CanComPage.Outputs:
                case CanComPage.Tones:
                case CanComPage.Lightbar:
                case CanComPage.TrafficAdvisor:
                case CanComPage.CadenceAndParallelMode:
                case CanComPage.ActivityTone:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Function to update the next page variable when called. Determines the
        /// next page passed in based on the current page value.
        /// </summary>
        /// <param name="currentPage">Page to determine the next page</param>
        public CanComPage UpdateNextPage(CanComPage currentPage)
        {
            // The forward chain runs SelectHardware, SelectInput, ButtonProperties, ButtonActions
            // (which opens the last button-action page, Inputs at first), then Inputs, Outputs,
            // Tones, Lightbar, TrafficAdvisor, CadenceAndParallelMode, ActivityTone, Priorities,
            // Settings.
            CanComPage nextPage;

            switch (currentPage)
            {
                case CanComPage.SelectHardware:
                    nextPage = CanComPage.SelectInput;
                    break;
                case CanComPage.SelectInput:
                    nextPage = CanComPage.ButtonProperties;
                    break;
                case CanComPage.ButtonProperties:
                    nextPage = CanComPage.ButtonActions;
                    break;
                case CanComPage.Inputs:
                    nextPage = CanComPage.Outputs;
                    break;
                case CanComPage.Outputs:
                    nextPage = CanComPage.Tones;
                    break;
                case CanComPage.Tones:
                    nextPage = CanComPage.Lightbar;
                    break;
                case CanComPage.Lightbar:
                    nextPage = CanComPage.TrafficAdvisor;
                    break;
                case CanComPage.TrafficAdvisor:
                    nextPage = CanComPage.CadenceAndParallelMode;
                    break;
                case CanComPage.CadenceAndParallelMode:
                    nextPage = CanComPage.ActivityTone;
                    break;
                case CanComPage.ActivityTone:
                    nextPage = CanComPage.Priorities;
                    break;
                case CanComPage.Priorities:
                    nextPage = CanComPage.Settings;
                    break;
                // Settings and every other page have no forward step and give EndOfPages.
                default:
                    nextPage = CanComPage.EndOfPages;
                    break;
            }

            return nextPage;
        }

        /// <summary>
        /// Function to update the previous page variable when called. Determines the
        /// previous page passed in based on the current page value.
        /// </summary>
        /// <param name="currentPage">Page to determine the previous page</param>
        public CanComPage UpdatePreviousPage(CanComPage currentPage)
        {
            // This must stay the reverse of UpdateNextPage: Inputs goes back to ButtonProperties,
            // Priorities to ButtonActions (the last button-action page). SelectHardware and
            // SelectInput have no back step: the hardware is fixed once inputs are chosen.
            CanComPage previousPage;

            switch (currentPage)
            {
                case CanComPage.ButtonProperties:
                    previousPage = CanComPage.SelectInput;
                    break;
                case CanComPage.Inputs:
                    previousPage = CanComPage.ButtonProperties;
                    break;
                case CanComPage.Outputs:
                    previousPage = CanComPage.Inputs;
                    break;
                case CanComPage.Tones:
                    previousPage = CanComPage.Outputs;
                    break;
                case CanComPage.Lightbar:
                    previousPage = CanComPage.Tones;
                    break;
                case CanComPage.TrafficAdvisor:
                    previousPage = CanComPage.Lightbar;
                    break;
                case CanComPage.CadenceAndParallelMode:
                    previousPage = CanComPage.TrafficAdvisor;
                    break;
                case CanComPage.ActivityTone:
                    previousPage = CanComPage.CadenceAndParallelMode;
                    break;
                case CanComPage.Priorities:
                    previousPage = CanComPage.ButtonActions;
                    break;
                case CanComPage.Settings:
                    previousPage = CanComPage.Priorities;
                    break;
                // EndOfPages (None) is what the back navigation converter turns into false, which
                // disables or hides the back step.
                default:
                    previousPage = CanComPage.EndOfPages;
                    break;
            }

            return previousPage;
        }

        /// <summary>
        /// Updates the previous 'button action page' value based on the oldPage value
        /// </summary>
        /// <param name="oldPage">Page to determine the previous 'button action page'</param>
        public void UpdatePreviousButtonActionsPage(CanComPage oldPage)
        {
            // Any page outside the listed ones leaves the stored value unchanged, so it keeps
            // pointing at the last action page visited.
            switch (oldPage)
            {
                case CanComPage.Inputs:
                case CanComPage.Outputs:
                case CanComPage.Tones:
                case CanComPage.Lightbar:
                case CanComPage.TrafficAdvisor:
                case CanComPage.CadenceAndParallelMode:
                case CanComPage.ActivityTone:
                    PreviousButtonActionsPage = oldPage;
                    break;
            }
        }

        #endregion

        #region Property Changed Event

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propName)
        {
            // The handler is read twice, so a listener removed from another thread between the
            // check and the call could cause a null call.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
    }
}
