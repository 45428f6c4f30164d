/*
 * Holds two on/off settings for the Bing geocode feature as plain get/set flags with no checks or
 * side effects.
 */
namespace TeltaTro.MelsaNex.Preferences
{
	public class BingGeocodePrefs
	{
		private bool _bIsBGVisible;
        private bool _bZoomToBestView;

		#region Constructors
        /// <summary>
        /// Both flags start false; bool fields default to false anyway, so these assignments only
        /// make that explicit.
        /// </summary>
        public BingGeocodePrefs()
		{
			this._bIsBGVisible = false;
            this._bZoomToBestView = false;
		}
		#endregion

		#region Public properties
		public bool IsBGVisible
		{
			get
			{
				return this._bIsBGVisible;
			}
			set
			{
				this._bIsBGVisible = value;
			}
		}
        public bool ZoomToBestView
        {
            get
            {
                return this._bZoomToBestView;
            }
            set
            {
                this._bZoomToBestView = value;
            }
        }
		#endregion
	}
}
