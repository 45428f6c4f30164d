/*
 * Cuts a window's WPF content into bitmap tiles, row by row from left to right, across a clipped
 * part of its viewport. All state lives on one shared instance from GetInstance, so only one
 * tiling run can be in progress at a time. The calls must come in order: BeginTiling, then
 * RenderNextTile until it returns null, then EndTiling. Window type 33 sends the work to the data
 * grid helpers and 35 to the legend designer helpers, and any other code sets no visual.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Controls.MILegendDesigner;

namespace TeltaTro.MelsaNex.Controllers
{
    public class WpfBitmapTileManager
    {
        #region private cstr and properties
        /// <summary>
        /// Visual that tiles are rendered from; EndTiling disposes it if it is IDisposable and then
        /// clears it.
        /// </summary>
        private Visual _visual;
        private int _win;
        private int _winType;
        /// <summary>
        /// Boxed LRECT copies of the viewport and its clip region; RenderNextTile unboxes _portRct
        /// to turn viewport coordinates into offsets within the visual.
        /// </summary>
        private ValueType _portRct;
        private ValueType _portRctClip;
        private double _hRes;
        private double _vRes;
        private double _zoom;
        private Int32 _tilesizeWidth;
        private Int32 _tilesizeHeight;
        /// <summary>
        /// Top-left corner of the next tile, in viewport coordinates.
        /// </summary>
        private Int32 _currX;
        private Int32 _currY;
        /// <summary>
        /// Start X is where each new row begins; stop X and Y are the clip region's right and
        /// bottom edges, which no tile goes past.
        /// </summary>
        private Int32 _startDrawX;
        private Int32 _startDrawY;
        private Int32 _stopDrawX;
        private Int32 _stopDrawY;        
        private ValueType _fullBitmapRect;
        private ValueType _drawBitmapRect;
        private static WpfBitmapTileManager s_pWpfBitmapTileManager = null; // static instance
        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static WpfBitmapTileManager GetInstance()
        {
            if (s_pWpfBitmapTileManager == null)
            {
                s_pWpfBitmapTileManager = new WpfBitmapTileManager();
            }
            return s_pWpfBitmapTileManager;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starts tiling a window's contents: keeps the viewport, its clip region, the resolutions,
        /// zoom and tile size, makes the visual the tiles are drawn from (a data grid's or a legend
        /// designer's) and puts
        /// the first tile at the clip region's top left. False when the window gives no visual.
        /// </summary>
        public unsafe bool BeginTiling(int win, int winType, LRECT* pPortRct, LRECT* pPortRctClip, double hRes, double vRes, double zoom, int tilesizeWidth, int tilesizeHeight)
        {
            _win = win;
            _winType = winType;
            _portRct = *pPortRct;
            _portRctClip = *pPortRctClip;
            _hRes = hRes;
            _vRes = vRes;
            _zoom = zoom;
            _tilesizeWidth = tilesizeWidth;
            _tilesizeHeight = tilesizeHeight;
            // Tiling starts at the clip region's top-left corner, not the viewport's.
            _startDrawX = _currX = pPortRctClip->left;
            _startDrawY = _currY = pPortRctClip->top;
            _stopDrawX = pPortRctClip->right;
            _stopDrawY = pPortRctClip->bottom;
            switch (_winType)
            {
                case 33: // Datagrid
                    DataGridController controller = DataGridController.GetDataGridController(win);
                    double width, height;
                    // Only the data grid helper is given the viewport's width and height; a window
                    // with no controller passes a null view.
                    _visual = DataGridMedia.BeginTiling(controller != null ? controller.GetDataGridView() : null,
                        pPortRct->right - pPortRct->left, pPortRct->bottom - pPortRct->top, hRes, vRes, zoom, out width, out height);
                    // Full content size as reported by the helper, with left and top at zero.
                    _fullBitmapRect = new LRECT { right = (int)width, bottom = (int)height };
                    break;
                case 35: // Legend designer
                    LegendDesignerController legendDesigner = LegendDesignerController.GetController(win);
                    double legendWidth, legendHeight;
                    _visual = LegendDesignerMedia.BeginTiling(legendDesigner != null ? legendDesigner.GetLegendDesignerView() : null, hRes, vRes, zoom, out legendWidth, out legendHeight);
                    _fullBitmapRect = new LRECT { right = (int)legendWidth, bottom = (int)legendHeight };
                    break;
            }
            return _visual != null;
        }

        /// <summary>
        /// Renders the tile at the current position, cut to the clip region, from the visual
        /// BeginTiling made, puts its place in the viewport into tileRct and moves on to the next
        /// tile. Null when no tile is left.
        /// </summary>
        public BitmapSource RenderNextTile(out LRECT tileRct)
        {
            // The rectangle is filled before the end check, so the out parameter is always set;
            // right and bottom are clamped to the stop edges, e.g. clip right 250, tile width 100,
            // _currX 200 gives right 250 and width 50.
            tileRct = new LRECT { left = _currX, top = _currY, right = Math.Min(_currX + _tilesizeWidth, _stopDrawX), bottom = Math.Min(_currY + _tilesizeHeight, _stopDrawY) };
            if (_visual == null || _currY >= _stopDrawY)
            {
                return null;
            }
            LRECT portRct = (LRECT)_portRct;
            // Offsets are taken from the viewport's top-left corner, e.g. viewport left 10 and
            // _currX 110 give x 100.
            double x = _currX - portRct.left, y = _currY - portRct.top;
            double width = tileRct.right - tileRct.left, height = tileRct.bottom - tileRct.top;
            BitmapSource tile = null;
            switch (_winType)
            {
                case 33: // Datagrid
                    double tileWidth, tileHeight;
                    tile = DataGridMedia.GetNextTile((DataGridControl)_visual, x, y, width, height, _hRes, _vRes, _zoom,
                        tileRct.right >= _stopDrawX && tileRct.bottom >= _stopDrawY, out tileWidth, out tileHeight);
                    break;
                case 35: // Legend designer
                    tile = LegendDesignerMedia.GetNextTile(_visual, x, y, width, height, _hRes, _vRes, _zoom);
                    break;
            }
            // Moves on after rendering, so each call returns a different tile.
            ComputeNextTilePosition();
            return tile;
        }

        public void EndTiling()
        {
            // Each window type is cleaned up by its own routine before the visual is disposed.
            switch (_winType)
            {
                case 33: // Datagrid
                    Module1.DataGridEndTiling(_visual);
                    break;
                case 35: // Legend designer
                    Module1.LegendDesignerEndTiling(_visual);
                    break;
            }
            // ensure wpf visual is disposed
            IDisposable idisposebale = _visual as IDisposable;
            if (idisposebale != null)
                idisposebale.Dispose();
            // With no visual, RenderNextTile returns null until BeginTiling is called again.
            _visual = null;
        }
        #endregion

        #region Private Methods
        private void ComputeNextTilePosition()
        {
            // With start 0, stop 250 and width 100, X goes 0, 100, 200, then 300 ≥ 250 wraps X to
            // 0 and moves Y down one tile height; RenderNextTile stops once Y reaches the stop
            // edge.
            _currX += _tilesizeWidth;
            if (_currX >= _stopDrawX)
            {
                _currX = _startDrawX;
                _currY += _tilesizeHeight;
            }

        }
        #endregion

        #region Instance cstr
        /// <summary>
        /// Private, so GetInstance is the only way to get an instance; zoom starts at 1.
        /// </summary>
        private WpfBitmapTileManager()
        {
            _visual = null;
            _win = 0;
            _winType = 0;
            _portRct = null;
            _portRctClip = null;
            _hRes = 0;
            _vRes = 0;
            _zoom = 1;
            _tilesizeWidth = 0;
            _tilesizeHeight = 0;
            _currX = 0;
            _currY = 0;
            _startDrawX = 0;
            _startDrawY = 0;
            _stopDrawX = 0;
            _stopDrawY = 0;
            _fullBitmapRect = null;
        }
        #endregion
    }
}
