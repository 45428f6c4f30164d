/*
 * Table control settings: a sorting type that starts at 2 and is stored without checks, and a
 * visibility flag that starts false.
 */
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Preferences
{
    public class TableControlPrefs
    {
        private int _iSortingType;
        private bool _bIsTLVisible;

        public TableControlPrefs()
        {
            _iSortingType = 2;
            _bIsTLVisible = false;
        }

        public int SortingType { get { return _iSortingType; } set { _iSortingType = value; } }
        public bool IsTLVisible { get { return _bIsTLVisible; } set { _bIsTLVisible = value; } }
    }
}
