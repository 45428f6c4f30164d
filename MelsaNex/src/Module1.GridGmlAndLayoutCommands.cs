/*
 * Bridges the unmanaged side's raw pointers and integer window ids to managed data-grid, GML,
 * dialog and layout code, mostly through thin static wrappers. The GML writers build an
 * XmlDocument subtree from the top down. WriteGmlCollection hands each sub-object to a
 * multi-geometry writer, and WriteGmlSimpleLineString and WriteGmlLinearRing pass their point
 * arrays to WriteGmlRing; that method and WriteGmlPoint both finish in WriteGmlTuple, which
 * converts points to user coordinates and writes them as one text node. Writer settings and object
 * fields are read at fixed byte offsets, so those offsets must match the unmanaged layouts. Layout
 * calls look up the ILayoutController that LayoutControlCreate registered for a window, and
 * LayoutControlClose removes it. The void* callbacks read arguments from a packed block, write
 * results back into it, and return 0 when handled or 1 for a null block.
 */
using TeltaTro.Csys;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Controls.Layout;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Help;
using TeltaTro.MelsaNex.Interop;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using miWFSClient;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;
using System.ServiceModel;
using System.Windows.Threading;
#pragma warning disable 473

/// <summary>
/// Common Module
/// </summary>
partial class Module1
{
    #region Registration Helpers for Data Grid
    /// <summary>
    /// Forwards to DataGridProvider, which keys each grid window by its integer window id together
    /// with the browser document handle.
    /// </summary>
    internal static void RegisterDataGridProvider(int win, uint hBrowserDoc)
    {
        DataGridProvider.RegisterDataGridWindow(win, hBrowserDoc);
    }

    /// <summary>
    /// Drops the registration for one window id so a later GetDataGridProvider for that id no
    /// longer finds it.
    /// </summary>
    internal static void UnregisterDataGridProvider(int win)
    {
        DataGridProvider.UnregisterDataGridWindow(win);
    }

    /// <summary>
    /// Clears every data grid window registration at once.
    /// </summary>
    internal static void UnregisterAllDataGridPoviders()
    {
        DataGridProvider.UnregisterAll();
    }

    /// <summary>
    /// Returns the provider registered for the window id by RegisterDataGridProvider.
    /// </summary>
    internal static IDataGridProvider<TeltaTroRow> GetDataGridProvider(int win)
    {
        return DataGridProvider.GetDataGridProvider(win);
    }
    #endregion Registration Helpers for Data Grid

    #region Type Helpers and methods
    /// <summary>
    /// True for the six integer kinds: Integer, Long and Short, each in plain and nullable form.
    /// </summary>
    internal static bool IsIntNum(ALLTYPE_TYPE Type)
    {
        return ((Type == ALLTYPE_TYPE.Integer)
                 || (Type == ALLTYPE_TYPE.Long)
                 || (Type == ALLTYPE_TYPE.NullableInteger)
                 || (Type == ALLTYPE_TYPE.NullableLong)
                 || (Type == ALLTYPE_TYPE.Short)
                 || (Type == ALLTYPE_TYPE.NullableShort));
    }

    /// <summary>
    /// Adds Float and Decimal to the integer kinds, so a Short or a NullableLong also counts as a
    /// number.
    /// </summary>
    internal static bool IsNumber(ALLTYPE_TYPE Type)
    {
        return ((Type == ALLTYPE_TYPE.Float)
                || (Type == ALLTYPE_TYPE.Decimal)
                || IsIntNum(Type));
    }
    #endregion Type helpers and methods

    #region Free pHandle
    /// <summary>
    /// Reinterprets the handle pointer as void** so ffree_ can release the memory behind the
    /// handle.
    /// </summary>
    unsafe internal static void ffree(uint* pHandle)
    {
        ffree_((void**)pHandle);
    }
    #endregion

    #region AllocExprList helpers
    /// <summary>
    /// Allocates size bytes through falloc2, returning both the handle and a typed exprlist pointer
    /// through the out pointers; the short result is falloc2's status unchanged.
    /// </summary>
    unsafe internal static short AllocExprList(uint size, uint* pHandle, exprlist** ppMem)
    {
        return (falloc2(size, pHandle, (void**)ppMem));
    }
    #endregion

    #region PrintDesignerItemBorder Helpers
    /// <summary>
    /// Prints the item's frame border by itself. A detached copy of the visual is built instead of
    /// printing the live one.
    /// </summary>
    static internal void PrintDesignerItemBorder(DesignerItem designerItem, int outputWin, double resX, double resY
                , double dFrameX, double dFrameY, PrintTicket pt)
    {
        // Looks for the child Border named DesignerItemBorder; when no such child exists, nothing
        // is printed.
        Border border1 = MIVisualTreeHelper.FindVisualChildByName<Border>(designerItem, "DesignerItemBorder");

        if (border1 != null)
        {
            // The copy takes the rendered size (ActualWidth and ActualHeight) and the brushes and
            // thickness, and is aligned top-left so the print offset alone decides where it lands.
            Border border = new Border();
            border.Width = border1.ActualWidth;
            border.Height = border1.ActualHeight;
            border.Background = border1.Background;
            border.BorderBrush = border1.BorderBrush;
            border.BorderThickness = border1.BorderThickness;
            border.HorizontalAlignment = HorizontalAlignment.Left;
            border.VerticalAlignment = VerticalAlignment.Top;

            if (border != null)
            {
                // Shifts the origin back by the border thickness so the stroke falls outside the
                // frame position; for example dFrameX 100 with a left thickness of 2 prints at 98.
                double dFrameXAdjusted = dFrameX - border.BorderThickness.Left;
                double dFrameYAdjusted = dFrameY - border.BorderThickness.Top;

                // The item's rotation angle goes through so the printed border turns with the
                // item.
                PrintElement(border, outputWin, resX, resY
                    , dFrameXAdjusted, dFrameYAdjusted, false, false, pt, designerItem.RotationAngle);
            }
        }
    }
    #endregion

    #region WriteGmlCollection Helpers
    /// <summary>
    /// This function is used to generate the subtree of GML collection
    /// under the tag "GeometryCollectionType"
    /// </summary>
    /// <param name="pObject">This is OBJECT* used to refer to the internal Obj</param>
    /// <param name="pXML">XmlDocument used for creating, updating and saving XML</param>
    /// <param name="pRootNode">root node for this object</param>
    unsafe internal static bool WriteGmlCollection(Gml2Writer* writer, OBJECT* pObject, XmlDocument pXML
                        , XmlElement pRootNode)
    {
        // Sub-geometries are written in a fixed order (multipoint, polyline, region). After a
        // failure the later ones are skipped, but elements already appended stay in the tree.
        bool bRetVal = true;

        try
        {
            // The srsName is set on the collection root from the writer's string, whose 32-bit
            // address is at offset 8. The child writers are called without setting it again.
            pRootNode.SetAttribute("srsName", new string((sbyte*)*(uint*)((Byte*)writer + 8/*writer.m_szsrsName*/)));

            //Create the subtree for all possible gemoetries in the object
            if (CollectionHasMpoint(pObject) != 0)
            {
                // Each sub-geometry gets its own gml:geometryMember wrapper under the collection
                // root.
                XmlElement member = pXML.CreateElement("gml", "geometryMember",
                            "http://www.opengis.net/gml");
                pRootNode.AppendChild(member);
                // The sub-object pointers are 32-bit slots at fixed offsets inside OBJECT: 104 for
                // multipoint, 100 for polyline, 96 for region.
                OBJECT* pMpointObj = (OBJECT*)*(uint*)((Byte*)pObject + 104/*obj.mpoint_o*/);
                XmlElement mpointTree = pXML.CreateElement("gml", "MultiPoint",
                            "http://www.opengis.net/gml");
                member.AppendChild(mpointTree);

                bRetVal = WriteGmlMultiPoint(writer, pMpointObj, pXML, mpointTree);
            }
            // The bRetVal check means a failed multipoint write stops the polyline and region
            // parts.
            if (bRetVal && CollectionHasPline(pObject) != 0)
            {
                XmlElement member = pXML.CreateElement("gml", "geometryMember",
                            "http://www.opengis.net/gml");
                pRootNode.AppendChild(member);
                OBJECT* pPolylineObj = (OBJECT*)*(uint*)((Byte*)pObject + 100/*obj.pline_o*/);
                XmlElement polylineTree = pXML.CreateElement("gml", "MultiLineString",
                            "http://www.opengis.net/gml");
                member.AppendChild(polylineTree);

                bRetVal = WriteGmlMultiLineString(writer, pPolylineObj, pXML, polylineTree);
            }
            if (bRetVal && CollectionHasRegion(pObject) != 0)
            {
                XmlElement member = pXML.CreateElement("gml", "geometryMember",
                            "http://www.opengis.net/gml");
                pRootNode.AppendChild(member);

                OBJECT* pRegionObj = (OBJECT*)*(uint*)((Byte*)pObject + 96/*obj.region_o*/);
                XmlElement regionTree = pXML.CreateElement("gml", "MultiPolygon",
                            "http://www.opengis.net/gml");
                member.AppendChild(regionTree);

                bRetVal = WriteGmlMultiPolygon(writer, pRegionObj, pXML, regionTree);
            }
        }
        catch (Exception)
        {
            // Any exception while building nodes or reading the object is turned into a false
            // result rather than being rethrown.
            bRetVal = false;
        }

        return bRetVal;
    }
    #endregion

    #region WriteGmlSimpleLineString Helpers
    /// <summary>
    /// This function is used to generate the subtree of GML simple linestring
    /// under the tag "lineStringMembers"
    /// </summary>
    /// <param name="pPoly">This is polygon* used to refer to the internal Obj</param>
    /// <param name="pXML">XmlDocument used for creating, updating and saving XML</param>
    /// <param name="pRootNode">root node for this object</param>
    unsafe internal static bool WriteGmlSimpleLineString(Gml2Writer* writer, polygon* pPoly, XmlDocument pXML,
                             XmlElement pRootNode)
    {
        // Builds lineStringMember > LineString > coordinates under the given root.
        bool bRetVal = true;

        try
        {
            XmlElement child = pXML.CreateElement("gml", "lineStringMember",
                            "http://www.opengis.net/gml");
            pRootNode.AppendChild(child);

            XmlElement lineStringTree = pXML.CreateElement("gml", "LineString",
                            "http://www.opengis.net/gml");
            child.AppendChild(lineStringTree);

            // The point array pointer sits at offset 0x18 in the polygon and the point count in
            // its first int.
            LPNT* pLongPNT = *(LPNT**)((Byte*)pPoly + 0x18/*polygon.pnt*/);
            // The expression reduces to the stored count: with a count of 5 it gives (40 - 8) >> 3
            // = 4, then 4 + 1 = 5.
            int nNumPoints = (int)(((*(int*)pPoly * 8 + (Byte*)pLongPNT - 8 - (Byte*)pLongPNT) >> 3) + 1);/*polygon.npnt*/

            bRetVal = WriteGmlRing(writer, pLongPNT, nNumPoints, pXML, lineStringTree);
        }
        catch (Exception)
        {
            bRetVal = false;
        }

        return bRetVal;
    }
    #endregion

    #region WriteGmlLinearRing Helpers
    /// <summary>
    /// This function is used to generate the subtree of LinearRing
    /// under the tag "exterior" or "interior"
    /// </summary>
    /// <param name="pPolygon">This is polygon* used to refer to the internal Obj</param>
    /// <param name="pXML">XmlDocument used for creating, updating and saving XML</param>
    /// <param name="pRootNode">root node for this object</param>
    unsafe internal static bool WriteGmlLinearRing(Gml2Writer* writer, polygon* pPolygon, XmlDocument pXML,
                         XmlElement pRootNode)
    {
        // Builds LinearRing > coordinates under the exterior or interior node passed in.
        bool bRetVal = true;

        try
        {
            XmlElement linearRingTree = pXML.CreateElement("gml", "LinearRing",
                        "http://www.opengis.net/gml");
            pRootNode.AppendChild(linearRingTree);

            //Get the polygon data members
            LPNT* pLongPNT = *(LPNT**)((Byte*)pPolygon + 0x18/*polygon.pnt*/);
            // Same count derivation as the simple line string: the first int of the polygon,
            // traced through the pointer arithmetic, comes out unchanged.
            int nNumPoints = (int)(((*(int*)pPolygon * 8 + (Byte*)pLongPNT - 8 - (Byte*)pLongPNT) >> 3) + 1);/*polygon.npnt*/

            bRetVal = WriteGmlRing(writer, pLongPNT, nNumPoints, pXML, linearRingTree);
        }
        catch (Exception)
        {
            bRetVal = false;
        }

        return bRetVal;
    }
    #endregion

    #region WriteGmlRing Helpers
    /// <summary>
    /// This function is used to generate the subtree of GML tuple
    /// under the tag "LinearRing" or "LineString"
    /// </summary>
    /// <param name="a">This is gml2_access* used to refer to the GML config info</param>
    /// <param name="pLongPNT">It is a LPNT* used to refer to the rings to be converted</param>
    /// <param name="nNumPoints">It is a int used to refer to the number of points in ring</param>
    /// <para>The points in this ring will be converted to tuple coordinate, and appended
    /// under the tag of "LinearRing", "Polygon", etc.</para>
    /// <param name="pXML">XmlDocument used for creating, updating and saving XML</param>
    /// <param name="pRootNode">root node for this object</param>
    unsafe internal static bool WriteGmlRing(Gml2Writer* writer, LPNT* pLongPNT,
                        int nNumPoints, XmlDocument pXML, XmlElement pRootNode)
    {
        // Adds one gml:coordinates element and fills it with the ring's points as a single text
        // node.
        bool bRetVal = true;

        try
        {
            XmlElement posNode = pXML.CreateElement("gml", "coordinates",
                        "http://www.opengis.net/gml");
            pRootNode.AppendChild(posNode);
            // Failures inside WriteGmlTuple come back as its return value rather than as an
            // exception.
            WriteGmlTuple(writer, nNumPoints, pLongPNT, pXML, posNode);
        }
        catch (Exception)
        {
            bRetVal = false;
        }

        return bRetVal;
    }
    #endregion

    #region WriteGmlPoint Helpers
    /// <summary>
    /// This function is used to generate the subtree of GML point
    /// under the tag "Point"
    /// </summary>
    /// <param name="pLongPNT">This is LPNT* used to provide the coordinate for this poin</param>
    /// <param name="pXML">XmlDocument used for creating, updating and saving XML</param>
    /// <param name="pRootNode">root node for this object</param>
    /// <param name="bSetSRS">A BOOL variable used to set attribute "srsName"</param>
    unsafe internal static bool WriteGmlPoint(Gml2Writer* writer, LPNT* pLongPNT, XmlDocument pXML,
                                    XmlElement pRootNode, bool bSetSRS)
    {
        // Writes a single point as a one-tuple coordinates element.
        bool bRetVal = true;

        try
        {
            // srsName is set here only when asked, because inside a collection the collection root
            // already carries it.
            if (bSetSRS)
            {
                pRootNode.SetAttribute("srsName", new string((sbyte*)*(uint*)((Byte*)writer + 8/*writer.m_szsrsName*/)));
            }
            XmlElement posNode = pXML.CreateElement("gml", "coordinates",
                        "http://www.opengis.net/gml");
            pRootNode.AppendChild(posNode);
            bRetVal = WriteGmlTuple(writer, 1, pLongPNT, pXML, posNode);
        }
        catch (Exception)
        {
            bRetVal = false;
        }

        return bRetVal;
    }
    #endregion

    #region WriteGmlTuple Helpers
    /// <summary>
    /// This function is used to generate the subtree of GML tuple
    /// under the tag "Point,"LinearRing" or "LineString"
    /// </summary>
    /// <param name="a">This is gml2_access* used to refer to the GML config info</param>
    /// <param name="nNumPoints">It is a int used to refer to the number of points in pNodeArray</param>
    /// <param name="pNodeArray">It is a LPNT* used to refer to the dNode array to be converted</param>
    /// <para>The points in this array will be converted to tuple coordinate, and appended
    /// under the tag of "Point","LinearRing" or "LineString"</para>
    /// <param name="pXML">XmlDocument used for creating, updating and saving XML</param>
    /// <param name="pNode">root node for this object</param>
    unsafe internal static bool WriteGmlTuple(Gml2Writer* writer, int nNumPoints, LPNT* pNodeArray,
                                    XmlDocument pXML, XmlNode pNode)
    {
        // pUserData starts null so the delete after the catch is reached with a defined value if
        // allocation throws.
        DPNT* pUserData = null;
        bool bSuccess = true;
        StringBuilder strCoords = new StringBuilder();

        try
        {
            // Each user-space point takes 16 bytes, so 10 points request 160. Counts above
            // 0x0FFFFFFF, or negative counts that become large as uint, request the maximum uint
            // instead of letting count * 16 wrap past 32 bits.
            pUserData = (DPNT*)@new((uint)nNumPoints > 0x0FFFFFFFu ? unchecked((uint)-1) : (uint)(nNumPoints * 16));

            // Converts the stored system coordinates into user coordinates using the conversion
            // type at offset 4 of the writer.
            SysToUser(pNodeArray, pUserData, *(int*)((Byte*)writer + 4/*writer.m_convType*/), nNumPoints);

            AppendGmlCoordinates(writer, pUserData, nNumPoints, strCoords);

            // All tuples go into one text node, as GML 2 coordinates are written.
            XmlText textNode = pXML.CreateTextNode(strCoords.ToString());
            pNode.AppendChild(textNode);
        }
        catch (Exception)
        {
            bSuccess = false;
        }

        // The buffer is released after the try/catch, so it is freed on both the success path and
        // the exception path.
        delete(pUserData);

        return bSuccess;
    }

    /// <summary>
    /// Formats points as "x,y" pairs separated by single spaces, with no trailing space; (1.5,2)
    /// and (3,4) give "1.5,2 3,4". Zero points append nothing.
    /// </summary>
    unsafe internal static void AppendGmlCoordinates(Gml2Writer* writer, DPNT* pDoublePNT,
                                    int nNumPoints, StringBuilder strCoords)
    {
        int i;
        for (i = 0; i < nNumPoints; i++)
        {
            // When the axis-swap flag at offset 12 is set, each pair is written y first, so the
            // same points give "2,1.5 4,3".
            if (*((Byte*)writer + 12/*writer.m_bSwapAxesOut*/) != 0)
            {
                // write the y-axis first
                strCoords.Append(pDoublePNT->y.ToString(
                            CultureInfo.InvariantCulture));
                strCoords.Append(",");
                strCoords.Append(pDoublePNT->x.ToString(
                            CultureInfo.InvariantCulture));
            }
            else
            {
                // write the x-axis first
                strCoords.Append(pDoublePNT->x.ToString(
                            CultureInfo.InvariantCulture));
                strCoords.Append(",");
                strCoords.Append(pDoublePNT->y.ToString(
                            CultureInfo.InvariantCulture));
            }

            // The separator is skipped after the last point so the text has no trailing space.
            if (i < nNumPoints - 1)
            {
                strCoords.Append(" ");
            }

            pDoublePNT++;
        }
    }
    #endregion

    #region Open Table Helper
    /// <summary>
    /// preferredView works in both directions: it seeds the dialog's view and is written back only
    /// when the dialog returns true. Returns 1 on success, 0 otherwise.
    /// </summary>
    unsafe internal static short ShowDBMSOpenMultipleTablesDialog(uint hConnection,
                                                   int* preferredView, HWND__* mainOpenDlgHWND)
    {
        var controler = new DBMSOpenMultipleTablesController(hConnection);
        if (controler == null)
        {
            return 0;
        }

        if (preferredView != null)
        {
            controler.SetPreferredView(*preferredView);
        }

        // The dialog is owned by the window that obtain_dialog_owner returns for the map window
        // type, and mainOpenDlgHWND is passed through as well.
        short bRetVal = (short)((controler.ShowDBMSOpenMultipleTablesDialog(new IntPtr(obtain_dialog_owner(e_win_type.type_map)),
                   mainOpenDlgHWND)) ? 1 : 0);

        if (((0 != bRetVal)) && preferredView != null)
        {
            *preferredView = controler.GetPreferredView();
        }

        return bRetVal;
    }
    #endregion

    #region TranslateCoordSys
    /// <summary>
    /// Converts the three C strings to managed strings and asks CSysTranslation for the coordinate
    /// system in the output code space.
    /// </summary>
    unsafe internal static short TranslateCoordSys(sbyte* szCodeSpaceIn, sbyte* szCoordinateSystemIn
                             , sbyte* szCodeSpaceOut, sbyte* szCoordSysOut, ushort szCoordSysOutLen)
    {
        var pszCodeSpaceIn = new string(szCodeSpaceIn);
        var pszCoordinateSystemIn = new string(szCoordinateSystemIn);
        var pszCodeSpaceOut = new string(szCodeSpaceOut);
        var pszCoordinateSystemOut = CSysTranslation.TranslateCoordSys(pszCodeSpaceIn,
                                        pszCoordinateSystemIn, pszCodeSpaceOut);

        // A non-empty result is copied into the caller's buffer, bounded by szCoordSysOutLen, and
        // 1 is returned.
        if (!string.IsNullOrEmpty(pszCoordinateSystemOut))
        {
            InteropUtility.StringToChar(pszCoordinateSystemOut, szCoordSysOut,
                szCoordSysOutLen);
            return 1;
        }

        *szCoordSysOut = 0;
        // On a null or empty result the output buffer is set to an empty C string before 0 is
        // returned.
        return 0;
    }
    #endregion

    #region CloseQTHelpViewer
    /// <summary>
    /// Forwards to HelpViewerInvoker to close the help viewer.
    /// </summary>
    internal static void CloseQTHelpViewer()
    {
        HelpViewerInvoker.CloseHelp();
    }
    #endregion

    #region inactive image calls
    /// <summary>
    /// Returns true with nothing drawn when m_viewpan is zero or no visible tile-server layer
    /// exists; otherwise the result depends on the drawing below.
    /// </summary>
    unsafe internal static bool DrawInactiveImageAttributions(InactiveImage* image, VIEW_DOC* pFrameViewDoc)
    {
        bool bRetVal = false;
        if (0 != *(int*)((Byte*)pFrameViewDoc + 5516/*pFrameViewDoc.m_viewpan*/)
            && HaveVisibleVLWithTileServer(pFrameViewDoc) != 0)
        {
            // Drawing is attempted only when the image is already seamless or
            // MakeInactiveImageSeamless(image) succeeds. The flag is then set so a later call skips it.
            if (0 != *((Byte*)image + 33/*image.isSeamless*/) || MakeInactiveImageSeamless(image))
            {
                *(sbyte*)((Byte*)image + 33/*image.isSeamless*/) = 1;

                // Drawing happens only between a successful osbm_begindrawing and the matching
                // osbm_enddrawing on the image's window.
                if (0 != osbm_begindrawing(*(int*)((Byte*)image + 4/*image.wind*/), 0))
                {
                    // Attributions are drawn through layer m_lastdrawlayer - 1, so a last draw
                    // layer of 3 passes 2. The viewport rectangle at offset 8 is passed as both
                    // rectangle arguments, and a zero return from ViewDrawAllAttributions becomes
                    // false.
                    bRetVal = (0 == ViewDrawAllAttributions(*(int*)((Byte*)image + 4/*image.wind*/), pFrameViewDoc,
                        0, (s_rct*)((Byte*)image + 8/*image.m_ViewportTeltaTroCoordRect*/),
                        (s_rct*)((Byte*)image + 8/*image.m_ViewportTeltaTroCoordRect*/),
                        (short)(*(short*)((Byte*)pFrameViewDoc + 1272/*pFrameViewDoc.m_lastdrawlayer*/) - 1), 0)) ? false : true;
                    osbm_enddrawing(*(int*)((Byte*)image + 4/*image.wind*/), 0);
                }
            }
        }
        else
        {
            bRetVal = true;
        }

        return bRetVal;
    }

    /// <summary>
    /// Returns true with nothing drawn when the image's window has no adornments. Otherwise the
    /// image must be seamless, or be made seamless, before printing.
    /// </summary>
    unsafe internal static bool DrawInactiveImageAdornments(InactiveImage* image, VIEW_DOC* pFrameViewDoc)
    {
        if (0 != WindowHasAdornments(*(int*)((Byte*)image + 4/*image.wind*/)))
        {
            if (0 == *((Byte*)image + 33/*image.isSeamless*/) && !MakeInactiveImageSeamless(image))
            {
                return false;
            }
            else
            {
                *(sbyte*)((Byte*)image + 33/*image.isSeamless*/) = 1;

                bool bRetVal = true;
                if (0 != osbm_begindrawing(*(int*)((Byte*)image + 4/*image.wind*/), 0))
                {
                    // m_pAdornments holds the head of a queue of adornment handles; zero means an
                    // empty queue, and that case still returns true.
                    uint hAdornment = (uint)(*((int*)((Byte*)pFrameViewDoc + 5508/*pFrameViewDoc.m_pAdornments*/)));

                    if (0 != (hAdornment))
                    {
                        // Walks the queue with QueueNext, printing each adornment into the
                        // viewport rectangle, and stops at the first adornment that fails or at a
                        // zero handle.
                        do
                        {
                            bRetVal = (0 == Adornment_Print(hAdornment,
                                *(int*)((Byte*)image + 4/*image.wind*/),
                                (s_rct*)((Byte*)image + 8/*image.m_ViewportTeltaTroCoordRect*/), 0)) ? false : true;

                            hAdornment = QueueNext(hAdornment);
                        }
                        while (bRetVal && 0 != hAdornment);
                    }

                    osbm_enddrawing(*(int*)((Byte*)image + 4/*image.wind*/), 0);
                }
                else
                {
                    // A failed osbm_begindrawing makes the whole call fail.
                    bRetVal = false;
                }

                return bRetVal;
            }
        }

        return true;
    }
    #endregion

    #region ShowBgDialog
    /// <summary>
    /// The pane is built only once, guarded by DialogControllers.bBgStarted. Each call, including a
    /// first call with bReparent nonzero, ends by showing dock window 34.
    /// </summary>
    unsafe static internal void ShowBgDialog(short bReparent)
    {
        if (!DialogControllers.bBgStarted)
        {
            InteropUtility.ShowWaitCursor();

            if (0 == bReparent)
            {
                // The WPF BgControl is hosted in its own HwndSource so its window handle can be
                // registered as dock window 34.
                HwndSource source = new HwndSource(new HwndSourceParameters("Geocode"));
                TeltaTro.MelsaNex.MiBingGeocode.BgControl view = new TeltaTro.MelsaNex.MiBingGeocode.BgControl();
                source.RootVisual = view;
                DialogControllers.BgController = new BgController(source, view, true);
                IntPtr hBgWndHandle = DialogControllers.BgController.BgHwndSource.Handle;
                RegisterDockWindow((HWND__*)hBgWndHandle.ToPointer(), 34, 1, 1);

                SetDockWindowCaption(34, strres(18410));   //EBGIIDS_BG_CAPTION

                DockingManager dockManager = DockingManager.GetDockingManager();
                bool bBgPaneClosed = dockManager.IsPaneClosed(34);
                bool bBgPaneFloating = dockManager.IsPaneFloating(34);
                bool bBgPanePinned = dockManager.IsPanePinned(34);

                // The message is posted only when the pane is docked, meaning not floating, pinned
                // or closed.
                if (!bBgPaneFloating && !bBgPanePinned && !bBgPaneClosed)
                {
                    PostMessageA(get_value(get_value(0, 301), 602), 6, 2, 0);
                }

                // The flag is set only after the pane is created, so a call with bReparent nonzero
                // leaves it false.
                DialogControllers.bBgStarted = true;
            }
        }

        DockingManager mgr = DockingManager.GetDockingManager();
        ShowDockWindow(34);
    }
    #endregion

    #region Layout Commands

    #region LayoutControlCreate
    /// <summary>
    /// Hosts a new LayoutControl in an HwndSource whose parent comes from get_value(win, 602). The
    /// controller is registered under win, which makes it reachable from every other layout call
    /// here. Returns 1 once registered.
    /// </summary>
    unsafe internal static short LayoutControlCreate(int win, uint hDoc)
    {
        var source = CreateLayoutHwndSource(get_value(win, 602));
        source.RootVisual = new LayoutControl();
        var controller = new LayoutController(source, (ILayoutView)source.RootVisual, win);

        if ((null != controller))
        {
            TeltaTro.MelsaNex.Controllers.LayoutController.RegisterWindow(win, controller);
            return 1;
        }

        return 0;
    }
    #endregion

    #region LayoutControlClose
    /// <summary>
    /// Unregisters before disposing, so no later lookup by win can return a controller that is
    /// being disposed.
    /// </summary>
    internal static void LayoutControlClose(int win)
    {
        ILayoutController controller = LayoutController.GetController(win);

        if ((null != controller))
        {
            TeltaTro.MelsaNex.Controllers.LayoutController.UnregisterWindow(win);

            if (controller is IDisposable)
            {
                ((IDisposable)controller).Dispose();
            }
        }
        // Force collection and processing of finalise queue to prevent access violations
        // being triggered.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }
    #endregion

    #region UnregisterAllLayoutControllers
    internal static void UnregisterAllLayoutControllers()
    {
        LayoutController.UnregisterAll();
    }
    #endregion

    #region LayoutCommand
    /// <summary>
    /// Menu IDs 201–205 map to the standard application commands. Returns 1 only when OnCommand
    /// returns true, and 0 when no controller exists for win.
    /// </summary>
    unsafe internal static short LayoutCommand(int win, int menuID)
    {
        const bool retVal = true;

        short returnValue = 0;

        ILayoutController layoutController = LayoutController.GetController(win);

        if (null != layoutController)
        {
            RoutedCommand command = null;

            switch (menuID)
            {
                // The ID range 201 - 205 correspond to Undo, Cut, Copy, Paste and Delete
                // referenced in the OLE_Layout.cpp file.
                //
                // 201 = cmdEditUndo
                // 202 = cmdEditCut
                // 203 = cmdEditCopy
                // 204 = cmdEditPaste
                // 205 = cmdEditClear
                case 201:
                    command = ApplicationCommands.Undo;
                    break;
                case 202:
                    command = ApplicationCommands.Cut;
                    break;
                case 203:
                    command = ApplicationCommands.Copy;
                    break;
                case 204:
                    command = ApplicationCommands.Paste;
                    break;
                case 205:
                    command = ApplicationCommands.Delete;
                    break;
            }

            // Any other menuID leaves command null, and that null is still passed to OnCommand.
            returnValue = (short)((retVal == layoutController.OnCommand(command)) ? 1 : 0);
        }

        return returnValue;
    }
    #endregion

    #region LayoutControlAddShape
    /// <summary>
    /// A zero shape-spec handle or a missing controller returns 0 without calling AddShape.
    /// </summary>
    unsafe internal static short LayoutControlAddShape(int winLayout, uint hLayoutShapeFrameSpec)
    {
        ILayoutController controller = LayoutController.GetController(winLayout);

        if ((null != controller)
            && (0 != hLayoutShapeFrameSpec))
        {
            short returnValue;
            if (controller.AddShape(new UIntPtr(hLayoutShapeFrameSpec)))
                returnValue = 1;
            else
                returnValue = 0;
            return returnValue;
        }

        return 0;
    }
    #endregion

    #region LayoutControlAddFrame
    /// <summary>
    /// The controller is found from pFrameProps-&gt;win, the layout window, while frameWin is the
    /// window placed in the frame. Returns 0 when pFrameProps is null or no controller exists.
    /// </summary>
    unsafe internal static short LayoutControlAddFrame(double x, double y, double width
                            , double height, int frameWin, short bClone
                            , LayoutDesignerFrameProperties* pFrameProps)
    {
        TeltaTro.MelsaNex.Controls.LayoutFrameProperties frameProps;
        short returnValue = 0;

        if (null != pFrameProps)
        {
            ILayoutController controller = LayoutController.GetController(pFrameProps->win);

            if (null != controller)
            {
                bool bCloneFrame = (0 != bClone ? true : false);

                frameProps = new TeltaTro.MelsaNex.Controls.LayoutFrameProperties();
                if (null != frameProps)
                {
                    frameProps.Height = height;
                    frameProps.Width = width;
                    frameProps.X1 = x;
                    frameProps.Y1 = y;
                    // The unmanaged brush and pen are converted to WPF brushes; the pen width and
                    // the name are copied across as well.
                    frameProps.BackgroundColor = InteropUtility.GetForegroundBrushFromXBrush(pFrameProps->xbBackground);
                    frameProps.BorderColor = InteropUtility.ConvertCPenToWpfBrush(pFrameProps->crBorderPen);
                    frameProps.BorderPenWidth = pFrameProps->crBorderPen.penwidth;
                    frameProps.Name = new string(pFrameProps->szName);
                    // Z order is taken from zorderbyobject in the unmanaged properties.
                    frameProps.ZIndex = pFrameProps->zorderbyobject;
                }
                IntPtr frameWinPtr = new IntPtr(frameWin);
                // bClone is passed as a bool, so any nonzero value asks AddFrame to clone.
                if (controller.AddFrame(frameWinPtr, bCloneFrame, frameProps))
                    returnValue = 1;
                else
                    returnValue = 0;
            }
        }

        return returnValue;
    }
    #endregion

    /// <summary>
    /// Does nothing when no controller is registered for win; any nonzero bActivate activates the
    /// frame.
    /// </summary>
    unsafe static internal void ActivateLayoutFrame(int win, int frameWin, short bActivate)
    {
        ILayoutController controller = LayoutController.GetController(win);

        if (null != controller)
        {
            bool bActivateFrame = (0 != bActivate ? true : false);
            IntPtr frameWinPtr = new IntPtr(frameWin);

            controller.ActivateFrame(frameWinPtr, bActivateFrame);
        }
    }

    #region DoActivateLayoutFrame Helpers
    /// <summary>
    /// The data block holds the layout window at offset 0, the frame window at 4 and a short
    /// activate flag at 8.
    /// </summary>
    unsafe static internal int DoActivateLayoutFrame(void* data)
    {
        if (null != data)
        {
            ActivateLayoutFrame(*(int*)data, *(int*)((Byte*)data + 4) /*data.winFrame*/,
                *(short*)((Byte*)data + 8)/*data.bActivate*/);
            return 0;
        }

        return 1;
    }
    #endregion

    #region MakeAllLayoutFramesInactive Helpers
    /// <summary>
    /// Passes null to MakeAllInactive. Returns 0 even when no controller exists, since a 0 only
    /// means the block was non-null.
    /// </summary>
    unsafe static internal int MakeAllLayoutFramesInactive(void* data)
    {
        if (null != data)
        {
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                controller.MakeAllInactive(null);
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region DeselectAllLayoutItems Helpers
    /// <summary>
    /// Reads only the layout window id at offset 0; a missing controller is silently ignored.
    /// </summary>
    unsafe static internal int DeselectAllLayoutItems(void* data)
    {
        if (null != data)
        {
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                controller.DeselectAll();
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region SelectAllLayoutItems Helpers
    /// <summary>
    /// Same block and return rule as deselect: offset 0 is the layout window.
    /// </summary>
    unsafe static internal int SelectAllLayoutItems(void* data)
    {
        if (null != data)
        {
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                controller.SelectAll();
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region SelectLayoutFrames Helpers
    /// <summary>
    /// Block layout: layout window at 0, a pointer to an int array of window ids at 4, the count at
    /// 8 and a byte flag at 12.
    /// </summary>
    unsafe static internal int SelectLayoutFrames(void* data)
    {
        if (null != data)
        {

            bool bFrameActive = (0 != (*((Byte*)data + 12/*data.bFrameActive*/)) ? true : false);

            int numWindowsToSelect = *(int*)((Byte*)data + 8)/*data.iNumWindowsToSelect*/;
            int* windowSelectList = *(int**)((Byte*)data + 4)/*data.aWindowSelectList*/;
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            // A null list or a count of zero or less selects nothing but still returns 0.
            if ((null != controller) && (null != windowSelectList) && (numWindowsToSelect > 0))
            {
                int i = 0;

                // Every listed window is selected with the same active flag.
                for (i = 0; i < numWindowsToSelect; i++)
                {
                    controller.SelectFrame(windowSelectList[i], bFrameActive);
                }
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region SelectOnlyLastLayoutItem Helpers
    /// <summary>
    /// Forwards to SelectOnlyLastItem for the layout window at offset 0.
    /// </summary>
    unsafe static internal int SelectOnlyLastLayoutItem(void* data)
    {
        if (null != data)
        {
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                controller.SelectOnlyLastItem();
            }

            return 0;
        }

        return 1;
    }
    #endregion

    #region InvalidateLayoutItemContent Helpers
    /// <summary>
    /// The item window at offset 4 is wrapped in an IntPtr, the handle form InvalidateContent
    /// takes.
    /// </summary>
    unsafe static internal int InvalidateLayoutItemContent(void* data)
    {
        if (null != data)
        {
            int win = *(int*)((Byte*)data + 4)/*data.itemWin*/;
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                IntPtr itemHandle = new IntPtr(win);
                controller.InvalidateContent(itemHandle);
            }

            return 0;
        }

        return 1;
    }
    #endregion

    #region GetLayoutItemCount Helpers
    /// <summary>
    /// Writes the result at offset 4, so a missing controller reads back as a count of zero.
    /// </summary>
    unsafe static internal int GetLayoutItemCount(void* data)
    {
        if (null != data)
        {
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null == controller)
            {
                *(int*)((Byte*)data + 4)/*data.itemCount*/ = 0;
            }
            else
            {
                *(int*)((Byte*)data + 4)/*data.itemCount*/ = controller.NumItems;
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region GetLayoutItemAspectRatio Helpers
    /// <summary>
    /// Nothing is written when result is null. With no controller only *result is set to 0.
    /// Otherwise an item with no ratio gets aspect 1.0 and result 0, and an item with a ratio gets
    /// that ratio and result 1.
    /// </summary>
    unsafe static internal void DoGetLayoutItemAspectRatio(int win, int itemId, double* aspectRatio, short* result)
    {
        if (null != result)
        {
            ILayoutController controller = LayoutController.GetController(win);

            if (null == controller)
            {
                *result = 0;
            }
            else
            {
                double? layoutAspectRatio = controller.GetItemAspectRatio(itemId);
                *aspectRatio = (layoutAspectRatio != null ? (double)layoutAspectRatio : 1.0);
                *result = (short)((layoutAspectRatio != null) ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// Block layout: win at 0, item id at 4, a double aspect ratio at 8 and a short result code at
    /// 16.
    /// </summary>
    unsafe internal static int GetLayoutItemAspectRatio(void* data)
    {
        if (null != data)
        {
            DoGetLayoutItemAspectRatio(*(int*)data/*data.win*/, *(int*)((Byte*)data + 4)/*data.itemId*/,
                            (double*)((Byte*)data + 8)/*data.aspectRatio*/, (short*)((Byte*)data + 16)/*data.resultCode*/);
            return 0;
        }

        return 1;
    }
    #endregion

    #region SetLayoutItemPosition Helpers
    /// <summary>
    /// Block layout: win at 0, item id at 4, doubles x at 8 and y at 16, and a short result at 24.
    /// </summary>
    unsafe static internal int SetLayoutItemPosition(void* data)
    {
        if (null != data)
        {
            short* rc = (short*)((Byte*)data + 24)/*data.rc*/;

            if (null != rc)
            {
                ILayoutController controller = LayoutController.GetController(*(int*)data);

                if (null == controller)
                {
                    *rc = 0;
                }
                else
                {
                    // x and y are copied into locals passed by ref. Any values the controller
                    // writes back stay in those locals; the block's x and y are not updated.
                    double x = *(double*)((Byte*)data + 8)/*data.x*/;
                    double y = *(double*)((Byte*)data + 16)/*data.y*/;
                    *rc = (short)((controller.SetItemPosition(*(int*)((Byte*)data + 4)/*data.itemId*/, ref x, ref y) ? 1 : 0));
                }
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region SetLayoutItemWidthAndHeight Helpers
    /// <summary>
    /// Uses the same block layout as the position call, with width at 8 and height at 16.
    /// </summary>
    unsafe static internal int SetLayoutItemWidthAndHeight(void* data)
    {
        if (null != data)
        {
            short* rc = (short*)((Byte*)data + 24)/*data.rc*/;

            if (null != rc)
            {
                ILayoutController controller = LayoutController.GetController(*(int*)data);

                if (null == controller)
                {
                    *rc = 0;
                }
                else
                {
                    double width = *(double*)((Byte*)data + 8)/*data.width*/;
                    double height = *(double*)((Byte*)data + 16)/*data.height*/;
                    *rc = (short)((controller.SetItemWidthAndHeight(*(int*)((Byte*)data + 4)/*data.itemId*/, ref width, ref height) ? 1 : 0));
                }
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region SetLayoutItemWidth Helpers
    /// <summary>
    /// Reads only the width at offset 8, the same place the width-and-height block keeps it.
    /// </summary>
    unsafe static internal int SetLayoutItemWidth(void* data)
    {
        if (null != data)
        {
            short* rc = (short*)((Byte*)data + 24)/*data.rc*/;

            if (null != rc)
            {
                ILayoutController controller = LayoutController.GetController(*(int*)data);

                if (null == controller)
                {
                    *rc = 0;
                }
                else
                {
                    *rc = (short)((controller.SetItemWidth(*(int*)((Byte*)data + 4)/*data.itemId*/, (double)(*(double*)((Byte*)data + 8))/*data.width*/) ? 1 : 0));
                }
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region SetLayoutItemHeight Helpers
    /// <summary>
    /// Reads only the height at offset 16, so the same block layout serves all the size calls.
    /// </summary>
    unsafe static internal int SetLayoutItemHeight(void* data)
    {
        if (null != data)
        {
            short* rc = (short*)((Byte*)data + 24)/*data.rc*/;

            if (null != rc)
            {
                ILayoutController controller = LayoutController.GetController(*(int*)data);

                if (null == controller)
                {
                    *rc = 0;
                }
                else
                {
                    *rc = (short)((controller.SetItemHeight(*(int*)((Byte*)data + 4)/*data.itemId*/, (double)(*(double*)((Byte*)data + 16))/*data.height*/) ? 1 : 0));
                }
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region UpdateLayoutItem Helpers
    /// <summary>
    /// Shorter block: win at 0, item id at 4 and the short result at 8.
    /// </summary>
    unsafe static internal int UpdateLayoutItem(void* data)
    {
        if (null != data)
        {
            short* rc = (short*)((Byte*)data + 8)/*data.rc*/;

            if (null != rc)
            {
                ILayoutController controller = LayoutController.GetController(*(int*)data);

                if (null == controller)
                {
                    *rc = 0;
                }
                else
                {
                    *rc = (short)((controller.ItemUpdate(*(int*)((Byte*)data + 4)/*data.itemId*/) ? 1 : 0));
                }
            }
            return 0;
        }

        return 1;
    }
    #endregion

    #region GetLayoutItemWin Helpers
    /// <summary>
    /// Writes the item's window at offset 8, or 0 when no controller exists; the handle is narrowed
    /// with ToInt32.
    /// </summary>
    unsafe static internal int GetLayoutItemWin(void* data)
    {
        if (null != data)
        {
            int* win = (int*)((Byte*)data + 8)/*data.win*/;

            if (null != win)
            {
                ILayoutController controller = LayoutController.GetController(*(int*)data);

                if (null == controller)
                {
                    *win = 0;
                }
                else
                {
                    IntPtr itemHandle = controller.GetItemWin(*(int*)((Byte*)data + 4)/*data.itemId*/);
                    *win = itemHandle.ToInt32();
                }
            }

            return 0;
        }

        return 1;
    }
    #endregion

    #region GetLayoutItemLegendDesignerWin Helpers
    /// <summary>
    /// Returns 0 when no controller is registered, otherwise the controller's legend designer
    /// window cast to int.
    /// </summary>
    unsafe internal static int GetLayoutItemLegendDesignerWin(int win, int itemId)
    {
        ILayoutController controller = LayoutController.GetController(win);

        if (null == controller)
        {
            return 0;
        }
        return ((int)controller.GetItemLegendDesignerWin(itemId));
    }
    #endregion

    #region GetLayoutItemLegendFrameId
    /// <summary>
    /// Uses -1, not 0, as the no-controller value, so 0 can remain a valid frame id.
    /// </summary>
    internal static int GetLayoutItemLegendFrameId(int win, int itemId)
    {
        ILayoutController controller = LayoutController.GetController(win);

        if (null == controller)
        {
            return -1;
        }
        return controller.GetItemLegendFrameId(itemId);
    }
    #endregion

    #region GetLayoutItemType Helpers
    /// <summary>
    /// -1 means no controller; the controller's int type is narrowed to short on return.
    /// </summary>
    internal static short GetLayoutItemType(int win, int itemId)
    {
        ILayoutController controller = LayoutController.GetController(win);
        int type;
        if (null != controller)
        {
            type = controller.GetItemType(itemId);
        }
        else
        {
            type = -1;
        }
        return (short)type;
    }
    #endregion

    #region GetLayoutFrameName Helpers
    /// <summary>
    /// Block layout: win at 0, frame id at 4, the name buffer's address as a 32-bit int at 8, the
    /// buffer length at 12 and a short result at 16. The result is written in every case.
    /// </summary>
    unsafe static internal int GetLayoutFrameName(void* data)
    {
        if (null != data)
        {
            int rc;
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                rc = controller.GetFrameName((*(int*)((Byte*)data + 4))/*data.frameId*/,
                            (sbyte*)(*(int*)((Byte*)data + 8))/*data.szNameBuf*/, *(int*)((Byte*)data + 12)/*data.nBufLen*/) ? 1 : 0;
            }
            else
            {
                rc = 0;
            }

            *(short*)((Byte*)data + 16)/*data.rc*/ = (short)rc;
            return 0;
        }

        return 1;
    }
    #endregion

    #region SetLayoutFrameName Helpers
    /// <summary>
    /// Uses the same layout as GetLayoutFrameName, with the 32-bit name pointer at 8 and the result
    /// at 16. A missing controller writes 0.
    /// </summary>
    unsafe static internal int SetLayoutFrameName(void* data)
    {
        if (null != data)
        {
            int rc;
            ILayoutController controller = LayoutController.GetController(*(int*)data);

            if (null != controller)
            {
                rc = controller.SetFrameName((*(int*)((Byte*)data + 4))/*data.frameId*/,
                            (sbyte*)(*(int*)((Byte*)data + 8))/*data.szName*/) ? 1 : 0;
            }
            else
            {
                rc = 0;
            }

            *(short*)((Byte*)data + 16)/*data.rc*/ = (short)rc;
            return 0;
        }

        return 1;
    }
    #endregion

    #endregion Layout Commands
}
