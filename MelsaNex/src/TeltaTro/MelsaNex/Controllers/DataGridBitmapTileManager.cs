/*
 * Holds the state for drawing a data grid bitmap tile by tile behind one shared instance: tile
 * size, the current tile position and the bounds it walks across. ComputeNextTilePosition steps
 * the position row by row, and EndTiling passes the grid control to Module1.DataGridEndTiling and
 * then drops it.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    using TeltaTro.Controls;
    using System;
    using System.Windows;

    public class DataGridBitmapTileManager
    {
        private TeltaTro.MelsaNex.Controls.DataGridControl _dataGridControl;
        private int _dataGridWin;
        private ValueType _portRct;
        private ValueType _portRctClip;
        private double _hRes;
        private double _vRes;
        private double _zoom;
        private int _tilesizeWidth;
        private int _tilesizeHeight;
        private int _currX;
        private int _currY;
        private int _startDrawX,_startDrawY;
        private int _stopDrawX,_stopDrawY;
        private ValueType _fullBitmapRect;
        private ValueType _drawBitmapRect;
        /// <summary>
        /// The one shared instance, created on first use by GetInstance; the private constructor
        /// leaves that as the only way to get one.
        /// </summary>
        private static DataGridBitmapTileManager s_pDataGridBitmapTileManager = null;

		public static DataGridBitmapTileManager GetInstance()
		{
		    if (s_pDataGridBitmapTileManager==null)
            { 
                s_pDataGridBitmapTileManager = new DataGridBitmapTileManager();
            }
            return s_pDataGridBitmapTileManager;
        }

        public void EndTiling()
        {
            Module1.DataGridEndTiling(_dataGridControl);
            // Cleared after the call, so the instance no longer holds the control once tiling
            // ends.
            _dataGridControl = null;
        }

        private void ComputeNextTilePosition()
        {
            // With start 0, stop 300 and width 100, X goes 0, 100, 200, then 300 wraps back to 0
            // and Y drops one tile height.
            if ((_currX += _tilesizeWidth) >= _stopDrawX)
            {
                _currX = _startDrawX;
                _currY += _tilesizeHeight;
            }
        }
        private DataGridBitmapTileManager()
        {
            _dataGridControl  = null;
		    _dataGridWin      = 0;
            _portRct          = null;
            _portRctClip      = null;
            _hRes             = 0.0;
            _vRes             = 0.0;
            // Zoom starts at 1.0, while the other numeric fields start at zero.
            _zoom             = 1.0;
            _tilesizeWidth    = 0;
            _tilesizeHeight   = 0;
            _currX            = 0;
            _currY            = 0;
            _startDrawX       = 0;
            _startDrawY       = 0;
            _stopDrawX        = 0;
            _stopDrawY        = 0;
            _fullBitmapRect   = null;
        }
    }
}
