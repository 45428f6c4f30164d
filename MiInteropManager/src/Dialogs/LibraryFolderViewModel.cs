using System;
using System.Collections.ObjectModel;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// A library folder in the folder tree. Its sub-folders are asked from the service when the
    /// tree first needs them; the folder last chosen starts selected, with its parents expanded.
    /// </summary>
    public class LibraryFolderViewModel
    {
        private readonly LibraryFolderViewModel _parent;
        private readonly string _name;
        private ObservableCollection<LibraryFolderViewModel> _subFolders;

        public static ILibraryViewController ILibraryViewController { get; set; }

        public static string LastSelectedFolderPath { get; set; }

        public LibraryFolderViewModel(LibraryFolderViewModel parent, string name)
        {
            _parent = parent;
            _name = name;
            string path = GetCompleteFolderPath();
            string lastPath = LastSelectedFolderPath ?? string.Empty;
            IsSelected = string.Equals(path, lastPath, StringComparison.OrdinalIgnoreCase);
            IsExpanded = lastPath.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase);
        }

        public string Name
        {
            get { return _name; }
        }

        public bool IsExpanded { get; set; }

        public bool IsSelected { get; set; }

        public ObservableCollection<LibraryFolderViewModel> SubFolders
        {
            get
            {
                if (_subFolders == null)
                {
                    _subFolders = LoadSubFolders(ILibraryViewController.LibServiceInfo, GetCompleteFolderPath(), this);
                }
                return _subFolders;
            }
        }

        /// <summary>
        /// The folder's path in the library, e.g. /Data/Roads.
        /// </summary>
        public string GetCompleteFolderPath()
        {
            return (_parent == null ? string.Empty : _parent.GetCompleteFolderPath()) + "/" + _name;
        }

        /// <summary>
        /// The sub-folders of the library folder at path ("/" for the top); none when the service
        /// could not list them (its error stays in LibraryServiceInfo.Exception).
        /// </summary>
        public static ObservableCollection<LibraryFolderViewModel> LoadSubFolders(LibraryServiceInfo libServiceInfo, string path, LibraryFolderViewModel parent)
        {
            ObservableCollection<LibraryFolderViewModel> folders = new ObservableCollection<LibraryFolderViewModel>();
            FolderEntry[] entries = libServiceInfo.ListFolderEntries(path);
            if (entries != null)
            {
                foreach (FolderEntry entry in entries)
                {
                    if (entry.Type == FolderType.SubFolder)
                    {
                        folders.Add(new LibraryFolderViewModel(parent, entry.Name));
                    }
                }
            }
            return folders;
        }
    }
}
