/*
 * Connects the layer control's model to the host's maps in both directions. It builds
 * MapDefinition and LayerDefinition objects by reading the host's view documents, view layers,
 * overrides and hotlinks through pointers and handles. It turns the model's Dirty values back into
 * command text run through InteropUtility.RunMapBasicCommand. Every reader calls Reset on a
 * definition once its values are filled in, and UpdateMaps sends only the values marked Dirty, so
 * a definition is read before it is edited. It also draws small sample bitmaps of each layer's
 * first style and label font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Interop
{
  /// <summary>
  /// The half of LcModelOps that reads the layer control's model from the host's maps and sends
  /// the model's changes back as commands.
  /// </summary>
  public partial class LcModelOps
  {
    #region Window ids as pointers

    /// <summary>
    /// Each overload in this region takes the pointer's value as the integer window or map id and
    /// forwards to the int overload of the same name.
    /// </summary>
    public static unsafe MapDefinition GetMapDefinition(LcViewInfo viewInfo, void* mapId)
    {
      return LcModelOps.GetMapDefinition(viewInfo, (int) mapId);
    }

    public static unsafe void ActivateWindow(void* win)
    {
      LcModelOps.ActivateWindow((int) win);
    }

    public static unsafe void AddEmptyGroup(void* win, int destGroup)
    {
      LcModelOps.AddEmptyGroup((int) win, destGroup);
    }

    public static unsafe string GetMBForUngroup(void* mapId, int groupId, bool bUngroupAll)
    {
      return LcModelOps.GetMBForUngroup((int) mapId, groupId, bUngroupAll);
    }

    public static unsafe string GetMBForOverrideCopy(List<ItemId> itemIdList, void* mapId, int layerId)
    {
      return LcModelOps.GetMBForOverrideCopy(itemIdList, (int) mapId, layerId);
    }

    public static unsafe string GetMBForDragReorder(List<ItemId> itemIdList, void* mapId, int destinationGroup, int position)
    {
      return LcModelOps.GetMBForDragReorder(itemIdList, (int) mapId, destinationGroup, position);
    }

    public static unsafe LayerDefinition CreateLayerDefinition(string tableAlias, void* destWin)
    {
      return LcModelOps.CreateLayerDefinition(tableAlias, (int) destWin);
    }

    #endregion

    #region Reading the host's maps

    public static void GetLcViewInfoForActiveMap(LcViewInfo viewInfo)
    {
      // Only the active map window is added; with no active map (0) viewInfo is left unchanged.
      int win = InteropUtility.GetActiveMapWindow(Win_Types.WIN_MAPPER);
      if (win != 0)
        LcModelOps.AddMapDefinition(viewInfo, win);
    }

    /// <summary>
    /// Reads the map's title, label selection, layout and layer list again. Groups and layers keep
    /// whether they were expanded.
    /// </summary>
    public static unsafe void UpdateMapDefinition(MapDefinition mapDef)
    {
      // The map's Id holds its window id as a pointer value.
      int win = (int) mapDef.Id.ToPointer();
      VIEW_DOC* pViewDoc = Module1.GetViewDoc(win);
      // A window with no view document leaves the definition as it is.
      if (pViewDoc == null)
        return;
      mapDef.Title.Value = InteropUtility.GetCaption(win);
      mapDef.SelectableLabels.Value = LcModelOps.GetMapSelectableLabels(win);
      mapDef.LayoutId = new UIntPtr((uint) pViewDoc->layoutWin);
      // Expanded entries are remembered under a key with a type prefix, so a group and a layer
      // with the same Id don't share a key: group 3 is "g3" and layer 3 is "l3".
      HashSet<string> expanded = new HashSet<string>();
      foreach (LayerDefinition layerDef in mapDef.Layers)
      {
        if (layerDef.IsExpanded)
          expanded.Add(layerDef.Type == LayerType.Group ? "g" + layerDef.Id : "l" + layerDef.Id);
      }
      // UpdateLayerList rebuilds the list from the host. Expansion is then set on every entry from
      // the saved keys, so an entry whose key wasn't saved ends up collapsed.
      LcModelOps.UpdateLayerList(pViewDoc, mapDef.Layers, mapDef);
      foreach (LayerDefinition layerDef in mapDef.Layers)
        layerDef.IsExpanded = expanded.Contains(layerDef.Type == LayerType.Group ? "g" + layerDef.Id : "l" + layerDef.Id);
    }

    /// <summary>
    /// Reads the entry at this place of the map's list again (a group's name and visibility, a
    /// layer's settings and overrides).
    /// </summary>
    public static unsafe void UpdateLayerDefinition(MapDefinition mapDef, int layerIndex)
    {
      // An index outside the list is ignored.
      if (layerIndex < 0 || layerIndex >= mapDef.Layers.Count)
        return;
      LayerDefinition oldDef = mapDef.Layers[layerIndex];
      int win = (int) mapDef.Id.ToPointer();
      LayerDefinition newDef;
      // Entry 0 is the map's own entry, read from the view's metadata table with layer id 0.
      if (layerIndex == 0)
      {
        VIEW_DOC* pViewDoc = Module1.GetViewDoc(win);
        if (pViewDoc == null)
          return;
        newDef = LcModelOps.GetLayerDefinition((uint) pViewDoc->MetadataTable, 0);
        if (newDef == null)
          return;
        // GetLayerDefinition doesn't set the map, so it is attached here.
        newDef.mapDef = mapDef;
        newDef.MapId = mapDef.Id;
      }
      else if (oldDef.Type == LayerType.Group)
      {
        // Groups are updated in place and keep their definition object, so their expansion needs
        // no copying.
        LcModelOps.UpdateGroupLayerDefinition(mapDef, oldDef.Id);
        return;
      }
      else
      {
        uint hViewLayer = InteropUtility.GetViewLayerHandle(win, oldDef.Id);
        // If no view layer is found for the id, the old definition stays in place.
        if (hViewLayer == 0U)
          return;
        newDef = LcModelOps.GetViewLayerDefinition((VIEWLAYER*) hViewLayer, mapDef, oldDef.Id, oldDef.ParentGroup);
      }
      // The replacement keeps the old entry's expansion.
      newDef.IsExpanded = oldDef.IsExpanded;
      mapDef.Layers[layerIndex] = newDef;
    }

    /// <summary>
    /// The map's zoom changed: the layer's zoom-dependent state (its overrides in force) is read
    /// again.
    /// </summary>
    public static void UpdateDisplayAttrInfo(MapDefinition mapDef, int layerIndex, int layerId)
    {
      LcModelOps.UpdateLayerDefinition(mapDef, layerIndex);
    }

    /// <summary>
    /// Reads a group's name and visibility again.
    /// </summary>
    public static unsafe void UpdateGroupLayerDefinition(MapDefinition mapDef, int groupId)
    {
      VIEW_DOC* pViewDoc = Module1.GetViewDoc((int) mapDef.Id.ToPointer());
      if (pViewDoc == null)
        return;
      int groupCount = 0;
      // groupCount starts at 0, and FindGroupEntry counts it up across the whole tree.
      LayerListEntry* entry = LcModelOps.FindGroupEntry(pViewDoc->ViewLayers, groupId, ref groupCount);
      if (entry == null)
        return;
      // Every group entry with this id gets the host's name and visibility.
      foreach (LayerDefinition layerDef in mapDef.Layers)
      {
        if (layerDef.Type == LayerType.Group && layerDef.Id == groupId)
        {
          layerDef.Title.Value = new string(entry->name);
          layerDef.Visible.Value = entry->visible != 0;
        }
      }
    }

    /// <summary>
    /// The map's own entry (its cosmetic table, layerId 0) or a table not yet in the map
    /// (layerId -1, which marks a new layer); null when there is no such table.
    /// </summary>
    public static unsafe LayerDefinition GetLayerDefinition(uint hTable, int layerId)
    {
      // A zero table handle gives null.
      if (hTable == 0U)
        return null;
      // Styles come from the table's default styles; raster image styles get a zero handle.
      LcDisplayPropsInfo displayProps = new LcDisplayPropsInfo(new ToolSettingsWrapper(new UIntPtr(Module1.TableDefaultStyles(hTable))), new ImageStylesWrapper(UIntPtr.Zero));
      LayerDefinition layerDef = new LayerDefinition(LayerType.Teltatro, displayProps, new LcLabelPropsInfo());
      layerDef.Id = layerId;
      layerDef.TableName.Value = new string(Module1.TableAlias(hTable));
      // GIDBaseTableName starts as the table's own alias.
      layerDef.GIDBaseTableName = layerDef.TableName.Value;
      // Reset is called only after every value is set, as every reader here does before handing a
      // definition out.
      layerDef.Reset();
      return layerDef;
    }

    public static LayerDefinition CreateLayerDefinition(string tableAlias, int destWin)
    {
      LayerDefinition layerDef = LcModelOps.GetLayerDefinition(InteropUtility.TableAliasToHandle(tableAlias), -1);
      // The destination window goes into MapId only when the table exists; otherwise null is
      // returned.
      if (layerDef != null)
        layerDef.MapId = new UIntPtr((uint) destWin);
      return layerDef;
    }

    /// <summary>
    /// A layer of the map as the host holds it, with its overrides.
    /// </summary>
    internal static unsafe LayerDefinition GetViewLayerDefinition(VIEWLAYER* pViewLayer, MapDefinition mapDef, int id, int parentGroup)
    {
      // Display settings come straight from the view layer: default and raster styles as wrapped
      // handles, then the zoom range, nodes, centroids, arrows and translucency.
      LcDisplayPropsInfo displayProps = new LcDisplayPropsInfo(new ToolSettingsWrapper(new UIntPtr(pViewLayer->defStyles)), new ImageStylesWrapper(new UIntPtr(pViewLayer->rasterStyles)));
      displayProps.Display_Mode.Value = (DisplayMode) pViewLayer->displayMode;
      displayProps.DisplayZoomRange.Value = pViewLayer->zoomOn != 0;
      displayProps.DisplayMinZoom.Value = pViewLayer->minZoom;
      displayProps.DisplayMaxZoom.Value = pViewLayer->maxZoom;
      displayProps.ZoomUnit.Value = new string(pViewLayer->zoomUnits);
      displayProps.ShowNodes.Value = pViewLayer->showNodes != 0;
      displayProps.ShowCentroids.Value = pViewLayer->showCentroids != 0;
      displayProps.ShowLineDirection.Value = pViewLayer->showArrows != 0;
      displayProps.TranslucencyFactor.Value = pViewLayer->alpha;
      displayProps.Layer_Type = pViewLayer->tableType;
      // The style character is read as a byte and widened to char.
      displayProps.SpecifiedStyleChar = (char) (byte) pViewLayer->styleChar;
      // Each of the numStyles styles is wrapped by its address in the layer's styles array.
      for (int index = 0; index < pViewLayer->numStyles; ++index)
        displayProps.ToolSettingsList.Add(new ToolSettingsWrapper(new UIntPtr(pViewLayer->styles + index)));
      // Object kinds are filled into the display settings here, before the override info is read,
      // because GetStyleOverrideInfo copies HasRegionObj and the other object flags from the
      // layer's display settings.
      LcModelOps.GetObjectFlags(pViewLayer, displayProps);
      LABELDEF* pLabelDef = (LABELDEF*) pViewLayer->LabelDef;
      // A layer with no label definition gets label settings around a null font handle, and the
      // other label values keep their defaults.
      LcLabelPropsInfo labelProps = new LcLabelPropsInfo(new ToolSettingsWrapper(new UIntPtr(pLabelDef != null ? pLabelDef->font : null)));
      if (pLabelDef != null)
      {
        labelProps.Visibility_Mode.Value = pLabelDef->visibility;
        labelProps.LabelMinZoom.Value = pLabelDef->minZoom;
        labelProps.LabelMaxZoom.Value = pLabelDef->maxZoom;
        labelProps.ZoomUnit.Value = new string(pLabelDef->units.name);
        labelProps.AutoPosition.Value = pLabelDef->autoPosition != 0;
        labelProps.AutoSizes.Value = pLabelDef->autoSizes;
        labelProps.AutoSizeStep.Value = pLabelDef->autoSizeStep;
        labelProps.SuppressIfNoFit.Value = pLabelDef->suppressIfNoFit != 0;
        labelProps.AllowCallouts.Value = pLabelDef->allowCallouts != 0;
      }
      // The type is decided before the definition is built, because it chooses the seamless and
      // theme handling below.
      LayerType type = LcModelOps.GetViewLayerType(pViewLayer);
      LayerDefinition layerDef = new LayerDefinition(type, displayProps, labelProps);
      layerDef.Id = id;
      layerDef.ParentGroup = parentGroup;
      layerDef.MapId = mapDef.Id;
      layerDef.mapDef = mapDef;
      layerDef.TableName.Value = new string(Module1.TableAlias((uint) pViewLayer->TableDef));
      layerDef.FriendlyName.Value = new string(pViewLayer->friendlyName);
      layerDef.Visible.Value = pViewLayer->visible != 0;
      layerDef.GIDBaseTableName = layerDef.TableName.Value;
      if (type == LayerType.Seamless)
      {
        layerDef.IsSeamless = true;
        layerDef.SeamlessTableName = layerDef.TableName.Value;
      }
      if (type == LayerType.Theme)
      {
        // A theme keeps the host's theme type and reads its theme details from the view layer.
        layerDef.ThemeDefinition = new ThemeDefinition((ThemeType) pViewLayer->themeType);
        LcModelOps.GetThemeInfo(pViewLayer, layerDef);
      }
      // The host's hotlinks are merged into the new definition's hotlink settings.
      layerDef.HotlinkProps.Merge(LcModelOps.HotlinksToHotlinkPropInfo(pViewLayer->hotlinks));
      // Overrides are read only after the id, group, map and table name are set, because
      // SetOverrideOf copies all of them into each override.
      LcModelOps.GetOverrideInfo((uint) pViewLayer, layerDef);
      LcModelOps.RefreshOverridesZoomLayering(layerDef);
      layerDef.Reset();
      return layerDef;
    }

    private static unsafe LayerType GetViewLayerType(VIEWLAYER* pViewLayer)
    {
      // Any filter type makes the layer a theme, whatever its kind. Otherwise the kind decides,
      // and an unlisted kind counts as an ordinary Teltatro layer.
      if (pViewLayer->FiltType != 0)
        return LayerType.Theme;
      switch ((VIEWLAYER_KIND) pViewLayer->kind)
      {
        case VIEWLAYER_KIND.VL_RASTER:
          return LayerType.Raster;
        case VIEWLAYER_KIND.VL_GRID:
          return LayerType.Grid;
        case VIEWLAYER_KIND.VL_WMS:
          return LayerType.Webservice;
        case VIEWLAYER_KIND.VL_TILESERVER:
          return LayerType.TileServer;
        case VIEWLAYER_KIND.VL_SEAMLESS:
          return LayerType.Seamless;
        case VIEWLAYER_KIND.VL_3D:
          return LayerType.Tab3d;
        default:
          return LayerType.Teltatro;
      }
    }

    /// <summary>
    /// Rebuilds the layer's style overrides, one for each entry of the view layer's styleOverrides
    /// array.
    /// </summary>
    private static unsafe void GetStyleOverrideInfo(uint hViewLayer, LayerDefinition layerDef)
    {
      VIEWLAYER* pViewLayer = (VIEWLAYER*) hViewLayer;
      // The list is rebuilt from scratch, so earlier override definitions are dropped.
      layerDef.StyleOverrides.Clear();
      for (int index = 0; index < pViewLayer->numStyleOverrides; ++index)
      {
        VIEWLAYER_OVERRIDE* pOverride = pViewLayer->styleOverrides + index;
        LcDisplayPropsInfo displayProps = new LcDisplayPropsInfo();
        // Every style override has a zoom range, so the range is always on.
        displayProps.DisplayZoomRange.Value = true;
        displayProps.DisplayMinZoom.Value = pOverride->minZoom;
        displayProps.DisplayMaxZoom.Value = pOverride->maxZoom;
        displayProps.ZoomUnit.Value = new string(pOverride->units);
        // Each bit of setFlags becomes one IsSet flag: with only OVR_SET_ALPHA set, IsSetAlpha is
        // true and the other four are false.
        displayProps.IsSetShowNodes.Value = (pOverride->setFlags & (int) OVERRIDE_SET.OVR_SET_NODES) != 0;
        displayProps.IsSetShowCentroids.Value = (pOverride->setFlags & (int) OVERRIDE_SET.OVR_SET_CENTROIDS) != 0;
        displayProps.IsSetShowLineDirection.Value = (pOverride->setFlags & (int) OVERRIDE_SET.OVR_SET_ARROWS) != 0;
        displayProps.IsSetAlpha.Value = (pOverride->setFlags & (int) OVERRIDE_SET.OVR_SET_ALPHA) != 0;
        displayProps.IsSetStyleOverride.Value = (pOverride->setFlags & (int) OVERRIDE_SET.OVR_SET_STYLE) != 0;
        // An override that sets styles shows them (Restored); any other override gets Minimum.
        displayProps.Display_Mode.Value = displayProps.IsSetStyleOverride.Value ? DisplayMode.Restored : DisplayMode.Minimum;
        displayProps.ShowNodes.Value = pOverride->showNodes != 0;
        displayProps.ShowCentroids.Value = pOverride->showCentroids != 0;
        displayProps.ShowLineDirection.Value = pOverride->showArrows != 0;
        displayProps.TranslucencyFactor.Value = pOverride->alpha;
        // The override takes the layer's object kinds, so these must already have been read into
        // the layer.
        displayProps.HasRegionObj = layerDef.DisplayProps.HasRegionObj;
        displayProps.HasLineObj = layerDef.DisplayProps.HasLineObj;
        displayProps.HasPointObj = layerDef.DisplayProps.HasPointObj;
        displayProps.HasMiscObj = layerDef.DisplayProps.HasMiscObj;
        for (int styleIndex = 0; styleIndex < pOverride->numStyles; ++styleIndex)
          displayProps.ToolSettingsList.Add(new ToolSettingsWrapper(new UIntPtr(pOverride->styles + styleIndex)));
        LayerDefinition overrideDef = new LayerDefinition(LayerType.StyleOverride, displayProps, new LcLabelPropsInfo());
        // Overrides are numbered from 1 in list order, and these are the numbers that UpdateMaps
        // puts into " Override n " commands.
        LcModelOps.SetOverrideOf(overrideDef, layerDef, index + 1, pOverride->enabled != 0);
        layerDef.StyleOverrides.Add(overrideDef);
      }
    }

    /// <summary>
    /// Rebuilds the label overrides the same way, each with its zoom range, its units, whether it
    /// sets a font, and its styles as the font handle.
    /// </summary>
    private static unsafe void GetLabelOverrideInfo(uint hViewLayer, LayerDefinition layerDef)
    {
      VIEWLAYER* pViewLayer = (VIEWLAYER*) hViewLayer;
      layerDef.LabelOverrides.Clear();
      for (int index = 0; index < pViewLayer->numLabelOverrides; ++index)
      {
        VIEWLAYER_OVERRIDE* pOverride = pViewLayer->labelOverrides + index;
        // An override with no styles gets a null font handle.
        LcLabelPropsInfo labelProps = new LcLabelPropsInfo(new ToolSettingsWrapper(new UIntPtr(pOverride->numStyles > 0 ? pOverride->styles : null)));
        labelProps.LabelMinZoom.Value = pOverride->minZoom;
        labelProps.LabelMaxZoom.Value = pOverride->maxZoom;
        labelProps.ZoomUnit.Value = new string(pOverride->units);
        labelProps.IsSetFont.Value = (pOverride->setFlags & (int) OVERRIDE_SET.OVR_SET_FONT) != 0;
        LayerDefinition overrideDef = new LayerDefinition(LayerType.LabelOverride, new LcDisplayPropsInfo(), labelProps);
        LcModelOps.SetOverrideOf(overrideDef, layerDef, index + 1, pOverride->enabled != 0);
        layerDef.LabelOverrides.Add(overrideDef);
      }
    }

    /// <summary>
    /// The override takes its layer's id as ParentLayer, along with the layer's group, map and
    /// table name; its visibility is whether it is enabled.
    /// </summary>
    private static void SetOverrideOf(LayerDefinition overrideDef, LayerDefinition layerDef, int id, bool enabled)
    {
      overrideDef.Id = id;
      overrideDef.ParentLayer = layerDef.Id;
      overrideDef.ParentGroup = layerDef.ParentGroup;
      overrideDef.MapId = layerDef.MapId;
      overrideDef.mapDef = layerDef.mapDef;
      overrideDef.TableName.Value = layerDef.TableName.Value;
      overrideDef.Visible.Value = enabled;
      overrideDef.Reset();
    }

    /// <summary>
    /// The number of the layer's style (or label) override in force at the map's zoom; 0 for none.
    /// </summary>
    private static unsafe int GetActiveOverrideId(LayerDefinition layerDef, bool bStyle)
    {
      // The layer is looked up in the host by map and layer id on every call; if no view layer is
      // found, the result is 0.
      VIEWLAYER* pViewLayer = (VIEWLAYER*) InteropUtility.GetViewLayerHandle(layerDef.MapId, layerDef.Id);
      if (pViewLayer == null)
        return 0;
      return bStyle ? pViewLayer->activeStyleOverride : pViewLayer->activeLabelOverride;
    }

    /// <summary>
    /// The n-th group of the list (groups counted depth first from 1, as AddViewLayers numbers
    /// them).
    /// </summary>
    private static unsafe LayerListEntry* FindGroupEntry(LayerList* pList, int groupId, ref int groupCount)
    {
      if (pList == null)
        return null;
      // Groups are numbered in pre-order, each before the groups nested in it: for a list [A
      // holding B, C], A is 1, B is 2 and C is 3.
      for (int index = 0; index < pList->count; ++index)
      {
        LayerListEntry* entry = pList->entries + index;
        if (entry->group != null)
        {
          // groupCount is shared by reference across the recursion, so numbering goes on after a
          // nested list returns.
          if (++groupCount == groupId)
            return entry;
          LayerListEntry* found = LcModelOps.FindGroupEntry(entry->group, groupId, ref groupCount);
          if (found != null)
            return found;
        }
      }
      return null;
    }

    /// <summary>
    /// The result is marshalled as a single byte.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe bool IsUserEditForcedOff(LayerDefinition layerDef)
    {
      VIEWLAYER* pViewLayer = (VIEWLAYER*) InteropUtility.GetViewLayerHandle(layerDef.MapId, layerDef.Id);
      // If there is no view layer for the ids, edits count as not forced off.
      return pViewLayer != null && pViewLayer->editForcedOff != 0;
    }

    #endregion

    #region Hotlinks

    public static unsafe LcHotlinkPropsInfo HotlinksToHotlinkPropInfo(uint hHotlinks)
    {
      LcHotlinkPropsInfo info = new LcHotlinkPropsInfo();
      // Each hotlink in the host's list becomes a HotlinkDefinition; an empty alias becomes null.
      int count = Module1.HotlinkCount(hHotlinks);
      for (int index = 0; index < count; ++index)
      {
        HOTLINK* pHotlink = Module1.HotlinkGet(hHotlinks, index);
        HotlinkDefinition definition = new HotlinkDefinition();
        definition.Expression.Value = new string(pHotlink->expression);
        definition.Alias.Value = pHotlink->alias[0] != 0 ? new string(pHotlink->alias) : null;
        definition.Mode.Value = (HotlinkMode) pHotlink->mode;
        definition.Relative.Value = pHotlink->relative != 0;
        definition.Enabled.Value = pHotlink->enabled != 0;
        info.Definitions.Add(definition);
      }
      // Reset is called once all definitions have been added.
      info.Reset();
      return info;
    }

    /// <summary>
    /// The hotlinks as a new host hotlink list of the table; the caller destroys it.
    /// </summary>
    public static unsafe uint HotlinkPropInfoToHotlinks(LcHotlinkPropsInfo info, uint hTable)
    {
      uint hHotlinks = Module1.HotlinkCreate(hTable);
      foreach (HotlinkDefinition definition in info.Definitions)
      {
        // A null expression or alias is sent as an empty string; HotlinksToHotlinkPropInfo reads
        // an empty alias back as null.
        IntPtr expression = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(definition.Expression.Value ?? "");
        IntPtr alias = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(definition.Alias.Value ?? "");
        try
        {
          Module1.HotlinkAdd(hHotlinks, (sbyte*) expression, (short) definition.Mode.Value, (short) (definition.Relative.Value ? 1 : 0), (short) (definition.Enabled.Value ? 1 : 0), (sbyte*) alias);
        }
        finally
        {
          // Both strings are freed after each add, even if HotlinkAdd throws.
          System.Runtime.InteropServices.Marshal.FreeHGlobal(expression);
          System.Runtime.InteropServices.Marshal.FreeHGlobal(alias);
        }
      }
      return hHotlinks;
    }

    #endregion

    #region Sending changes

    /// <summary>
    /// For each map: its queued commands first, then its title and label selection when changed,
    /// then one command with the changed settings of its layers, groups and overrides.
    /// </summary>
    public static unsafe void UpdateMaps(LcViewInfo viewInfo)
    {
      for (int mapIndex = 0; mapIndex < viewInfo.Maps.Count; ++mapIndex)
      {
        MapDefinition mapDef = viewInfo.Maps[mapIndex];
        int win = (int) mapDef.Id.ToPointer();
        // Queued statements are taken and cleared before they run, so a later call never sends
        // them again, even if this run throws.
        if (!string.IsNullOrEmpty(mapDef.PendingMBStatements))
        {
          string statements = mapDef.PendingMBStatements;
          mapDef.PendingMBStatements = null;
          InteropUtility.RunMapBasicCommand(statements, false, false);
        }
        if (mapDef.Title.Dirty)
          LcModelOps.SetWindowTitle(win, mapDef.Title.Value);
        if (mapDef.SelectableLabels.Dirty)
          InteropUtility.RunMapBasicCommand(LcModelOps.GetSelectableLabelsCommand(win, mapDef.SelectableLabels.Value), false, false);
        // All of the map's layer clauses are joined into one command text.
        string layerClauses = "";
        bool hasAlpha = false;
        // Index 0, the map's own entry, is skipped and sends no settings here.
        for (int index = 1; index < mapDef.Layers.Count; ++index)
        {
          LayerDefinition layerDef = mapDef.Layers[index];
          // Entries with nothing changed and no friendly name to delete are skipped.
          if (!layerDef.Dirty && !layerDef.DeleteFriendlyName)
            continue;
          if (layerDef.Type == LayerType.Group)
          {
            // Double quotes in a group's title are doubled inside the quoted text: a title A"B is
            // sent as "A""B".
            if (layerDef.Title.Dirty)
              layerClauses += string.Format(" GroupLayer {0} Title \"{1}\"", layerDef.Id, layerDef.Title.Value.Replace("\"", "\"\""));
            if (layerDef.Visible.Dirty)
              layerClauses += string.Format(" GroupLayer {0} Display {1}", layerDef.Id, layerDef.Visible.Value ? "On" : "Off");
          }
          else
          {
            // Every entry other than a group sends its changed settings after a " Layer id"
            // prefix; hasAlpha records whether any of them is translucent.
            layerClauses += LcModelOps.GetMBForDispSettings(layerDef, win, layerDef.Id, ref hasAlpha, null, false);
            foreach (LayerDefinition styleOverride in layerDef.StyleOverrides)
            {
              // A changed override reuses the add command with " Override Add " replaced by its
              // own number, so override 2 is sent as " Override 2 " and changes the existing
              // override.
              if (styleOverride.Dirty)
                layerClauses += string.Format(" Layer {0} Style", layerDef.Id) + LcModelOps.GetMBCommandForStyleOverride(styleOverride).Replace(" Override Add ", string.Format(" Override {0} ", styleOverride.Id));
            }
            foreach (LayerDefinition labelOverride in layerDef.LabelOverrides)
            {
              if (labelOverride.Dirty)
                layerClauses += string.Format(" Layer {0} Label", layerDef.Id) + LcModelOps.GetMBCommandForLabelOverride(labelOverride).Replace(" Override Add ", string.Format(" Override {0} ", labelOverride.Id));
            }
          }
          // The deletion of the friendly name went out with this entry's clauses, so the request
          // is cleared; PreviewCanceled is cleared as well.
          layerDef.DeleteFriendlyName = false;
          layerDef.PreviewCanceled = false;
        }
        // A single Set Map Window command carries all of the map's layer clauses, addressed by the
        // id that MapBasicWindowIDFromWindow gives for the window.
        if (layerClauses.Length > 0)
          InteropUtility.RunMapBasicCommand(string.Format(" Set Map Window {0}", InteropUtility.MapBasicWindowIDFromWindow(win)) + layerClauses, false, false);
        // Enhanced rendering is turned on for the window when any layer sent has a translucency
        // below 255.
        if (hasAlpha)
          InteropUtility.RunMapBasicCommand(string.Format(" Set Window {0} Enhanced On ", InteropUtility.MapBasicWindowIDFromWindow(win)), false, false);
      }
    }

    /// <summary>
    /// The clauses of the layer's changed settings (all of them with bSendAll), after " Layer
    /// layerId" unless layerId is -1; empty when nothing is to be sent. A translucent layer sets
    /// hasAlpha. Changed hotlinks are also listed in hotlinksMetaData when one is given.
    /// </summary>
    public static string GetMBForDispSettings(LayerDefinition ld, int win, int layerId, ref bool hasAlpha, List<LcHotlinksMetaDataStruct> hotlinksMetaData, bool bSendAll)
    {
      string clauses = "";
      LcDisplayPropsInfo displayProps = ld.DisplayProps;
      // Only layer types that can be renamed send a friendly name, and a deletion takes precedence
      // over a changed name.
      if (LcModelOps.IsRenamableLayer(ld.Type))
      {
        if (ld.DeleteFriendlyName)
          clauses += LcModelOps.GetMBForLayerFriendlyNameDefault();
        else if (ld.FriendlyName.Dirty)
          clauses += LcModelOps.GetMBForLayerFriendlyName(ld);
      }
      if (bSendAll || ld.Visible.Dirty || displayProps.Display_Mode.Dirty || displayProps.ToolSettingsList.Dirty)
      {
        // An invisible layer, or display mode Max, sends Display Off. Restored with styles sends
        // the global style clauses. Anything else sends Display Graphic.
        if (!ld.Visible.Value || displayProps.Display_Mode.Value == DisplayMode.Max)
          clauses += " Display Off";
        else if (displayProps.Display_Mode.Value == DisplayMode.Restored && displayProps.ToolSettingsList.Count > 0)
          clauses += LcModelOps.GetMultipleStyleOverrideClauses(displayProps, true);
        else
          clauses += " Display Graphic";
      }
      // The whole zoom clause is sent when any of its four parts changed, with the range switched
      // On or Off.
      if (bSendAll || displayProps.DisplayZoomRange.Dirty || displayProps.DisplayMinZoom.Dirty || displayProps.DisplayMaxZoom.Dirty || displayProps.ZoomUnit.Dirty)
        clauses += string.Format(" Zoom ({0}, {1}) Units \"{2}\" {3}", InteropUtility.DoubleToMBString(displayProps.DisplayMinZoom.Value, true), InteropUtility.DoubleToMBString(displayProps.DisplayMaxZoom.Value, true), displayProps.ZoomUnit.Value, displayProps.DisplayZoomRange.Value ? "On" : "Off");
      if (bSendAll || displayProps.ShowLineDirection.Dirty)
        clauses += " Arrows " + (displayProps.ShowLineDirection.Value ? "On" : "Off");
      if (bSendAll || displayProps.ShowCentroids.Dirty)
        clauses += " Centroids " + (displayProps.ShowCentroids.Value ? "On" : "Off");
      if (bSendAll || displayProps.ShowNodes.Dirty)
        clauses += " Nodes " + (displayProps.ShowNodes.Value ? "On" : "Off");
      if (bSendAll || displayProps.TranslucencyFactor.Dirty)
      {
        clauses += string.Format(" Alpha {0}", displayProps.TranslucencyFactor.Value);
        // Only an alpha below 255 sets hasAlpha: 128 sets it, while 255 leaves it as it was,
        // because the flag is only ever or-ed.
        hasAlpha |= displayProps.TranslucencyFactor.Value < 255;
      }
      // Raster clauses are sent only for layers that have a raster style handle.
      if (displayProps.RasterStyles.FHandle != UIntPtr.Zero && (bSendAll || displayProps.RasterStyles.Dirty))
        clauses += LcModelOps.GetAdjustImgStyleClauses(displayProps.RasterStyles);
      LcLabelPropsInfo labelProps = ld.LabelProps;
      string labelClauses = "";
      if (bSendAll || labelProps.Visibility_Mode.Dirty || labelProps.LabelMinZoom.Dirty || labelProps.LabelMaxZoom.Dirty || labelProps.ZoomUnit.Dirty)
      {
        // Visibility_Mode 1 gives On and 2 gives Off; any other value gives a zoom range with the
        // label zoom and units.
        if (labelProps.Visibility_Mode.Value == 1)
          labelClauses += " Visibility On";
        else if (labelProps.Visibility_Mode.Value == 2)
          labelClauses += " Visibility Off";
        else
          labelClauses += string.Format(" Visibility Zoom ({0}, {1}) Units \"{2}\"", InteropUtility.DoubleToMBString(labelProps.LabelMinZoom.Value, true), InteropUtility.DoubleToMBString(labelProps.LabelMaxZoom.Value, true), labelProps.ZoomUnit.Value);
      }
      if (labelProps.ToolSettings.FHandle != UIntPtr.Zero && (bSendAll || labelProps.ToolSettings.Dirty))
        labelClauses += LcModelOps.GetFontClause(labelProps.ToolSettings);
      // Region label options are appended every time, but the " Label" prefix appears only when
      // some label clause results.
      labelClauses += LcModelOps.GetMBForRegionLabelOptions(labelProps);
      if (labelClauses.Length > 0)
        clauses += " Label" + labelClauses;
      // && binds tighter than ||, so hotlinks are sent when they changed, or with bSendAll when
      // there are any.
      if (ld.HotlinkProps.Dirty || bSendAll && ld.HotlinkProps.Definitions.Count > 0)
      {
        clauses += LcModelOps.GetMBCommandForHotlinks(ld.HotlinkProps);
        if (hotlinksMetaData != null)
          hotlinksMetaData.Add(new LcHotlinksMetaDataStruct(ld.TableName.Value, ld.HotlinkProps));
      }
      if (clauses.Length == 0)
        return "";
      // With layerId 3 the result starts with " Layer 3"; with -1 only the clauses are returned.
      return layerId != -1 ? string.Format(" Layer {0}", layerId) + clauses : clauses;
    }

    /// <summary>
    /// The style clauses of the style override, each after its own " Global", the passes of
    /// each apart by commas; after " Display Global" with bDisplayGlobal.
    /// </summary>
    public static unsafe string GetMultipleStyleOverrideClauses(LcDisplayPropsInfo displayProps, bool bDisplayGlobal)
    {
      string line = "", pen = "", brush = "", symbol = "";
      for (int index = 0; index < displayProps.ToolSettingsList.Count; ++index)
      {
        TOOL_SETTINGS* pTools = (TOOL_SETTINGS*) displayProps.ToolSettingsList[index].FHandle.ToPointer();
        // Entries with no handle are skipped.
        if (pTools == null)
          continue;
        // The comma depends on whether a pass was already added, so skipped entries leave no stray
        // comma. Two entries give, for example, " Global Line (1,2,0), (2,2,255)".
        string separator = line.Length > 0 ? "," : "";
        line += separator + string.Format(" ({0},{1},{2})", pTools->Pen.penwidth, pTools->Pen.pattern, pTools->Pen.color);
        pen += separator + string.Format(" ({0},{1},{2})", pTools->Border.penwidth, pTools->Border.pattern, pTools->Border.color);
        brush += separator + string.Format(" ({0},{1},{2})", pTools->Brush.pattern, pTools->Brush.forecolor, pTools->Brush.backcolor);
        symbol += separator + string.Format(" ({0},{1},{2})", pTools->Symbol.code, pTools->Symbol.color, pTools->Symbol.size);
      }
      // With no usable entry, the four keywords come back with no values after them.
      return (bDisplayGlobal ? " Display Global" : "") + " Global Line" + line + " Global Pen" + pen + " Global Brush" + brush + " Global Symbol" + symbol;
    }

    /// <summary>
    /// A label override over this zoom range; its font and region label options when it sets
    /// them.
    /// </summary>
    public static string GetMBCommandForLabelOverride(LayerDefinition ld, double minZoom, double maxZoom)
    {
      string mbString = " Override Add ";
      mbString += string.Format(" Zoom ({0},{1}) Units \"{2}\" ", InteropUtility.DoubleToMBString(minZoom, true), InteropUtility.DoubleToMBString(maxZoom, true), ld.LabelProps.ZoomUnit.Value);
      mbString += " Enable ";
      // The override's visibility decides between Enable On and Enable Off.
      mbString = !ld.Visible.Value ? mbString + "Off " : mbString + "On ";
      // The font is sent only when the override sets it and has a font handle.
      if (ld.LabelProps.IsSetFont.Value && ld.LabelProps.ToolSettings.FHandle != UIntPtr.Zero)
        mbString += LcModelOps.GetFontClause(ld.LabelProps.ToolSettings);
      return mbString + LcModelOps.GetMBForRegionLabelOptions(ld.LabelProps);
    }

    private static unsafe string GetFontClause(ToolSettingsWrapper toolSettings)
    {
      // The font is read from the __FONT member of the tool settings, so the handle must not be
      // zero.
      XFONT* pFont = &((TOOL_SETTINGS*) toolSettings.FHandle.ToPointer())->__FONT;
      // The font is sent as its name, the bits of b1s, its point height and its color.
      return string.Format(" Font (\"{0}\",{1},{2},{3})", new string(pFont->szFontName), pFont->b1s.bits, pFont->itsPointsHigh, pFont->col);
    }

    #endregion

    #region Style samples

    /// <summary>
    /// Draws the layer's region, line and symbol samples, each with a sample of its label, from
    /// its first style and its label font. The kinds of objects the layer holds are read again
    /// unless bSkipObjectFetch.
    /// </summary>
    public static unsafe void RefreshStyleSamplesForLayer(uint hViewLayer, LayerDefinition layerDef, bool bSkipObjectFetch)
    {
      LcDisplayPropsInfo displayProps = layerDef.DisplayProps;
      // Object kinds are read again from the view layer, unless skipped or no handle is given.
      if (!bSkipObjectFetch && hViewLayer != 0U)
        LcModelOps.GetObjectFlags((VIEWLAYER*) hViewLayer, displayProps);
      // The old samples are freed before the new ones are drawn.
      LcModelOps.FreeStyleSamples(displayProps);
      // The first style is used, or the default tool settings when the layer has no styles.
      ToolSettingsWrapper styles = displayProps.ToolSettingsList.Count > 0 ? displayProps.ToolSettingsList[0] : displayProps.DefToolSettings;
      TOOL_SETTINGS* pTools = (TOOL_SETTINGS*) styles.FHandle.ToPointer();
      // Without tool settings, no samples are drawn.
      if (pTools == null)
        return;
      // The label handle may be null, in which case the samples have no label part.
      TOOL_SETTINGS* pLabel = (TOOL_SETTINGS*) layerDef.LabelProps.ToolSettings.FHandle.ToPointer();
      // Sample kinds are 0 for region, 1 for line and 2 for symbol.
      displayProps.RegionAndLabelSample = LcModelOps.DrawSample(pTools, pLabel, 0);
      displayProps.LineAndLabelSample = LcModelOps.DrawSample(pTools, pLabel, 1);
      displayProps.SymbolAndLabelSample = LcModelOps.DrawSample(pTools, pLabel, 2);
    }

    private static unsafe Bitmap DrawSample(TOOL_SETTINGS* pTools, TOOL_SETTINGS* pLabel, int kind)
    {
      // The bitmap is 48 by 24 pixels: the style sample fills the left part from 2 to 22, and the
      // label sample starts at x 26.
      Bitmap bitmap = new Bitmap(48, 24);
      using (Graphics graphics = Graphics.FromImage(bitmap))
      {
        graphics.Clear(Color.White);
        if (kind == 0)
        {
          using (SolidBrush fill = new SolidBrush(LcModelOps.ToColor(pTools->Brush.forecolor)))
            graphics.FillRectangle(fill, 2, 2, 20, 20);
          // Border widths below 1 are drawn as 1; the line sample below follows the same rule.
          using (Pen border = new Pen(LcModelOps.ToColor(pTools->Border.color), Math.Max(1, pTools->Border.penwidth)))
            graphics.DrawRectangle(border, 2, 2, 20, 20);
        }
        else if (kind == 1)
        {
          using (Pen line = new Pen(LcModelOps.ToColor(pTools->Pen.color), Math.Max(1, pTools->Pen.penwidth)))
            graphics.DrawLine(line, 2, 12, 22, 12);
        }
        else
        {
          string fontName = new string(pTools->Symbol.fontName);
          // A symbol with no font name uses the generic sans serif font, and a size below 6 pixels
          // becomes 6. The symbol code is drawn as a single character.
          using (Font font = new Font(fontName.Length > 0 ? fontName : FontFamily.GenericSansSerif.Name, Math.Max(6, (int) pTools->Symbol.size), GraphicsUnit.Pixel))
          using (SolidBrush brush = new SolidBrush(LcModelOps.ToColor(pTools->Symbol.color)))
            graphics.DrawString(((char) pTools->Symbol.code).ToString(), font, brush, 2, 2);
        }
        if (pLabel != null)
        {
          using (Font font = new Font(FontFamily.GenericSansSerif, 9, GraphicsUnit.Pixel))
          using (SolidBrush brush = new SolidBrush(LcModelOps.ToColor(pLabel->__FONT.col)))
            graphics.DrawString("Aa", font, brush, 26, 6);
        }
      }
      return bitmap;
    }

    private static Color ToColor(uint color)
    {
      // The low byte is red, the next byte green and the third blue, so 0x0000FF gives pure red
      // and 0xFF0000 pure blue; FromArgb with three values makes the color opaque.
      return Color.FromArgb((int) (color & 0xFF), (int) (color >> 8 & 0xFF), (int) (color >> 16 & 0xFF));
    }

    #endregion
  }
}
