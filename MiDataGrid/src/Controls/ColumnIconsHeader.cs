/*
 * Holds a column's name and an integer sort direction, and exposes up and down arrow visibilities
 * derived from the direction's sign for binding. SetSortDirection stores a new direction and
 * raises PropertyChanged for the arrow properties whose visibility may change, so bound icons
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;
using SWC = System.Windows.Controls;
using System.Windows.Automation;



namespace TeltaTro.MelsaNex.Controls
{
    public class ColumnIconsHeader : INotifyPropertyChanged
    {

        public ColumnIconsHeader(String name, int sortDirection)
        {
            _name = name;
            _sortDirection = sortDirection;
        }

        public Visibility UpArrowVisibility
        {
            get
            {
                // Any positive value shows the up arrow; zero collapses both arrows.
                if (_sortDirection > 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility DownArrowVisibility
        {
            get
            {
                if (_sortDirection < 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public void SetSortDirection(int newSortDirection)
        {
            bool changeDown = true;
            bool changeUp = true;
            // From 0, a new value of 1 raises only UpArrowVisibility and -1 only
            // DownArrowVisibility; every other transition raises both.
            if (_sortDirection == 0 && newSortDirection == 1)
            {
                changeUp = false;
            }
            else if (_sortDirection == 0 && newSortDirection == -1)
            {
                changeDown = false;
            }
            _sortDirection = newSortDirection;
            if (changeDown)
                OnPropertyChanged("UpArrowVisibility");
            if (changeUp)
                OnPropertyChanged("DownArrowVisibility");
        }

        public override String ToString()
        {
            // Returning the name lets anything that formats this object through ToString show the
            // column name.
            return _name;
        }

        int _sortDirection;
        readonly String _name;

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(String name)
        {
            // Raising is skipped when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion // INotifyPropertyChanged members
    }

}
