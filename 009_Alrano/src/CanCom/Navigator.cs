using System;
using System.ComponentModel;
using Alrano.CanCom.Main;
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
            // NextPage are filled from the start: Main gives None and ControlHead.
            CurrentPage = CanComPage.Main;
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
            // PanelPatterns counts as a button action page here but is left out of
            // UpdatePreviousButtonActionsPage, so landing on it never changes
            // PreviousButtonActionsPage.
            switch(CurrentPage)
            {
                case CanComPage.Flashing:
                case CanComPage.Rotating:
                case CanComPage.Steady:
                case CanComPage.Traveling:
                case CanComPage.Dimming:
                case CanComPage.Alternating:
                case CanComPage.SelectUnitType:
                case CanComPage.PanelPatterns:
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
            // The forward chain runs Navigation, Flashing, Rotating, Steady, Traveling, Dimming,
            // Alternating, SelectUnitType, Summary, Preview. Main is the only other entry and
            // jumps to ControlHead.
            CanComPage nextPage;

            switch (currentPage)
            {
                case CanComPage.Main:
                    nextPage = CanComPage.ControlHead;
                    break;
                case CanComPage.Navigation:
                    nextPage = CanComPage.Flashing;
                    break;
                case CanComPage.Flashing:
                    nextPage = CanComPage.Rotating;
                    break;
                case CanComPage.Rotating:
                    nextPage = CanComPage.Steady;
                    break;
                case CanComPage.Steady:
                    nextPage = CanComPage.Traveling;
                    break;
                case CanComPage.Traveling:
                    nextPage = CanComPage.Dimming;
                    break;
                case CanComPage.Dimming:
                    nextPage = CanComPage.Alternating;
                    break;
                case CanComPage.Alternating:
                    nextPage = CanComPage.SelectUnitType;
                    break;
                case CanComPage.SelectUnitType:
                    nextPage = CanComPage.Summary;
                    break;
                case CanComPage.Summary:
                    nextPage = CanComPage.Preview;
                    break;
                // Preview, ControlHead and every other page have no forward step and give None.
                default:
                    nextPage = CanComPage.None;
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
            // This must stay the exact reverse of UpdateNextPage for the Navigation to Preview
            // chain. Main, Navigation and ControlHead have no back step.
            CanComPage previousPage;

            switch (currentPage)
            {
                case CanComPage.Flashing:
                    previousPage = CanComPage.Navigation;
                    break;
                case CanComPage.Rotating:
                    previousPage = CanComPage.Flashing;
                    break;
                case CanComPage.Steady:
                    previousPage = CanComPage.Rotating;
                    break;
                case CanComPage.Traveling:
                    previousPage = CanComPage.Steady;
                    break;
                case CanComPage.Dimming:
                    previousPage = CanComPage.Traveling;
                    break;
                case CanComPage.Alternating:
                    previousPage = CanComPage.Dimming;
                    break;
                case CanComPage.SelectUnitType:
                    previousPage = CanComPage.Alternating;
                    break;
                case CanComPage.Summary:
                    previousPage = CanComPage.SelectUnitType;
                    break;
                case CanComPage.Preview:
                    previousPage = CanComPage.Summary;
                    break;
                // None is what the back navigation converter turns into false, which disables or
                // hides the back step.
                default:
                    previousPage = CanComPage.None;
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
                case CanComPage.Flashing:
                case CanComPage.Rotating:
                case CanComPage.Steady:
                case CanComPage.Traveling:
                case CanComPage.Dimming:
                case CanComPage.Alternating:
                case CanComPage.SelectUnitType:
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
