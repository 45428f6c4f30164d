/*
 * Builds and keeps up to date the WPF legend controls of a native legend designer document,
 * reading the document, its legend frames and the host's style caches through raw pointers and
 * Module1 calls. CreateLegends walks the document's frame queue. For each frame, CacheLegendInfo
 * records a LegendInfo entry whose list index is its key, CreateLegendControl fills a
 * LegendControl with one row per unflagged style, and UpdateSwatchesInLegendControl has the host
 * draw each row's bitmap and symbol drawing at the _hres/_vres resolution. The sample sizes and
 * smoothing flag read from the document are shared state: SetRowsFont resets the sizes before
 * SetSwatchSize applies them, and UpdateLegendSwatches redraws swatches when a layer's alpha or
 * the window's rendering settings change. Errors collect as strings until SetErrors reports them,
 * and FreeResources, reached from ReleaseMemory and from both Dispose paths, drops every entry.
 */
namespace TeltaTro.MelsaNex.Interop
{
    using TeltaTro.MelsaNex.Base;
    using TeltaTro.MelsaNex.Controls;
    using TeltaTro.MelsaNex.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Media;

    public partial class MapLegendProvider : IDisposable
    {
        /// <summary>
        /// Native handle of the legend designer document, cast to LEGEND_DESIGNER_DOC* wherever it
        /// is read. The frame queue, layout, smoothing flag and sample sizes are all reached from
        /// it, and InitProvider refuses a zero value.
        /// </summary>
        private uint _hLegendDoc;
        /// <summary>
        /// Window taken from the document's win field in the constructor; GetLegendDesignerWindow
        /// hands it out.
        /// </summary>
        private int _winLegendDesigner;
        /// <summary>
        /// Pixels per inch: GetStyleSwatch converts swatch widths with _hres and heights with
        /// _vres, through PointsToDevice.
        /// </summary>
        private double _hres;
        private double _vres;
        private uint _hToolSettings;
        /// <summary>
        /// Style handles of the rows of the legend being built. CreateLegendControl empties it for
        /// each legend and stops adding rows once it holds MaxRows handles.
        /// </summary>
        private List<uint> _styleBuffer;
        private ValueType _pSwatchRect;
        private ValueType _pReferenceSampleRect;
        /// <summary>
        /// Point height of the rows font, as last recorded by ResetSampleSizes.
        /// </summary>
        private int _fontHeight;
        /// <summary>
        /// Sample sizes in points. The constructor sets them from the document, and
        /// ResetSampleSizes recomputes them from the rows font each time SetRowsFont runs.
        /// CreateLegendControl uses them as floors next to each frame's own minimums.
        /// </summary>
        private int _regionSampleWidth;
        private int _regionSampleHeight;
        private int _lineSampleWidth;
        /// <summary>
        /// Ratio of the document's ints at byte offsets 28 and 24, computed once in InitProvider.
        /// ResetSampleSizes divides the sample height by it to get the width; InitProvider rejects
        /// zero.
        /// </summary>
        private double _regionAspectRatio;
        /// <summary>
        /// True when the document's short at offset 0x34 equals 1. It is passed to each new
        /// SwatchDrawing and refreshed by UpdateLegendSwatches.
        /// </summary>
        private bool _bDefaultSmoothing;
        /// <summary>
        /// When set, CenterSwatches gives every legend the same swatch width; otherwise each legend
        /// is evened out on its own.
        /// </summary>
        private bool _bAlignAcrossLegends;
        /// <summary>
        /// Upper bound on the rows one legend shows. Styles skipped by SkipStyleDef don't count
        /// toward it.
        /// </summary>
        private static int MaxRows = 0x641;
        /// <summary>
        /// Key meaning "no legend"; GetLegendControl and GetLegendInfo(int) test ids against it.
        /// </summary>
        private static int InvalidKey = -1;
        /// <summary>
        /// Legend entries. An entry's index in this list is its key, so removing an entry shifts
        /// the keys of all later ones down by one.
        /// </summary>
        private readonly List<LegendInfo> _legendInfoList;
        /// <summary>
        /// Text frames added through AddTextFrameInfo; a frame's id is its index here.
        /// </summary>
        private readonly List<TextFrameInfo> _textFrameInfo;
        /// <summary>
        /// Messages gathered while building legends; SetErrors reports them and empties the list.
        /// </summary>
        private readonly List<string> _stringErrors;

        /// <summary>
        /// The provider of the legends of a legend designer document, their swatches drawn at the
        /// resolution given (pixels per inch). Throws when the document can't be used (InitProvider).
        /// </summary>
        public unsafe MapLegendProvider(uint hLegendDoc, double hres, double vres)
        {
            this._hLegendDoc = hLegendDoc;
            this._hres = hres;
            this._vres = vres;
            this._legendInfoList = new List<LegendInfo>();
            this._textFrameInfo = new List<TextFrameInfo>();
            this._stringErrors = new List<string>();
            // InitProvider must run before the pointer reads below. It throws for a zero handle,
            // so the cast below never dereferences the zero handle, and it also fills
            // _regionAspectRatio and _bDefaultSmoothing.
            this.InitProvider();
            LEGEND_DESIGNER_DOC* doc = (LEGEND_DESIGNER_DOC*) hLegendDoc;
            this._winLegendDesigner = doc->win;
            this._bAlignAcrossLegends = doc->bAlignAcrossLegends == 1;
            // These starting sample sizes hold until SetRowsFont calls ResetSampleSizes. The line
            // sample starts as wide as the region sample.
            this._regionSampleWidth = doc->regionWidth;
            this._regionSampleHeight = doc->regionHeight;
            this._lineSampleWidth = doc->regionWidth;
        }

        /// <summary>
        /// The provider of the legends of the legend designer window winLegendDesigner.
        /// </summary>
        public MapLegendProvider(int winLegendDesigner, double hres, double vres)
            : this(Module1.WinGetLegendDoc(winLegendDesigner), hres, vres)
        {
        }

        /// <summary>
        /// Builds an entry and a control for each frame in the document's legend queue and returns
        /// how many entries the list holds. A frame without a layer, or a legend left without a
        /// control, abandons the whole build: an error is queued, ReleaseMemory drops every entry
        /// and 0 is returned. A non-theme layer without a style cache is only skipped, with its own
        /// error. Entries are appended, because the list isn't emptied first.
        /// </summary>
        public virtual unsafe int CreateLegends(bool* pbCustomPositioning)
        {
            LegendInfo info;
            uint queueElement;
            LegendSpec* legendDocumentPointer;
            int key;
            uint styleCache;
            uint hLegendDoc = this._hLegendDoc;
            if (hLegendDoc != 0)
            {
                LEGEND_DESIGNER_DOC* legend_designer_docPtr = (LEGEND_DESIGNER_DOC*) hLegendDoc;
                // The int at byte offset 12 of the document is taken as the legend spec pointer. A
                // null spec leaves nothing to build, and the method falls through to returning the
                // current count.
                legendDocumentPointer = (LegendSpec*) *((int*) ((byte*) legend_designer_docPtr + 12));
                if (legendDocumentPointer != null)
                {
                    // The caller's flag gets 1 when the spec's int at offset 0x30 is -1, else 0.
                    // It is written as a single byte.
                    if ((UIntPtr) pbCustomPositioning != UIntPtr.Zero)
                    {
                        *((sbyte*) pbCustomPositioning) = (sbyte) ((*((int*) ((byte*) legendDocumentPointer + 0x30)) == -1) ? 1 : 0);
                    }
                    // When the spec holds -1 there but the document's layout is not yet -1, the
                    // layout is set to -1, so CustomLayout answers true from then on.
                    if ((*((int*) ((byte*) legendDocumentPointer + 0x30)) == -1) && !this.CustomLayout())
                    {
                        this.SetLayout(-1);
                    }
                    // Starts at element 0 of the queue embedded at offset 0x34 of the spec. Each
                    // element is a frame handle, which CacheLegendInfo and CreateLegendControl
                    // cast to LEGEND_FRAME*.
                    queueElement = Module1.GetQueueElement((QUEUE*) ((byte*) legendDocumentPointer + 0x34), 0);
                    if (queueElement != 0)
                    {
                        do
                        {
                            // Key is the index of the entry just appended (Count-1); -1 means the
                            // frame has no layer and nothing was added.
                            key = this.CacheLegendInfo(queueElement, legend_designer_docPtr);
                            if (key == -1)
                            {
                                this._stringErrors.Add(InteropUtility.GetResString(0x5ab));
                                this.ReleaseMemory();
                                return 0;
                            }
                            info = this._legendInfoList[key];
                            if (info.bThemeLegend)
                            {
                                // A theme legend takes its rows from the theme's styles. When the
                                // theme returns none, no control is made and the null check below
                                // aborts the build.
                                this.CreateThemeLegendControl(info, queueElement);
                            }
                            else
                            {
                                // A non-theme layer draws from the layer's style cache, forced to
                                // the override when the frame carried one.
                                styleCache = this.GetStyleCache(info, queueElement);
                                if (styleCache == 0)
                                {
                                    // The failing entry is the last in the list (its key is
                                    // Count-1), so RemoveAt leaves the keys of earlier entries
                                    // unchanged.
                                    this.NotifyInitError(info);
                                    this._legendInfoList.RemoveAt(key);
                                    if (this.ClearLegendInfo(info))
                                    {
                                        IDisposable disposable = info as IDisposable;
                                        if (disposable != null)
                                        {
                                            disposable.Dispose();
                                        }
                                    }
                                    // In a do-while, continue jumps to the loop condition, so the
                                    // queue still advances to the next frame.
                                    continue;
                                }
                                this.CreateLegendControl(info, queueElement, styleCache);
                            }
                            // Only the theme path can get here, when the theme had no styles;
                            // CreateLegendControl sets a control on the entry whenever it runs.
                            if (info.pLegendControl == null)
                            {
                                this._stringErrors.Add(InteropUtility.GetResString(0x5ab));
                                this.ReleaseMemory();
                                return 0;
                            }
                        }
                        while ((queueElement = Module1.QueueNext(queueElement)) != 0);
                    }
                }
            }
            // The count includes entries left from any earlier call.
            return this.NumLegends();
        }

        /// <summary>
        /// Same build without reporting custom positioning: the null pointer tells the full
        /// overload to skip writing the flag.
        /// </summary>
        public virtual unsafe int CreateLegends() => 
            this.CreateLegends((bool*) UIntPtr.Zero);

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UpdateLegendSwatches(LegendInfo pLegendInfo)
        {
            // Redraws one entry's swatches unconditionally, with its own layer as the parent; only
            // a null entry returns false.
            if (pLegendInfo != null)
            {
                this.UpdateSwatchesInLegendControl(pLegendInfo, pLegendInfo.hMapLayer);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-reads each entry's displayed alpha and the designer window's rendering settings,
        /// redraws swatches once a change is seen, then evens out their widths. Returns true when
        /// the list holds at least one non-null entry, whether or not anything changed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool UpdateLegendSwatches(uint hParentVL)
        {
            LegendInfo info;
            bool bChanged;
            LEGEND_DESIGNER_DOC* legendDocPtr;
            bool bDefaultSmoothing;
            MIVectorSmoothing nVectorSmoothing;
            MIImageSmoothing nImageSmoothing;
            MITextSmoothing nTextSmoothing;
            bool bEnhancedRendering;
            short previousAlpha;
            short displayedAlpha;
            int count;
            int index;
            bool bUpdated = false;
            // bChanged is set before the loop and never cleared inside it. Once one entry, or the
            // document's smoothing flag, changes, that entry and every later entry are redrawn.
            bChanged = false;
            count = this._legendInfoList.Count;
            index = 0;
            if (0 >= count)
            {
                return bUpdated;
            }
            do
            {
                info = this._legendInfoList[index];
                if (info != null)
                {
                    previousAlpha = info.alpha;
                    displayedAlpha = Module1.ViewLayer_GetDisplayedAlpha(info.hMapLayer);
                    if (displayedAlpha != previousAlpha)
                    {
                        info.alpha = displayedAlpha;
                        bChanged = true;
                    }
                    uint hLegendDoc = this._hLegendDoc;
                    if (hLegendDoc != 0)
                    {
                        legendDocPtr = (LEGEND_DESIGNER_DOC*) hLegendDoc;
                        // The same short at offset 0x34 that InitProvider reads. The new value is
                        // stored at once, so only the first entry to see a change sets bChanged
                        // for that reason.
                        bDefaultSmoothing = *((short*) ((byte*) legendDocPtr + 0x34)) == 1;
                        if (this._bDefaultSmoothing != bDefaultSmoothing)
                        {
                            this._bDefaultSmoothing = bDefaultSmoothing;
                            bChanged = true;
                        }
                        bool enhancedRendering = info.bEnhancedRendering;
                        // The window here is the int at offset 4 of the document. Each of the four
                        // settings is compared with the value CacheLegendInfo stored in the entry
                        // and written back when it differs. For example, a cached text smoothing
                        // of 0 against a current 2 stores 2 and marks the entry for redrawing.
                        bEnhancedRendering = (Module1.WinGetEnhancedRendering(*((int*) ((byte*) legendDocPtr + 4))) != 0) ? true : false;
                        if (bEnhancedRendering != enhancedRendering)
                        {
                            info.bEnhancedRendering = bEnhancedRendering;
                            bChanged = true;
                        }
                        MITextSmoothing smoothing = (MITextSmoothing) info.nTextSmoothing;
                        nTextSmoothing = Module1.WinGetTextSmoothing(*((int*) ((byte*) legendDocPtr + 4)));
                        if (nTextSmoothing != smoothing)
                        {
                            info.nTextSmoothing = (short) nTextSmoothing;
                            bChanged = true;
                        }
                        MIImageSmoothing smoothing2 = (MIImageSmoothing) info.nImageSmoothing;
                        nImageSmoothing = Module1.WinGetImageSmoothing(*((int*) ((byte*) legendDocPtr + 4)));
                        if (nImageSmoothing != smoothing2)
                        {
                            info.nImageSmoothing = (short) nImageSmoothing;
                            bChanged = true;
                        }
                        MIVectorSmoothing smoothing3 = (MIVectorSmoothing) info.nVectorSmoothing;
                        nVectorSmoothing = Module1.WinGetVectorSmoothing(*((int*) ((byte*) legendDocPtr + 4)));
                        if (nVectorSmoothing != smoothing3)
                        {
                            info.nVectorSmoothing = (short) nVectorSmoothing;
                            bChanged = true;
                        }
                    }
                    if (bChanged)
                    {
                        // hParentVL is passed on unchanged to UpdateSwatchesInLegendControl.
                        this.UpdateSwatchesInLegendControl(info, hParentVL);
                    }
                    bUpdated = true;
                }
                index++;
            }
            while (index < count);
            if (bChanged)
            {
                // Swatch sizes may have changed, so widths are evened out again, across all
                // legends when _bAlignAcrossLegends is set.
                this.CenterSwatches();
            }
            return bUpdated;
        }

        /// <summary>
        /// Redraws the entries that are graduated theme legends. Each match overwrites bUpdated, so
        /// the result is that of the last such entry, and false when there is none.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UpdateLegendReferenceSamples()
        {
            int index;
            LegendInfo info;
            int count;
            bool bUpdated = false;
            count = this._legendInfoList.Count;
            index = 0;
            if (0 >= count)
            {
                return bUpdated;
            }
            do
            {
                info = this._legendInfoList[index];
                if (this.HasReferenceSample(info))
                {
                    bUpdated = this.UpdateReferenceSampleInLegendControl(info);
                }
                index++;
            }
            while (index < count);
            return bUpdated;
        }

        public virtual int NumLegends() => 
            this._legendInfoList.Count;

        /// <summary>
        /// With alignment on, finds the widest swatch across all legends and gives that width to
        /// every row of every legend. For example, legends whose widest swatches are 20 and 32 both
        /// get 32. With alignment off, each legend's rows get that legend's own widest width.
        /// </summary>
        public virtual void CenterSwatches()
        {
            double maxWidth;
            LegendControl pLegendControl;
            if (this._bAlignAcrossLegends)
            {
                maxWidth = 0.0;
                using (List<LegendInfo>.Enumerator enumerator = this._legendInfoList.GetEnumerator())
                {
                    double width;
                    while (enumerator.MoveNext())
                    {
                        LegendInfo current = enumerator.Current;
                        if (maxWidth > this.GetLegendSwatchMaxWidth(current.pLegendControl))
                        {
                            width = maxWidth;
                        }
                        else
                        {
                            width = this.GetLegendSwatchMaxWidth(current.pLegendControl);
                        }
                        maxWidth = width;
                    }
                    // A maximum of 0 (no legends, or no rows) leaves every row untouched, and the
                    // return below also skips the per-legend pass.
                    if (maxWidth > 0.0)
                    {
                        using (List<LegendInfo>.Enumerator enumerator2 = this._legendInfoList.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                this.SetLegendSwatchMaxWidth(enumerator2.Current.pLegendControl, maxWidth);
                            }
                        }
                    }
                    // The return sits inside the using block, so the enumerator is still disposed.
                    // The per-legend pass below runs only when alignment is off.
                    return;
                }
            }
            using (List<LegendInfo>.Enumerator enumerator3 = this._legendInfoList.GetEnumerator())
            {
                while (enumerator3.MoveNext())
                {
                    pLegendControl = enumerator3.Current.pLegendControl;
                    // Passing the legend's own maximum evens out its rows and raises each drawing
                    // row's height to its drawing's height.
                    this.SetLegendSwatchMaxWidth(pLegendControl, this.GetLegendSwatchMaxWidth(pLegendControl));
                }
            }
        }

        public virtual uint GetLegendDesignerDoc() => 
            this._hLegendDoc;

        /// <summary>
        /// Any id other than InvalidKey goes straight to the List indexer, so an id outside the
        /// list throws ArgumentOutOfRangeException. GetLegendInfo(int) range-checks instead.
        /// </summary>
        public virtual LegendControl GetLegendControl(int id) => 
            ((id != InvalidKey) ? this._legendInfoList[id].pLegendControl : null);

        /// <summary>
        /// Linear search by reference; null when no entry holds this control. Passing null finds
        /// the first entry whose control has been cleared.
        /// </summary>
        public virtual LegendInfo GetLegendInfo(LegendControl legendControl)
        {
            using (List<LegendInfo>.Enumerator enumerator = this._legendInfoList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LegendInfo current = enumerator.Current;
                    if (current.pLegendControl == legendControl)
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first entry for the layer, so a layer with two frames yields only the
        /// earlier one.
        /// </summary>
        public virtual LegendInfo GetLegendInfo(uint hMapLayer)
        {
            using (List<LegendInfo>.Enumerator enumerator = this._legendInfoList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LegendInfo current = enumerator.Current;
                    if (current.hMapLayer == hMapLayer)
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ids outside 0..Count-1, InvalidKey included, give null.
        /// </summary>
        public virtual LegendInfo GetLegendInfo(int id)
        {
            if ((id > InvalidKey) && (id < this._legendInfoList.Count))
            {
                return this._legendInfoList[id];
            }
            return null;
        }

        /// <summary>
        /// Returns -1 for null or for an entry not in the list. A key stays valid only until an
        /// earlier entry is removed.
        /// </summary>
        public virtual int GetLegendKey(LegendInfo legendInfo)
        {
            if (legendInfo != null)
            {
                return this._legendInfoList.IndexOf(legendInfo);
            }
            return -1;
        }

        public virtual int GetLegendDesignerWindow() => 
            this._winLegendDesigner;

        /// <summary>
        /// Same search as GetLegendInfo(uint), but returns the index, which is the entry's key.
        /// </summary>
        public virtual int GetLegendFrameId(uint hMapLayer)
        {
            for (int i = 0; i < this._legendInfoList.Count; i++)
            {
                if (this._legendInfoList[i].hMapLayer == hMapLayer)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes the entry, clears its control and overrides, then disposes it if it is
        /// IDisposable. An entry not in the list is left untouched, and later entries' keys drop by
        /// one.
        /// </summary>
        public virtual void DestroyLegendInfo(LegendInfo pLegendInfo)
        {
            if (this._legendInfoList.Remove(pLegendInfo) && this.ClearLegendInfo(pLegendInfo))
            {
                IDisposable disposable = pLegendInfo as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Same bounds-checked lookup as GetTextFrameInfo.
        /// </summary>
        public virtual TextFrameInfo GetTitleFrameInto(int id) => 
            ((id > -1) && (id < this._textFrameInfo.Count)) ? this._textFrameInfo[id] : null;

        /// <summary>
        /// Reads the XFONT by byte offsets: a zero-terminated name at 10, a color at 44, a short
        /// size at 42 and style flags at 0. Bit 0 of the flags is underline and bit 1 is italic, so
        /// flags 3 give both and flags 2 give italic only.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SetTitleFont(LegendControl legend, XFONT* pFont)
        {
            uint styleFlags;
            bool bUnderline;
            bool bItalics;
            string fontName = new string((sbyte*) ((byte*) pFont + 10));
            bool result = false;
            if (fontName != null)
            {
                System.Windows.Media.Color fontColor = InteropUtility.NativeToClrColor((uint) *((int*) ((byte*) pFont + 44)));
                styleFlags = (uint) *((int*) pFont);
                bUnderline = (((byte) styleFlags) & 1) != 0;
                bItalics = ((styleFlags >> 1) & 1) != 0;
                legend.SetTitleFont(fontName, *((short*)((byte*)pFont + 42)), bItalics, bUnderline, fontColor);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Sets the title from a C string. A null pointer or an empty string sets the title to null
        /// and leaves the font alone; a non-empty one also sets the font from pFont.
        /// </summary>
        public virtual unsafe void SetTitle(LegendControl legend, sbyte* pTitle, XFONT* pFont)
        {
            if (pTitle != null)
            {
                // Walks to the terminating zero; end equals pTitle only when the first byte is
                // already zero.
                sbyte* end = pTitle;
                if (*end != 0)
                {
                    do
                    {
                        end++;
                    }
                    while (*end != 0);
                }
                if (end != pTitle)
                {
                    legend.Title = new string(pTitle);
                    this.SetTitleFont(legend, pFont);
                    return;
                }
            }
            legend.Title = null;
        }

        /// <summary>
        /// A zero handle leaves the current title as it is, unlike the pointer overload, which sets
        /// it to null for a null pointer.
        /// </summary>
        public virtual unsafe void SetTitle(LegendControl legend, uint hTitle, XFONT* pFont)
        {
            if (hTitle != 0)
            {
                this.SetTitle(legend, (sbyte*) hTitle, pFont);
            }
        }

        /// <summary>
        /// Sizes are in points; GetStyleSwatch converts them to pixels when drawing.
        /// </summary>
        public virtual void SetSwatchSize(LegendControl legend, int ptsRegionWidth, int ptsRegionHeight, int ptsLineWidth)
        {
            legend.RegionSampleWidth = ptsRegionWidth;
            legend.RegionSampleHeight = ptsRegionHeight;
            legend.LineSampleWidth = ptsLineWidth;
        }

        /// <summary>
        /// Same XFONT reading as SetTitleFont, applied to the subtitle.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SetSubtitleFont(LegendControl legend, XFONT* pFont)
        {
            uint styleFlags;
            bool bUnderline;
            bool bItalics;
            string fontName = new string((sbyte*) ((byte*) pFont + 10));
            bool result = false;
            if (fontName != null)
            {
                System.Windows.Media.Color fontColor = InteropUtility.NativeToClrColor((uint) *((int*) ((byte*) pFont + 44)));
                styleFlags = (uint) *((int*) pFont);
                bUnderline = (((byte) styleFlags) & 1) != 0;
                bItalics = ((styleFlags >> 1) & 1) != 0;
                legend.SetSubtitleFont(fontName, *((short*)((byte*)pFont + 42)), bItalics, bUnderline, fontColor);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same rules as SetTitle: null or empty sets the subtitle to null without touching its
        /// font.
        /// </summary>
        public virtual unsafe void SetSubtitle(LegendControl legend, sbyte* pSubtitle, XFONT* pFont)
        {
            if (pSubtitle != null)
            {
                sbyte* end = pSubtitle;
                if (*end != 0)
                {
                    do
                    {
                        end++;
                    }
                    while (*end != 0);
                }
                if (end != pSubtitle)
                {
                    legend.Subtitle = new string(pSubtitle);
                    this.SetSubtitleFont(legend, pFont);
                    return;
                }
            }
            legend.Subtitle = null;
        }

        /// <summary>
        /// A zero handle leaves the subtitle unchanged.
        /// </summary>
        public virtual unsafe void SetSubtitle(LegendControl legend, uint hSubtitle, XFONT* pFont)
        {
            if (hSubtitle != 0)
            {
                this.SetSubtitle(legend, (sbyte*) hSubtitle, pFont);
            }
        }

        /// <summary>
        /// Same XFONT reading as SetTitleFont for the rows. Unlike the title setters, it then
        /// resizes the provider's samples from the font.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SetRowsFont(LegendControl legend, XFONT* pFont)
        {
            uint styleFlags;
            bool bUnderline;
            bool bItalics;
            string fontName = new string((sbyte*) ((byte*) pFont + 10));
            bool result = false;
            if (fontName != null)
            {
                System.Windows.Media.Color fontColor = InteropUtility.NativeToClrColor((uint) *((int*) ((byte*) pFont + 44)));
                styleFlags = (uint) *((int*) pFont);
                bUnderline = (((byte) styleFlags) & 1) != 0;
                bItalics = ((styleFlags >> 1) & 1) != 0;
                legend.SetRowsFont(fontName, *((short*)((byte*)pFont + 42)), bItalics, bUnderline, fontColor);
                result = true;
            }
            // Runs whatever the result. It rewrites _regionSampleHeight, _regionSampleWidth and
            // _lineSampleWidth, which CreateLegendControl reads right after in SetSwatchSize, so
            // the call order there matters.
            this.ResetSampleSizes(pFont);
            return result;
        }

        /// <summary>
        /// Reports each queued message through SetMIMBError in the order it was added, then empties
        /// the queue so a later call doesn't repeat them.
        /// </summary>
        public virtual void SetErrors()
        {
            string current;
            using (List<string>.Enumerator enumerator = this._stringErrors.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    current = enumerator.Current;
                    InteropUtility.SetMIMBError(1, 0x5bf, current, null);
                }
            }
            this.ClearStringErrors();
        }

        public virtual TextFrameInfo GetTextFrameInfo(int id) => 
            ((id > -1) && (id < this._textFrameInfo.Count)) ? this._textFrameInfo[id] : null;

        /// <summary>
        /// A zero handle leaves the frame's text unchanged.
        /// </summary>
        public virtual unsafe void SetTextFrameText(LegendTextFrame legend, uint hTitle, XFONT* pFont)
        {
            if (hTitle != 0)
            {
                this.SetTextFrameText(legend, (sbyte*) hTitle, pFont);
            }
        }

        /// <summary>
        /// Null or empty sets the text to null without touching the font; otherwise both are set.
        /// </summary>
        public virtual unsafe void SetTextFrameText(LegendTextFrame legend, sbyte* pString, XFONT* pFont)
        {
            if (pString != null)
            {
                sbyte* end = pString;
                if (*end != 0)
                {
                    do
                    {
                        end++;
                    }
                    while (*end != 0);
                }
                if (end != pString)
                {
                    legend.Text = new string(pString);
                    this.SetTextFrameTextFont(legend, pFont);
                    return;
                }
            }
            legend.Text = null;
        }

        /// <summary>
        /// Same XFONT reading as SetTitleFont; a text frame takes the font through its own
        /// SetTitleFont.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SetTextFrameTextFont(LegendTextFrame legend, XFONT* pFont)
        {
            uint styleFlags;
            bool bUnderline;
            bool bItalics;
            string fontName = new string((sbyte*) ((byte*) pFont + 10));
            bool result = false;
            if (fontName != null)
            {
                System.Windows.Media.Color fontColor = InteropUtility.NativeToClrColor((uint) *((int*) ((byte*) pFont + 44)));
                styleFlags = (uint) *((int*) pFont);
                bUnderline = (((byte) styleFlags) & 1) != 0;
                bItalics = ((styleFlags >> 1) & 1) != 0;
                legend.SetTitleFont(fontName, *((short*)((byte*)pFont + 42)), bItalics, bUnderline, fontColor);
                result = true;
            }
            return result;
        }

        public virtual int NumOfTextLegends() => 
            this._textFrameInfo.Count;

        /// <summary>
        /// Adds a text frame of the designer; returns its id.
        /// </summary>
        public virtual int AddTextFrameInfo(TextFrameInfo pTextFrameInfo)
        {
            // The id is the index and stays valid only until an earlier frame is destroyed.
            this._textFrameInfo.Add(pTextFrameInfo);
            return this._textFrameInfo.Count - 1;
        }

        /// <summary>
        /// Like DestroyLegendInfo: the frame is removed, its title frame disposed, then the frame
        /// itself disposed if it is IDisposable.
        /// </summary>
        public virtual void DestroyTextFrameInfo(TextFrameInfo pLegendInfo)
        {
            if (this._textFrameInfo.Remove(pLegendInfo) && this.ClearTextFrameInfo(pLegendInfo))
            {
                IDisposable disposable = pLegendInfo as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the frame's LegendTextFrame when it is IDisposable. Returns true for any
        /// non-null info, whether or not there was anything to dispose.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ClearTextFrameInfo(TextFrameInfo pLegendInfo)
        {
            if (pLegendInfo != null)
            {
                IDisposable disposable;
                LegendTextFrame pLegendTitle = pLegendInfo.pLegendTitle;
                if (pLegendTitle != null)
                {
                    disposable = pLegendTitle as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetLegendSwatchSmoothing() => 
            this._bDefaultSmoothing;

        /// <summary>
        /// CreateLegends calls this on failure; it drops every legend entry and text frame.
        /// </summary>
        protected virtual void ReleaseMemory()
        {
            this.FreeResources();
        }

        /// <summary>
        /// Asks the host for the layer's style cache under the entry's cache spec. When the entry
        /// has overrides, the first one is applied to the returned cache. Returns 0 for a null
        /// entry or when the host gives no styles.
        /// </summary>
        protected virtual unsafe uint GetStyleCacheFromMapLayer(LegendInfo pLegendInfo, short bForceStyleOverride)
        {
            if (pLegendInfo == null)
            {
                return 0;
            }
            uint hStyles = Module1.ViewLayer_GetStylesEx(pLegendInfo.hMapLayer, pLegendInfo.hCacheSpec, bForceStyleOverride);
            if (hStyles != 0)
            {
                List<uint> pStyleOverride = pLegendInfo.pStyleOverride;
                if (pStyleOverride != null)
                {
                    // Only element 0 of the override list is used, read as a TOOL_SETTINGS
                    // pointer.
                    TOOL_SETTINGS* toolSettingsPtr = (TOOL_SETTINGS*) pStyleOverride[0];
                    Module1.OverrideStyleCache(hStyles, toolSettingsPtr);
                }
            }
            return hStyles;
        }

        /// <summary>
        /// A count of 0 or less leaves the control's requested columns unchanged.
        /// </summary>
        protected virtual void SetColumnsNumber(LegendControl legend, int columnsNumber)
        {
            if ((legend != null) && (columnsNumber > 0))
            {
                legend.ColumnsRequested = columnsNumber;
            }
        }

        /// <summary>
        /// Negative heights become 0, and 0 is ignored. A positive height is scaled by
        /// WpfHelper.GetWpfDeviceIndPixel, so 100 with a factor of 1.25 requests 125.
        /// </summary>
        protected virtual void SetHeight(LegendControl legend, double height)
        {
            if (height < 0.0)
            {
                height = 0.0;
            }
            if ((legend != null) && (height > 0.0))
            {
                legend.ContainerHeightRequested = WpfHelper.GetWpfDeviceIndPixel * height;
            }
        }

        /// <summary>
        /// A width of 0 or less leaves the control's label width unchanged.
        /// </summary>
        protected virtual void SetLabelMaxWidth(LegendControl legend, double maxWidth)
        {
            if ((legend != null) && (maxWidth > 0.0))
            {
                legend.LabelMaxWidth = maxWidth;
            }
        }

        /// <summary>
        /// Checks the handle, allocates the style buffer, and reads the aspect ratio and smoothing
        /// flag. Each failure sets the host error before throwing, so the constructor doesn't
        /// return a half-set object.
        /// </summary>
        private unsafe void InitProvider()
        {
            if (this._hLegendDoc == 0)
            {
                Module1.SetError(4, 0x5ab, null, null);
                throw new ArgumentException("MapLegendProvider InitProvider: _hLegendDoc");
            }
            if (!this.AllocStyleBuffer())
            {
                Module1.SetError(4, 0x5ab, null, null);
                throw new OutOfMemoryException("MapLegendProvider InitProvider: AllocStyleBuffer");
            }
            LEGEND_DESIGNER_DOC* hLegendDoc = (LEGEND_DESIGNER_DOC*) this._hLegendDoc;
            // The two ints are divided as doubles. For example, 24 over 12 gives 2.0, and
            // ResetSampleSizes then makes samples half as wide as they are high.
            this._regionAspectRatio = *((int*)((byte*)hLegendDoc + 28)) / ((double) *((int*) ((byte*) hLegendDoc + 24)));
            this._bDefaultSmoothing = *((short*) ((byte*) hLegendDoc + 0x34)) == 1;
            // A zero ratio would make ResetSampleSizes divide by zero, so it is rejected here.
            if (this._regionAspectRatio == 0.0)
            {
                Module1.SetError(4, 0x5ab, null, null);
                throw new ArgumentException("MapLegendProvider InitProvider: _regionAspectRatio");
            }
        }

        /// <summary>
        /// Same work as ClearTextFrameInfo; FreeResources calls this one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ClearTitleFramesInfo(TextFrameInfo pTextFrameInfo)
        {
            if (pTextFrameInfo != null)
            {
                IDisposable disposable;
                LegendTextFrame pLegendTitle = pTextFrameInfo.pLegendTitle;
                if (pLegendTitle != null)
                {
                    disposable = pLegendTitle as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps brush to Region, pen to Line and point to Symbol; any other type gives the enum's
        /// zero value.
        /// </summary>
        private StyleSwatchType StyleTypeToStyleSwatchType(eSTYLE_TYPE stType)
        {
            StyleSwatchType swatchType = 0;
            switch (stType)
            {
                case eSTYLE_TYPE.STTYPE_BRUSH:
                    swatchType = StyleSwatchType.Region;
                    break;

                case eSTYLE_TYPE.STTYPE_PEN:
                    swatchType = StyleSwatchType.Line;
                    break;

                case eSTYLE_TYPE.STTYPE_POINT:
                    swatchType = StyleSwatchType.Symbol;
                    break;
            }
            return swatchType;
        }

        /// <summary>
        /// Points are 1/72 inch, so 36 points at 96 dpi give 36*96/72 = 48 pixels. Convert.ToInt32
        /// rounds to the nearest integer with halves going to even, so 2.5 becomes 2.
        /// </summary>
        private int PointsToDevice(int pts, double res) => 
            Convert.ToInt32((double) ((pts * res) / 72.0));

        /// <summary>
        /// Widest swatch among a legend's rows: drawing rows count by their drawing's width, the
        /// others by their SwatchWidth. Returns 0 for a null control, null rows or no rows.
        /// </summary>
        private double GetLegendSwatchMaxWidth(LegendControl legend)
        {
            double swatchWidth;
            double ratio = 0.0;
            if (legend != null)
            {
                ObservableCollection<LegendRowVm> legendRows = legend.LegendRows;
                if (legendRows != null)
                {
                    using (IEnumerator<LegendRowVm> enumerator = legendRows.GetEnumerator())
                    {
                        double drawingWidth;
                        while (enumerator.MoveNext())
                        {
                            LegendRowVm current = enumerator.Current;
                            if (current.DisplayAsDrawing)
                            {
                                // Running maximum: rows of widths 12, 30 and 18 leave 30.
                                if (ratio > current.SwatchDrawing.Width)
                                {
                                    drawingWidth = ratio;
                                }
                                else
                                {
                                    drawingWidth = current.SwatchDrawing.Width;
                                }
                                ratio = drawingWidth;
                                continue;
                            }
                            if (ratio > current.SwatchWidth)
                            {
                                swatchWidth = ratio;
                            }
                            else
                            {
                                swatchWidth = current.SwatchWidth;
                            }
                            ratio = swatchWidth;
                        }
                    }
                }
            }
            return ratio;
        }

        /// <summary>
        /// Gives every row the width. Drawing rows also get at least their drawing's height. A
        /// width of 0 or less, or a null control, changes nothing.
        /// </summary>
        private void SetLegendSwatchMaxWidth(LegendControl legend, double maxSampleWidth)
        {
            double swatchHeight;
            if ((maxSampleWidth > 0.0) && (legend != null))
            {
                ObservableCollection<LegendRowVm> legendRows = legend.LegendRows;
                if (legendRows != null)
                {
                    using (IEnumerator<LegendRowVm> enumerator = legendRows.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            LegendRowVm current = enumerator.Current;
                            current.SwatchWidth = maxSampleWidth;
                            if (current.DisplayAsDrawing)
                            {
                                if (current.SwatchHeight > current.SwatchDrawing.Height)
                                {
                                    swatchHeight = current.SwatchHeight;
                                }
                                else
                                {
                                    swatchHeight = current.SwatchDrawing.Height;
                                }
                                current.SwatchHeight = swatchHeight;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the entry's settings into the native struct by offset: a short 1 or 0 at 0, and
        /// the three smoothing values as ints at 4, 8 and 12. The struct then goes to the host's
        /// StyleDrawSwatch.
        /// </summary>
        private unsafe void GetEnhancedRenderingInfo(LegendInfo pLegendInfo, ENHANCED_RENDERING_INFO* pEnhancedRenderingInfo)
        {
            *((short*) pEnhancedRenderingInfo) = pLegendInfo.bEnhancedRendering ? ((byte)1) : ((byte)0);
            *((int*) ((byte*) pEnhancedRenderingInfo + 4)) = pLegendInfo.nTextSmoothing;
            *((int*) ((byte*) pEnhancedRenderingInfo + 8)) = pLegendInfo.nImageSmoothing;
            *((int*) ((byte*) pEnhancedRenderingInfo + 12)) = pLegendInfo.nVectorSmoothing;
        }

        /// <summary>
        /// Converts the native symbol into font symbol settings and adds it to the drawing as one
        /// character, centered vertically. Returns what AddSymbol reports.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool AddSymbolDrawing(SwatchDrawing drawing, SYMBOL* pSymbol)
        {
            FontSymbolInfo fontSymbolInfo;
            IDisposable disposable;
            bool result = false;
            fontSymbolInfo = new FontSymbolInfo();
            if (fontSymbolInfo != null)
            {
                LegendDesignerInterop.ConvertToFontSymbolInfo(pSymbol, fontSymbolInfo);
                // The character is the symbol's first short taken as one UTF-16 code unit; its
                // size goes from points to WPF pixels.
                result = drawing.AddSymbol(new string((char) *((short*) pSymbol), 1), fontSymbolInfo.fontFamily, WpfHelper.PointsToWpfPixels(fontSymbolInfo.size), fontSymbolInfo.fillColor, fontSymbolInfo.angle, fontSymbolInfo.halo, fontSymbolInfo.haloColor, fontSymbolInfo.italic, fontSymbolInfo.bold, fontSymbolInfo.shadow, fontSymbolInfo.shadowColor, VerticalAlignment.Center);
                disposable = fontSymbolInfo as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a collection row's swatches from CollectionFlags: the 4 bit adds the point part,
        /// the 2 bit the pen part and the 1 bit the brush part, so flags 5 give point and brush.
        /// The point part goes into the drawing as a symbol and the pen and brush parts as bitmaps
        /// aligned at the bottom. SwatchHelper combines the three bitmaps into the row's single
        /// bitmap.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool CreateCollectionDrawing(LegendRowVm row, ENHANCED_RENDERING_INFO* pRenderingInfo, List<uint> pStyleOverrideint, int rgnWidth, int rgnHeight, int lnWidth, 
            FontAutoSizeSetting useAutoFontSize, int fontHeight)
        {
            ToolSettingsWrapper styleDefs;
            uint styleHandle;
            SwatchDrawing typeDrawing;
            Bitmap bitmapStyle;
            Bitmap pointSwatch;
            Bitmap defSwatch;
            int collectionFlags;
            if (row == null)
            {
                return false;
            }
            styleDefs = row.GetStyleDefs();
            // A row without style definitions keeps its old swatches, and false is returned.
            if ((styleDefs == null) || (styleDefs.FHandle == UIntPtr.Zero))
            {
                return false;
            }
            // The first override replaces the row's own style; GetStyleSwatch and
            // CreateSymbolDrawing also switch to it on their own.
            if (pStyleOverrideint != null)
            {
                styleHandle = pStyleOverrideint[0];
            }
            else
            {
                styleHandle = (uint) styleDefs.FHandle;
            }
            typeDrawing = new SwatchDrawing(this._bDefaultSmoothing);
            if (typeDrawing == null)
            {
                return false;
            }
            bitmapStyle = null;
            pointSwatch = null;
            defSwatch = null;
            collectionFlags = row.CollectionFlags;
            if ((collectionFlags & 4) != 0)
            {
                // The region sizes are passed on, but a point swatch takes its size from the
                // symbol or the font height instead.
                bitmapStyle = this.GetStyleSwatch(styleHandle, eSTYLE_TYPE.STTYPE_POINT, pRenderingInfo, pStyleOverrideint, rgnWidth, rgnHeight, lnWidth, useAutoFontSize, fontHeight);
                this.CreateSymbolDrawing(typeDrawing, styleHandle, eSTYLE_TYPE.STTYPE_POINT, pRenderingInfo, pStyleOverrideint);
            }
            if ((collectionFlags & 2) != 0)
            {
                // pointSwatch holds the pen swatch here.
                pointSwatch = this.GetStyleSwatch(styleHandle, eSTYLE_TYPE.STTYPE_PEN, pRenderingInfo, pStyleOverrideint, rgnWidth, rgnHeight, lnWidth, useAutoFontSize, fontHeight);
                typeDrawing.AddBitmap(pointSwatch, VerticalAlignment.Bottom);
            }
            if ((collectionFlags & 1) != 0)
            {
                defSwatch = this.GetStyleSwatch(styleHandle, eSTYLE_TYPE.STTYPE_BRUSH, pRenderingInfo, pStyleOverrideint, rgnWidth, rgnHeight, lnWidth, useAutoFontSize, fontHeight);
                typeDrawing.AddBitmap(defSwatch, VerticalAlignment.Bottom);
            }
            // Each part bitmap is disposed after composing, and the row keeps only the composite.
            Bitmap style = SwatchHelper.CreateCollectionStyleSwatch(bitmapStyle, pointSwatch, defSwatch);
            if (bitmapStyle != null)
            {
                bitmapStyle.Dispose();
                if (pointSwatch != null)
                {
                    pointSwatch.Dispose();
                }
            }
            if (defSwatch != null)
            {
                defSwatch.Dispose();
            }
            // A null composite leaves the row's previous bitmap in place; a new one disposes and
            // replaces it.
            if (style != null)
            {
                if (row.StyleSwatch != null)
                {
                    IDisposable styleSwatch = row.StyleSwatch;
                    if (styleSwatch != null)
                    {
                        styleSwatch.Dispose();
                    }
                }
                row.StyleSwatch = style;
            }
            // The previous drawing is disposed when it is IDisposable and always replaced, even
            // when no part was drawn.
            if (row.SwatchDrawing != null)
            {
                IDisposable swatchDrawing = row.SwatchDrawing as IDisposable;
                if (swatchDrawing != null)
                {
                    swatchDrawing.Dispose();
                }
            }
            row.SwatchDrawing = typeDrawing;
            return true;
        }

        /// <summary>
        /// Builds one row's bitmap and drawing according to its style type. Type 5 goes to
        /// CreateCollectionDrawing; 1 and 2 get a bitmap only; 3 gets a point bitmap plus a symbol
        /// drawing; any other type gets an empty drawing. Returns false only for a null row or a
        /// false from the collection path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool CreateRowDrawing(LegendRowVm row, ENHANCED_RENDERING_INFO* pRenderingInfo, List<uint> pStyleOverride, int rgnWidth, int rgnHeight, int lnWidth, 
            FontAutoSizeSetting useAutoFontSize, int fontHeight)
        {
            ToolSettingsWrapper styleDefs;
            Bitmap bitmapStyle;
            if (row == null)
            {
                return false;
            }
            bitmapStyle = null;
            if (row.StyleType == 5)
            {
                return this.CreateCollectionDrawing(row, pRenderingInfo, pStyleOverride, rgnWidth, rgnHeight, lnWidth, useAutoFontSize, fontHeight);
            }
            SwatchDrawing drawing = new SwatchDrawing(this._bDefaultSmoothing);
            if (drawing == null)
            {
                return false;
            }
            switch (row.StyleType)
            {
                case 1:
                case 2:
                    styleDefs = row.GetStyleDefs();
                    if ((styleDefs != null) && (styleDefs.FHandle != UIntPtr.Zero))
                    {
                        TOOL_SETTINGS* toolSettingsStyle = (TOOL_SETTINGS*) ((void*) ((uint) styleDefs.FHandle));
                        // The row's style type is passed to the host as the drawing type.
                        bitmapStyle = this.GetStyleSwatch(toolSettingsStyle, (eSTYLE_TYPE) row.StyleType, pRenderingInfo, pStyleOverride, rgnWidth, rgnHeight, lnWidth, useAutoFontSize, fontHeight);
                        drawing.AddBitmap(bitmapStyle);
                    }
                    break;

                case 3:
                    styleDefs = row.GetStyleDefs();
                    if ((styleDefs != null) && (styleDefs.FHandle != UIntPtr.Zero))
                    {
                        TOOL_SETTINGS* toolSettingsStyle = (TOOL_SETTINGS*) ((void*) ((uint) styleDefs.FHandle));
                        // Sizes of 0 together with fontSymbol make GetStyleSwatch use the symbol's
                        // own size, whatever the region sizes.
                        bitmapStyle = this.GetStyleSwatch(toolSettingsStyle, eSTYLE_TYPE.STTYPE_POINT, pRenderingInfo, pStyleOverride, 0, 0, 0, FontAutoSizeSetting.fontSymbol, fontHeight);
                        this.CreateSymbolDrawing(drawing, toolSettingsStyle, eSTYLE_TYPE.STTYPE_POINT, pRenderingInfo, pStyleOverride);
                    }
                    break;
            }
            // When no bitmap could be drawn, the row keeps its old one; a new one disposes and
            // replaces it.
            if (bitmapStyle != null)
            {
                if (row.StyleSwatch != null)
                {
                    IDisposable styleSwatch = row.StyleSwatch;
                    if (styleSwatch != null)
                    {
                        styleSwatch.Dispose();
                    }
                }
                row.StyleSwatch = bitmapStyle;
            }
            // The row gets a fresh drawing on every call, even an empty one.
            row.SwatchDrawing = drawing;
            return true;
        }

        private void SetBitmapOpacity(LegendControl pLegendControl, double bitmapOpacity)
        {
            if (pLegendControl != null)
            {
                pLegendControl.BitmapOpacity = bitmapOpacity;
            }
        }

        private void SetShowRecordCount(LegendControl pLegendControl, [MarshalAs(UnmanagedType.U1)] bool showRecordCount)
        {
            if (pLegendControl != null)
            {
                pLegendControl.ShowRecordCount = showRecordCount;
            }
        }

        private void SetLabelOrder(LegendControl pLegendControl, TeltaTro.MelsaNex.Controls.Order labelOrder)
        {
            if (pLegendControl != null)
            {
                pLegendControl.LabelOrder = labelOrder;
            }
        }

        /// <summary>
        /// True when the host flags the style, and such styles get no row. A zero handle is never
        /// skipped.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SkipStyleDef(uint hStyleDef)
        {
            if (hStyleDef != 0)
            {
                return (Module1.IsFlagged(hStyleDef) == 1);
            }
            return false;
        }

        private void ClearStringErrors()
        {
            this._stringErrors.Clear();
        }

        /// <summary>
        /// Adds the settings of the legend frame queueElement (a LEGEND_FRAME) and of the designer
        /// window's rendering to the legend list; returns the new entry's key, or -1 for a frame
        /// without a layer.
        /// </summary>
        private unsafe int CacheLegendInfo(uint queueElement, LEGEND_DESIGNER_DOC* pLegendDoc)
        {
            LEGEND_FRAME* frame = (LEGEND_FRAME*) queueElement;
            // A frame without a layer adds no entry.
            if (frame->hMapLayer == 0)
            {
                return -1;
            }
            LegendInfo info = new LegendInfo();
            info.hMapLayer = frame->hMapLayer;
            info.bThemeLegend = frame->bTheme != 0;
            // The alpha and rendering settings stored here are the baseline that
            // UpdateLegendSwatches compares against later.
            info.alpha = Module1.ViewLayer_GetDisplayedAlpha(frame->hMapLayer);
            info.bEnhancedRendering = Module1.WinGetEnhancedRendering(pLegendDoc->win) != 0;
            info.nTextSmoothing = (short) Module1.WinGetTextSmoothing(pLegendDoc->win);
            info.nImageSmoothing = (short) Module1.WinGetImageSmoothing(pLegendDoc->win);
            info.nVectorSmoothing = (short) Module1.WinGetVectorSmoothing(pLegendDoc->win);
            info.hCacheSpec = frame->hCacheSpec;
            if (frame->hStyleOverride != 0)
            {
                // The override is kept as a one-element list, and only element 0 is ever read.
                info.pStyleOverride = new List<uint> { frame->hStyleOverride };
            }
            info.bRefreshable = frame->bRefreshable != 0;
            info.bVisible = frame->bVisible != 0;
            info.posX = frame->posX;
            info.posY = frame->posY;
            info.ptsMinSwatchWidth = frame->ptsMinSwatchWidth;
            info.ptsMinSwatchHeight = frame->ptsMinSwatchHeight;
            info.ptsMinLineLength = frame->ptsMinLineLength;
            info.iFontHeight = frame->rowsFont.itsPointsHigh;
            info.LgdInfoFontAutoSize = frame->fontAutoSize;
            info.prefUnits = frame->prefUnits;
            info.labelMaxWidth = frame->labelMaxWidth;
            info.zIndex = frame->zIndex;
            // The background's forecolor becomes frameBackground and its backcolor
            // frameForeground.
            info.frameBackground = new SolidColorBrush(InteropUtility.NativeToClrColor(frame->background.forecolor));
            info.frameForeground = new SolidColorBrush(InteropUtility.NativeToClrColor((uint)frame->background.backcolor));
            info.frameBorder = new SolidColorBrush(InteropUtility.NativeToClrColor(frame->border.color));
            info.frameBorderPenWidth = frame->border.penwidth;
            info.frameName = new string(frame->name);
            this._legendInfoList.Add(info);
            // The new entry's key is its index, the last one in the list.
            return this._legendInfoList.Count - 1;
        }

        /// <summary>
        /// Whether the designer's legends are placed by hand (its layout is -1).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool CustomLayout()
        {
            return ((LEGEND_DESIGNER_DOC*) this._hLegendDoc)->layout == -1;
        }

        /// <summary>
        /// Writes the document's layout field directly; CreateLegends uses it to set -1.
        /// </summary>
        private unsafe void SetLayout(int layout)
        {
            ((LEGEND_DESIGNER_DOC*) this._hLegendDoc)->layout = layout;
        }

        /// <summary>
        /// A theme's legend shows the theme's own rows (its ranges or values), not the layer's
        /// style cache.
        /// </summary>
        private void CreateThemeLegendControl(LegendInfo pLegendInfo, uint queueElement)
        {
            // When the theme gives no styles, the entry stays without a control.
            uint hStyles = Module1.Theme_GetStyles(pLegendInfo.hMapLayer);
            if (hStyles != 0)
            {
                this.CreateLegendControl(pLegendInfo, queueElement, hStyles);
            }
        }

        private uint GetStyleCache(LegendInfo pLegendInfo, uint queueElement)
        {
            // The cache is forced to the override (1) only when the frame carried one.
            return this.GetStyleCacheFromMapLayer(pLegendInfo, (short) ((pLegendInfo.pStyleOverride != null) ? 1 : 0));
        }

        /// <summary>
        /// Records that the legend of this layer could not be made; SetErrors reports it.
        /// </summary>
        private unsafe void NotifyInitError(LegendInfo pLegendInfo)
        {
            // The message is a resource string, ": " and the layer name; the name part is empty
            // when the host gives none.
            sbyte* name = Module1.ViewLayer_GetName(pLegendInfo.hMapLayer);
            this._stringErrors.Add(InteropUtility.GetResString(0x5ac) + ": " + ((name != null) ? new string(name) : string.Empty));
        }

        /// <summary>
        /// Lets go of what a legend entry holds: its rows' swatch bitmaps, its control and its
        /// style overrides. False for a null entry.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ClearLegendInfo(LegendInfo pLegendInfo)
        {
            if (pLegendInfo == null)
            {
                return false;
            }
            LegendControl legend = pLegendInfo.pLegendControl;
            if (legend != null)
            {
                // Only the rows' bitmaps are disposed; the control itself is dropped, not
                // disposed.
                foreach (LegendRowVm row in legend.LegendRows)
                {
                    if (row.StyleSwatch != null)
                    {
                        row.StyleSwatch.Dispose();
                    }
                }
                pLegendInfo.pLegendControl = null;
            }
            // Returns true for any non-null entry; the entry itself is not disposed here.
            pLegendInfo.pStyleOverride = null;
            return true;
        }

        /// <summary>
        /// Makes the legend control of a frame: its titles and fonts, its rows' layout and a row
        /// (label, record count, swatch) for each style of the cache that the host doesn't flag,
        /// up to MaxRows.
        /// </summary>
        private unsafe void CreateLegendControl(LegendInfo pLegendInfo, uint queueElement, uint hStyleCache)
        {
            LEGEND_FRAME* frame = (LEGEND_FRAME*) queueElement;
            STYLE_CACHE* cache = (STYLE_CACHE*) hStyleCache;
            LegendControl legend = new LegendControl();
            this.SetTitle(legend, frame->hTitle, &frame->titleFont);
            this.SetSubtitle(legend, frame->hSubtitle, &frame->subtitleFont);
            // SetRowsFont resets the provider's sample sizes, so it must come before
            // SetSwatchSize.
            this.SetRowsFont(legend, &frame->rowsFont);
            // Each size is the larger of the frame's minimum and the font-based sample: a frame
            // minimum of 20 against a sample of 18 gives 20.
            this.SetSwatchSize(legend, Math.Max(pLegendInfo.ptsMinSwatchWidth, this._regionSampleWidth),
                Math.Max(pLegendInfo.ptsMinSwatchHeight, this._regionSampleHeight), Math.Max(pLegendInfo.ptsMinLineLength, this._lineSampleWidth));
            this.SetColumnsNumber(legend, frame->columns);
            this.SetHeight(legend, frame->height);
            this.SetLabelMaxWidth(legend, pLegendInfo.labelMaxWidth);
            this.SetShowRecordCount(legend, frame->bShowRecordCount != 0);
            TeltaTro.MelsaNex.Controls.Order order;
            // The label order is set only when the frame's order converts.
            if (LegendDesignerInterop.ConvertLegendOrderToLDOrder(frame->order, &order))
            {
                this.SetLabelOrder(legend, order);
            }
            // The buffer is per legend, so each legend can show up to MaxRows rows.
            this._styleBuffer.Clear();
            // Stops at the end of the cache or once MaxRows rows are kept; flagged styles are
            // passed over without counting.
            for (int i = 0; (i < cache->count) && (this._styleBuffer.Count < MaxRows); i++)
            {
                LEGEND_STYLE_ROW* style = cache->rows + i;
                if (this.SkipStyleDef(style->hStyle))
                {
                    continue;
                }
                this._styleBuffer.Add(style->hStyle);
                LegendRowVm row = new LegendRowVm(new string(style->text), style->recordCount, style->hStyle, style->styleType, style->collectionFlags);
                // Symbols (and collections, which hold one) keep their vector drawing.
                row.DisplayAsDrawing = (style->styleType == (int) eSTYLE_TYPE.STTYPE_POINT) || (style->styleType == 5);
                legend.LegendRows.Add(row);
            }
            // The control must be on the entry before UpdateSwatchesInLegendControl, which returns
            // early otherwise.
            pLegendInfo.pLegendControl = legend;
            this.UpdateSwatchesInLegendControl(pLegendInfo, pLegendInfo.hMapLayer);
            // Centering covers every legend built so far, so with alignment on, earlier legends
            // may widen to match this one.
            this.CenterSwatches();
        }

        /// <summary>
        /// Draws the swatches of the legend's rows anew, with the legend's rendering settings, its
        /// swatch sizes and its alpha as the swatches' opacity, and sizes the rows to them.
        /// </summary>
        private unsafe void UpdateSwatchesInLegendControl(LegendInfo pLegendInfo, uint hParentVL)
        {
            LegendControl legend = pLegendInfo.pLegendControl;
            if (legend == null)
            {
                return;
            }
            ENHANCED_RENDERING_INFO renderingInfo;
            // The rendering struct lives on the stack for this call only.
            this.GetEnhancedRenderingInfo(pLegendInfo, &renderingInfo);
            // Alpha runs 0..255, so 255 gives opacity 1.0 and 128 about 0.502.
            this.SetBitmapOpacity(legend, pLegendInfo.alpha / 255.0);
            foreach (LegendRowVm row in legend.LegendRows)
            {
                // Sizes come from the control, which SetSwatchSize filled in points.
                this.CreateRowDrawing(row, &renderingInfo, pLegendInfo.pStyleOverride, legend.RegionSampleWidth, legend.RegionSampleHeight,
                    legend.LineSampleWidth, pLegendInfo.LgdInfoFontAutoSize, pLegendInfo.iFontHeight);
                // Drawing rows take their drawing's size and the other rows their bitmap's size; a
                // row with neither keeps its previous size.
                if (row.DisplayAsDrawing && (row.SwatchDrawing != null))
                {
                    row.SwatchWidth = row.SwatchDrawing.Width;
                    row.SwatchHeight = row.SwatchDrawing.Height;
                }
                else if (row.StyleSwatch != null)
                {
                    row.SwatchWidth = row.StyleSwatch.Width;
                    row.SwatchHeight = row.StyleSwatch.Height;
                }
            }
        }

        /// <summary>
        /// Graduated themes show their symbols at a reference size that follows the map.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool HasReferenceSample(LegendInfo pLegendInfo)
        {
            return (pLegendInfo != null) && pLegendInfo.bThemeLegend && (Module1.Theme_IsGraduated(pLegendInfo.hMapLayer) != 0);
        }

        /// <summary>
        /// Draws the reference sample's swatches anew from the theme's styles as they are now.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateReferenceSampleInLegendControl(LegendInfo pLegendInfo)
        {
            // An entry without a control can't be redrawn, so false is returned.
            if (pLegendInfo.pLegendControl == null)
            {
                return false;
            }
            this.UpdateSwatchesInLegendControl(pLegendInfo, pLegendInfo.hMapLayer);
            return true;
        }

        /// <summary>
        /// Sizes the region and line swatches to the rows' font: as high as the font, at least the
        /// document's region height, and as wide as the region aspect ratio gives.
        /// </summary>
        private unsafe void ResetSampleSizes(XFONT* pFont)
        {
            LEGEND_DESIGNER_DOC* doc = (LEGEND_DESIGNER_DOC*) this._hLegendDoc;
            this._fontHeight = pFont->itsPointsHigh;
            // The height is the larger of the document's region height and the font height: 12
            // against 18 gives 18. With an aspect ratio of 2.0, the width becomes 18 / 2.0 = 9.
            this._regionSampleHeight = Math.Max(doc->regionHeight, this._fontHeight);
            this._regionSampleWidth = Convert.ToInt32(this._regionSampleHeight / this._regionAspectRatio);
            this._lineSampleWidth = this._regionSampleWidth;
        }

        /// <summary>
        /// Lets go of all legends and text frames; the style buffer is emptied.
        /// </summary>
        private void FreeResources()
        {
            // Entries are cleared but not disposed here, unlike in DestroyLegendInfo.
            foreach (LegendInfo info in this._legendInfoList)
            {
                this.ClearLegendInfo(info);
            }
            this._legendInfoList.Clear();
            foreach (TextFrameInfo info in this._textFrameInfo)
            {
                this.ClearTitleFramesInfo(info);
            }
            this._textFrameInfo.Clear();
            // InitProvider can throw before the buffer exists, and the finalizer still runs
            // FreeResources on such an object.
            if (this._styleBuffer != null)
            {
                this._styleBuffer.Clear();
            }
        }

        /// <summary>
        /// The buffer of the style handles of the rows a legend shows, MaxRows at most.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AllocStyleBuffer()
        {
            // This only preallocates capacity; CreateLegendControl enforces the MaxRows limit.
            this._styleBuffer = new List<uint>(MaxRows);
            return this._styleBuffer != null;
        }

        private unsafe Bitmap GetStyleSwatch(uint hStyle, eSTYLE_TYPE styleType, ENHANCED_RENDERING_INFO* pRenderingInfo, List<uint> pStyleOverride,
            int rgnWidth, int rgnHeight, int lnWidth, FontAutoSizeSetting useAutoFontSize, int fontHeight)
        {
            // The handle is used directly as a TOOL_SETTINGS pointer.
            return this.GetStyleSwatch((TOOL_SETTINGS*) hStyle, styleType, pRenderingInfo, pStyleOverride, rgnWidth, rgnHeight, lnWidth, useAutoFontSize, fontHeight);
        }

        /// <summary>
        /// The swatch of the style (or of the first override style) as the host draws it: a region
        /// rgnWidth x rgnHeight points, a line lnWidth points long, a symbol square of the symbol's
        /// own size (fontSymbol) or of fontHeight. Null when there is nothing to draw.
        /// </summary>
        private unsafe Bitmap GetStyleSwatch(TOOL_SETTINGS* pStyle, eSTYLE_TYPE styleType, ENHANCED_RENDERING_INFO* pRenderingInfo, List<uint> pStyleOverride,
            int rgnWidth, int rgnHeight, int lnWidth, FontAutoSizeSetting useAutoFontSize, int fontHeight)
        {
            int ptsWidth;
            int ptsHeight;
            // The first override replaces the style for every swatch type.
            if (pStyleOverride != null)
            {
                pStyle = (TOOL_SETTINGS*) pStyleOverride[0];
            }
            switch (this.StyleTypeToStyleSwatchType(styleType))
            {
                case StyleSwatchType.Region:
                    ptsWidth = rgnWidth;
                    ptsHeight = rgnHeight;
                    break;

                case StyleSwatchType.Line:
                    ptsWidth = lnWidth;
                    ptsHeight = rgnHeight;
                    break;

                case StyleSwatchType.Symbol:
                    // A symbol swatch is square. With fontSymbol or no positive font height, it
                    // uses the symbol's own size; otherwise it uses the font height, so 10 gives a
                    // 10-point square.
                    ptsWidth = ((useAutoFontSize == FontAutoSizeSetting.fontSymbol) || (fontHeight <= 0)) ? pStyle->Symbol.size : fontHeight;
                    ptsHeight = ptsWidth;
                    break;

                default:
                    return null;
            }
            // For example, a 24 by 12 point region at 96 dpi becomes 32 by 16 pixels.
            int width = this.PointsToDevice(ptsWidth, this._hres);
            int height = this.PointsToDevice(ptsHeight, this._vres);
            // A zero size yields no swatch; the Bitmap constructor would throw for a zero
            // dimension.
            if ((width <= 0) || (height <= 0))
            {
                return null;
            }
            Bitmap swatch = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Drawing.Imaging.BitmapData data = swatch.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            short drawn;
            try
            {
                // The host writes the pixels straight into the locked 32-bit ARGB buffer, one uint
                // per pixel; it returns 0 when nothing was drawn.
                drawn = Module1.StyleDrawSwatch(pStyle, styleType, pRenderingInfo, width, height, (uint*) data.Scan0);
            }
            finally
            {
                // Unlocking in finally leaves the bitmap usable even when the host call throws.
                swatch.UnlockBits(data);
            }
            if (drawn == 0)
            {
                swatch.Dispose();
                return null;
            }
            return swatch;
        }

        private unsafe void CreateSymbolDrawing(SwatchDrawing drawing, uint hStyle, eSTYLE_TYPE styleType, ENHANCED_RENDERING_INFO* pRenderingInfo, List<uint> pStyleOverride)
        {
            this.CreateSymbolDrawing(drawing, (TOOL_SETTINGS*) hStyle, styleType, pRenderingInfo, pStyleOverride);
        }

        /// <summary>
        /// Adds the symbol of the style (or of the first override style) to the drawing; a symbol
        /// that can't be drawn shows the host's substitute.
        /// </summary>
        private unsafe void CreateSymbolDrawing(SwatchDrawing drawing, TOOL_SETTINGS* pStyle, eSTYLE_TYPE styleType, ENHANCED_RENDERING_INFO* pRenderingInfo, List<uint> pStyleOverride)
        {
            // The first override replaces the style, as in GetStyleSwatch.
            if (pStyleOverride != null)
            {
                pStyle = (TOOL_SETTINGS*) pStyleOverride[0];
            }
            SYMBOL* symbol = &pStyle->Symbol;
            // When the symbol can't be added, the host's substitute symbol is added instead; its
            // result is not checked.
            if (!this.AddSymbolDrawing(drawing, symbol))
            {
                SYMBOL substitute;
                LegendDesignerInterop.GetSubtituteSymbol(symbol, &substitute);
                this.AddSymbolDrawing(drawing, &substitute);
            }
        }

        /// <summary>
        /// Both branches end in FreeResources. The attribute lets corrupted-state exceptions reach
        /// handlers on .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.FreeResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing finalization keeps the finalizer from running the cleanup again.
            GC.SuppressFinalize(this);
        }

        ~MapLegendProvider()
        {
            // Finalizer path: frees the same resources through Dispose(false).
            this.Dispose(false);
        }

        private void DisposeManaged()
        {
            this.FreeResources();
        }
    }
}
