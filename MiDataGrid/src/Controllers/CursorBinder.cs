using System.ComponentModel;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// A CursorBinder that exposes the current tool for data binding.
    /// </summary>
    public class CursorBinder : INotifyPropertyChanged
    {
        /// <summary>
        /// Required by the INotifyPropertyChanged interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private MelsaNexTool _currentTool;

        /// <summary>
        /// Public accessor to return the current tool.
        /// </summary>
        public MelsaNexTool CurrentTool
        {
            get
            {
                return _currentTool;
            }

            set
            {
                MelsaNexTool toolOld = _currentTool;
                _currentTool = value;

                // PropertyChanged is raised only when the new value differs by !=, so assigning
                // the current tool again notifies nothing.
                if(_currentTool != toolOld)
                    OnPropertyChanged("CurrentTool");
            }
        }

        /// <summary>
        /// Fire this event whenever a bound value gets changed.
        /// Pass the property name to WPF is can update the appropriate UI elements.
        /// </summary>
        /// <param name="property">The property that changed.</param>
        private void OnPropertyChanged(string property)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

    }
}
