/*
 * Turns edits in an in-memory layer-control model (LcViewInfo holding MapDefinition entries, each
 * with a PropertyCollection of LayerDefinition rows for layers, groups, themes and style or label
 * overrides) into command strings for InteropUtility.RunMapBasicCommand, and fills that model from
 * native view structures read through pointers. UpdateLayerList puts the entry built from the
 * view's metadata table at position 0 when one exists, so most loops over Layers start at index 1.
 * The GetMBFor* helpers only build text; LayerRemoveUpdate appends removal text to
 * MapDefinition.PendingMBStatements and then either refreshes the view's list or calls UpdateMaps.
 * Layer, group and override ids are renumbered by RefreshLayerIds after the model's lists change,
 * and the move-up/down helpers keep theme rows grouped with the base layer beneath them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Interop
{
  public partial class LcModelOps
  {
    /// <summary>
    /// Fills viewInfo.Maps from every window in InteropUtility.GetMapWindowList, building each
    /// MapDefinition from the window number and completing it with UpdateMapDefinition.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool GetLcViewInfo(LcViewInfo viewInfo, [MarshalAs(UnmanagedType.U1)] bool bReparented)
    {
      // A null list leaves viewInfo untouched.
      List<int> mapWindowList = InteropUtility.GetMapWindowList();
      if (mapWindowList != null)
      {
        for (int index = 0; index < mapWindowList.Count; ++index)
        {
          // get_app_data returns the native per-window record, which the next test reads by fixed
          // byte offsets.
          wininfo* wininfoPtr = NativeMethods.get_app_data(mapWindowList[index]);
          // A window is added when the 256 bit of the int at offset 36 is clear, or the short at
          // offset 404 is nonzero, or bReparented is true; passing true therefore adds every
          // window in the list.
          if ((*(int*) ((byte*) wininfoPtr + 36) & 256) == 0 || *(short*) ((byte*) wininfoPtr + 404) != 0 || bReparented)
          {
            MapDefinition mapDef = new MapDefinition(new UIntPtr((uint) mapWindowList[index]));
            LcModelOps.UpdateMapDefinition(mapDef);
            viewInfo.Maps.Add(mapDef);
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Passes bReparented as true, so every map window in the list is added to viewInfo.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool GetLcViewInfo(LcViewInfo viewInfo)
    {
      LcModelOps.GetLcViewInfo(viewInfo, true);
      return false;
    }

    public static void ActivateWindow(int win)
    {
      // MapBasicWindowIDFromWindow converts the native window number into the id used inside
      // command text, as every command builder here does.
      InteropUtility.RunMapBasicCommand(string.Format("Set Window {0} Front", InteropUtility.MapBasicWindowIDFromWindow(win)), false, false);
    }

    public static void SetWindowTitle(int winID, string s)
    {
      // Double quotes inside the title are doubled so they survive inside the quoted string, for
      // example a"b becomes a""b; a null or empty title is sent as a single space.
      if (s != null && s.Length != 0)
        InteropUtility.RunMapBasicCommand(string.Format("Set Window {0} Title \"{1}\" ", InteropUtility.MapBasicWindowIDFromWindow(winID), s.Replace("\"", "\"\"")), false, false);
      else
        InteropUtility.RunMapBasicCommand(string.Format("Set Window {0} Title \" \" ", InteropUtility.MapBasicWindowIDFromWindow(winID), s), false, false);
    }

    /// <summary>
    /// Returns the command text without running it, so the caller can batch it with other
    /// statements.
    /// </summary>
    public static string GetSelectableLabelsCommand(int winID, [MarshalAs(UnmanagedType.U1)] bool b)
    {
      return string.Format("Set Map Window {0} Label Selection {1} ", InteropUtility.MapBasicWindowIDFromWindow(winID), b ? "On" : "Off");
    }

    public static void ShowMapOptions()
    {
      LcModelOps.RunMenuCommand(802);
    }

    /// <summary>
    /// Runs the menu command with the given numeric id through the same command path as the other
    /// helpers.
    /// </summary>
    public static void RunMenuCommand(int menuID)
    {
      InteropUtility.RunMapBasicCommand(string.Format("Run Menu Command {0} ", menuID), false, false);
    }

    public static void AddMapDefinition(LcViewInfo viewInfo, int win)
    {
      // Same construction as one pass of the GetLcViewInfo loop, but for a single window and
      // without the flag test; it does not check whether the map is already in viewInfo.Maps.
      MapDefinition mapDef = new MapDefinition(new UIntPtr((ulong) win));
      LcModelOps.UpdateMapDefinition(mapDef);
      viewInfo.Maps.Add(mapDef);
    }

    /// <summary>
    /// Creates a group in the live window, not in the model; the model picks it up only when it is
    /// rebuilt from the window.
    /// </summary>
    public static void AddEmptyGroup(int win, int destGroup)
    {
      // The group's name comes from resource string 3287; a missing resource gives an empty quoted
      // name.
      string resString = InteropUtility.GetResString(3287);
      if (resString == null)
        resString = "";
      InteropUtility.RunMapBasicCommand(string.Format(" Add Map Window {0} GroupLayer(\"{1}\") DestGroupLayer {2} ", InteropUtility.MapBasicWindowIDFromWindow(win), resString, destGroup), false, false);
    }

    /// <summary>
    /// Drops the first MapDefinition whose Id, read as an int, equals win; nothing happens when no
    /// entry matches.
    /// </summary>
    public static unsafe void RemoveMapDefinition(LcViewInfo viewInfo, int win)
    {
      MapDefinition mapDefinition = null;
      for (int index = 0; index < viewInfo.Maps.Count; ++index)
      {
        if ((int) viewInfo.Maps[index].Id.ToPointer() == win)
        {
          mapDefinition = viewInfo.Maps[index];
          break;
        }
      }
      if (mapDefinition == null)
        return;
      viewInfo.Maps.Remove(mapDefinition);
    }

    /// <summary>
    /// Passing -1 for both override ids makes the general routine remove the whole layer row rather
    /// than one of its overrides.
    /// </summary>
    public static void RemoveLayerDefinition(MapDefinition mapDef, int layerIndex, [MarshalAs(UnmanagedType.U1)] bool bIsGroup, [MarshalAs(UnmanagedType.U1)] bool bRefreshLayerIds)
    {
      LcModelOps.RemoveLayerOrOverrideDefinition(mapDef, layerIndex, -1, -1, bIsGroup, bRefreshLayerIds);
    }

    /// <summary>
    /// Edits only the model: removes a layer or group row, or one style or label override of it,
    /// and renumbers ids when asked or when an override went.
    /// </summary>
    public static void RemoveLayerOrOverrideDefinition(MapDefinition mapDef, int layerIndex, int displayOverrideID, int labelOverrideId, [MarshalAs(UnmanagedType.U1)] bool bIsGroup, [MarshalAs(UnmanagedType.U1)] bool bRefreshLayerIds)
    {
      LayerDefinition layerDefinition = null;
      int layerPosition;
      // The match needs both the id and the group flag, because layers and groups are numbered
      // separately and can share an id; the first match wins.
      for (layerPosition = 0; layerPosition < mapDef.Layers.Count; ++layerPosition)
      {
        LayerDefinition candidate = mapDef.Layers[layerPosition];
        if (candidate.Id == layerIndex && bIsGroup == (candidate.Type == LayerType.Group))
        {
          layerDefinition = candidate;
          break;
        }
      }
      if (layerDefinition == null)
        return;
      // A group's children sit directly after it with ParentGroup equal to the group's id, so they
      // are removed first by recursion; each removal shifts the next row into childPosition, which
      // is why the index is not advanced.
      if (layerDefinition.Type == LayerType.Group)
      {
        int childPosition = layerPosition + 1;
        if (childPosition < mapDef.Layers.Count)
        {
          LayerDefinition childLayer = mapDef.Layers[childPosition];
          if (null != childLayer)
          {
            while (childLayer.ParentGroup == layerDefinition.Id)
            {
              bool childIsGroup = childLayer.Type == LayerType.Group;
              // Nested groups recurse the same way; ids are not refreshed inside the recursion,
              // only once for the outer call.
              LcModelOps.RemoveLayerOrOverrideDefinition(mapDef, childLayer.Id, -1, -1, childIsGroup, false);
              if (childPosition >= mapDef.Layers.Count)
                break;
              childLayer = mapDef.Layers[childPosition];
              if (null == childLayer)
                break;
            }
          }
        }
      }
      bool overrideRemoved = false;
      // displayOverrideID is checked first, so when both override ids are given only the style
      // override is removed.
      if (displayOverrideID == -1)
      {
        if (labelOverrideId == -1)
        {
          // Whole-row removal does not set overrideRemoved, so ids are renumbered afterwards only
          // if bRefreshLayerIds is true.
          mapDef.Layers.Remove(layerDefinition);
        }
        else
        {
          for (int index = 0; index < layerDefinition.LabelOverrides.Count; ++index)
          {
            LayerDefinition labelOverride = layerDefinition.LabelOverrides[index];
            if (labelOverride.Id == labelOverrideId)
            {
              layerDefinition.LabelOverrides.Remove(labelOverride);
              overrideRemoved = true;
              break;
            }
          }
        }
      }
      else
      {
        for (int index = 0; index < layerDefinition.StyleOverrides.Count; ++index)
        {
          LayerDefinition styleOverride = layerDefinition.StyleOverrides[index];
          if (styleOverride.Id == displayOverrideID)
          {
            layerDefinition.StyleOverrides.Remove(styleOverride);
            overrideRemoved = true;
            break;
          }
        }
      }
      // Override ids are expected to run 1..n, so removing one always triggers RefreshLayerIds to
      // close the gap.
      if (overrideRemoved || bRefreshLayerIds)
        LcModelOps.RefreshLayerIds(mapDef);
    }

    /// <summary>
    /// Calls UpdateLayerDefinition for every row of every map, position 0 included; the counts are
    /// read again on each pass, so they reflect any change made by UpdateLayerDefinition.
    /// </summary>
    public static void UpdateAllMapsLayersDefinitions(LcViewInfo viewInfo)
    {
      int index = 0;
      if (index >= viewInfo.Maps.Count)
        return;
      do
      {
        MapDefinition mapDef = viewInfo.Maps[index];
        int layerIndex = 0;
        if (layerIndex < mapDef.Layers.Count)
        {
          do
          {
            LcModelOps.UpdateLayerDefinition(mapDef, layerIndex);
            ++layerIndex;
          }
          while (layerIndex < mapDef.Layers.Count);
        }
        ++index;
      }
      while (index < viewInfo.Maps.Count);
    }

    /// <summary>
    /// New rows are marked by a negative Id. Each one is named in a single Add command, given the
    /// next id starting at 1, and every non-group row whose id is at least that value is pushed up
    /// by one.
    /// </summary>
    public static unsafe string GetMBForAdd(MapDefinition mapDef, int destinationGroup, [MarshalAs(UnmanagedType.U1)] bool bAutoReposition)
    {
      string str = null;
      int newLayerId = 0;
      // The Auto keyword is only used for top-level adds; with a destination group it is dropped
      // and DestGroupLayer is appended instead.
      string autoClause = bAutoReposition && destinationGroup == 0 ? "Auto " : "";
      PropertyCollection<LayerDefinition> layers = mapDef.Layers;
      for (int index = 1; index < layers.Count; ++index)
      {
        LayerDefinition newLayer = layers[index];
        if (newLayer.Id < 0)
        {
          if (str != null)
            str += ", ";
          else
            str = string.Format(" Add Map Window {0} {1}Layer ", InteropUtility.MapBasicWindowIDFromWindow((int)mapDef.Id.ToPointer()), autoClause);
          str += newLayer.Name;
          // Worked case: rows [meta, new(-1), A(1), B(2)]. The first new row takes id 1 and A and
          // B move to 2 and 3; a second new row found later would take id 2 and push A and B to 3
          // and 4.
          ++newLayerId;
          for (int otherIndex = 1; otherIndex < layers.Count; ++otherIndex)
          {
            LayerDefinition otherLayer = layers[otherIndex];
            if (otherLayer.Type != LayerType.Group && otherLayer.Id >= newLayerId)
              ++otherLayer.Id;
          }
          newLayer.Id = newLayerId;
        }
      }
      // Returns null when no row has a negative id, so callers can tell that there is nothing to
      // add.
      if (str != null && destinationGroup > 0)
        str += string.Format(" DestGroupLayer {0} ", destinationGroup);
      return str;
    }

    /// <summary>
    /// Lists every row's current Id from position 1 onward in model order, groups included, for
    /// example " Set Map Window 7 Order 1, 2, 3"; with only the position-0 row the clause has no
    /// ids.
    /// </summary>
    public static unsafe string GetMBForReorder(MapDefinition mapDef)
    {
      string str = string.Format(" Set Map Window {0} Order ", InteropUtility.MapBasicWindowIDFromWindow((int)mapDef.Id.ToPointer()));
      bool addComma = false;
      PropertyCollection<LayerDefinition> layers = mapDef.Layers;
      int index = 1;
      if (index < layers.Count)
      {
        do
        {
          LayerDefinition layerDefinition = layers[index];
          if (addComma)
            str += ", ";
          str = str + layerDefinition.Id;
          addComma = true;
          ++index;
        }
        while (index < layers.Count);
      }
      return str;
    }

    /// <summary>
    /// Emits one Order command for the dragged items, switching between GroupLayers and Layers
    /// clauses each time the item kind changes. For example group 2, layers 4 and 5, then group 3
    /// gives "GroupLayers 2 Layers 4, 5 GroupLayers 3".
    /// </summary>
    public static string GetMBForDragReorder(List<ItemId> itemIdList, int mapId, int destinationGroup, int position)
    {
      string str = null;
      if (itemIdList != null && itemIdList.Count > 0)
      {
        bool orderStarted = false;
        bool inGroupList = false;
        bool inLayerList = false;
        for (int index = 0; index < itemIdList.Count; ++index)
        {
          ItemId itemId = itemIdList[index];
          // Items with neither a group flag nor a layer id, such as map rows or position 0, are
          // skipped; if nothing qualifies the result stays null.
          if (itemId.IsGroup || itemId.LayerId != 0)
          {
            if (!orderStarted)
            {
              str = str + string.Format(" Set Map Window {0} Order", InteropUtility.MapBasicWindowIDFromWindow(mapId));
              orderStarted = true;
            }
            if (itemId.IsGroup)
            {
              if (inGroupList)
              {
                str = str + ", " + itemId.GroupId;
              }
              else
              {
                str = str + " GroupLayers " + itemId.GroupId;
                inGroupList = true;
                inLayerList = false;
              }
            }
            else if (inLayerList)
            {
              str = str + ", " + itemId.LayerId;
            }
            else
            {
              str = str + " Layers " + itemId.LayerId;
              inGroupList = false;
              inLayerList = true;
            }
          }
        }
        if (orderStarted)
        {
          str = str + " DestGroupLayer " + destinationGroup;
          // Position is only written for values above 1, so 0 and 1 both fall back to the
          // command's default placement.
          if (position > 1)
            str = str + " Position " + position + " ";
        }
      }
      return str;
    }

    /// <summary>
    /// Builds the text that copies dragged layers into another map: one Add command naming each
    /// source table, then a Set Map Window command giving each new layer its friendly name, display
    /// settings and copies of its overrides, then optional default-theme Shade commands and a final
    /// Enhanced On.
    /// </summary>
    public static unsafe string GetMBForDragCopy(LcViewInfo viewInfo, List<ItemId> itemIdList, MapDefinition targetMapDef, int destinationGroup, int position, int insertionIndex)
    {
      string str = null;
      string layerPropCommand = null;
      string lpostfix = null;
      bool bOverrideShade = false;
      bool usingCopyLayerCommand = false;
      UIntPtr targetMapId = targetMapDef.Id;
      List<LcHotlinksMetaDataStruct> hotlinksMetaData = null;
      if (itemIdList != null && itemIdList.Count > 0)
      {
        for (int index = 0; index < itemIdList.Count; ++index)
        {
          ItemId itemId = itemIdList[index];
          // Only real layer rows are copied; maps, groups and overrides are ignored, and theme
          // layers are dropped at the next test.
          if (!itemId.IsMap && !itemId.IsGroup && itemId.LayerId > 0)
          {
            LayerDefinition layerDef = LcModelOps.GetLayerDefinition(viewInfo, itemId);
            if (itemId.LayerId != 0 && layerDef.Type != LayerType.Theme)
            {
              // A layer whose table cannot be resolved is skipped without adding anything to the
              // command.
              TableDefinition layerTableDef = InteropUtility.GetTableDefinition(layerDef.TableName.Value);
              if (layerTableDef != null)
              {
                int targetWin = (int) targetMapId.ToPointer();
                string friendlyName = layerDef.FriendlyName.Value;
                // The new definition starts from the target window's defaults and then takes the
                // source's properties through Reset and Merge, with the friendly name set before
                // the merge.
                LayerDefinition layerDefinition = LcModelOps.CreateLayerDefinition(layerTableDef.Name, targetWin);
                layerDefinition.FriendlyName.Value = friendlyName;
                layerDefinition.Reset();
                layerDefinition.Merge(layerDef);
                // insertionIndex is the id the layer will have once added; it goes up by one per
                // copied layer, so with insertionIndex 3 and two layers the property clauses
                // address layers 3 and 4.
                layerDefinition.Id = insertionIndex;
                if (usingCopyLayerCommand)
                {
                  str += ", ";
                }
                else
                {
                  str = str + string.Format(" Add Map Window {0} Layer ", InteropUtility.MapBasicWindowIDFromWindow(targetWin));
                  layerPropCommand = string.Format(" Set Map Window {0} ", InteropUtility.MapBasicWindowIDFromWindow(targetWin));
                  hotlinksMetaData = new List<LcHotlinksMetaDataStruct>();
                  usingCopyLayerCommand = true;
                }
                str = str + layerTableDef.Name;
                bool hasAlpha = false;
                // A friendly name is written only when non-empty, with embedded quotes doubled as
                // in SetWindowTitle.
                if (layerDefinition.FriendlyName.Value != "")
                  layerPropCommand += string.Format(" Layer {0} FriendlyName \"{1}\" ", layerDefinition.Id, layerDefinition.FriendlyName.Value.Replace("\"", "\"\""));
                else
                  layerPropCommand += string.Format(" Layer {0} ", layerDefinition.Id);
                layerPropCommand += LcModelOps.GetMBForDispSettings(layerDefinition, targetWin, -1, ref hasAlpha, hotlinksMetaData, true);
                if (layerDef.LabelOverrides != null)
                {
                  for (int overrideIndex = 0; overrideIndex < layerDef.LabelOverrides.Count; ++overrideIndex)
                    layerPropCommand += " Label Override Add Using Window " + InteropUtility.MapBasicWindowIDFromWindow((int) layerDef.MapId.ToPointer()) + " Layer " + layerDef.Id + " Override " + (overrideIndex + 1) + " ";
                }
                if (layerDef.StyleOverrides != null)
                {
                  for (int overrideIndex = 0; overrideIndex < layerDef.StyleOverrides.Count; ++overrideIndex)
                    layerPropCommand += " Style Override Add Using Window " + InteropUtility.MapBasicWindowIDFromWindow((int) layerDef.MapId.ToPointer()) + " Layer " + layerDef.Id + " Override " + (overrideIndex + 1) + " ";
                }
                // Any copied layer that reports alpha in its display settings makes the whole
                // command end with Enhanced On for the target window.
                bOverrideShade = hasAlpha | bOverrideShade;
                ++insertionIndex;
                if (layerTableDef.HasDefaultTheme && InteropUtility.GetAutoDefaultThemePreference())
                  lpostfix += string.Format(" Shade Window {0} {1} With Metadata", InteropUtility.MapBasicWindowIDFromWindow(targetWin), layerTableDef.Name);
              }
            }
          }
        }
        // Nothing is emitted unless at least one layer qualified, so the method returns null for
        // an all-skipped selection.
        if (usingCopyLayerCommand)
        {
          str = str + " DestGroupLayer " + destinationGroup;
          if (position > 1)
            str = str + " Position " + position + " ";
          str += layerPropCommand;
          if (lpostfix != null)
            str += lpostfix;
          if (bOverrideShade)
            str += string.Format(" Set Window {0} Enhanced On ", InteropUtility.MapBasicWindowIDFromWindow((int)targetMapId.ToPointer()));
        }
      }
      return str;
    }

    /// <summary>
    /// Counts rows among the layer's siblings up to and including the layer, not counting rows that
    /// are part of the drag, and returns that count; 1 when the layer is never reached.
    /// </summary>
    public static int GetPositionInGroup(MapDefinition mapDef, LayerDefinition layerDef, List<ItemId> itemIdList)
    {
      // For a top-level layer, counting starts at row 0; for a grouped layer, it starts at the
      // parent group's row, which sets the count to 1.
      bool counting = layerDef.ParentGroup == 0;
      int positionInGroup = 0;
      for (int index = 0; index < mapDef.Layers.Count; ++index)
      {
        LayerDefinition layerDefinition = mapDef.Layers[index];
        if (!counting)
        {
          if (layerDefinition.Type == LayerType.Group && layerDefinition.Id == layerDef.ParentGroup)
          {
            counting = true;
            positionInGroup = 1;
          }
        }
        else if (layerDefinition.ParentGroup == layerDef.ParentGroup)
        {
          ++positionInGroup;
          // Dragged siblings are counted and then taken back out, so for group G with children A,
          // B, C and A being dragged, the trace for C is 1 at G, 2 then 1 at A, 2 at B, and 3 at
          // C.
          if (NativeMethods.IsLayerInItemIdList(layerDefinition, itemIdList))
            --positionInGroup;
          if (layerDefinition.Id == layerDef.Id && layerDefinition.Type == layerDef.Type)
            return positionInGroup;
        }
      }
      return 1;
    }

    /// <summary>
    /// Builds up to three commands for one map: override removals, then layer removals, then group
    /// removals, each skipped when no item applies; null is returned when none does.
    /// </summary>
    public static unsafe string GetMBForRemove(int mapId, List<ItemId> itemIdList)
    {
      string str = null;
      bool commandStarted = false;
      if (itemIdList != null && itemIdList.Count > 0)
      {
        // Overrides are walked from the end of the list back to the start, so their Remove clauses
        // come in the reverse of the listed order.
        for (int index = itemIdList.Count - 1; index >= 0; --index)
        {
          ItemId itemId = itemIdList[index];
          if (itemId.LayerId != 0 && itemId.IsOverride && itemId.MapId == new UIntPtr((uint) mapId))
          {
            if (!commandStarted)
            {
              str = str + string.Format(" Set Map Window {0} ", InteropUtility.MapBasicWindowIDFromWindow(mapId));
              commandStarted = true;
            }
            str = itemId.IsLabelOverride ? str + string.Format("Layer {0} Label Override Remove {1} ", itemId.LayerId, itemId.OverrideId) : str + string.Format("Layer {0} Style Override Remove {1} ", itemId.LayerId, itemId.OverrideId);
          }
        }
        commandStarted = false;
        for (int index = 0; index < itemIdList.Count; ++index)
        {
          ItemId itemId = itemIdList[index];
          // Plain layer rows only; groups and overrides are handled by the other two passes.
          if (itemId.LayerId != 0 && !itemId.IsGroup && !itemId.IsOverride && itemId.MapId == new UIntPtr((uint) mapId))
          {
            if (commandStarted)
            {
              str += ", ";
            }
            else
            {
              str = str + string.Format(" Remove Map Window {0} Layer ", InteropUtility.MapBasicWindowIDFromWindow(mapId));
              commandStarted = true;
            }
            str += itemId.LayerId;
          }
        }
        if (commandStarted)
          str += " Interactive ";
      }
      bool groupCommandStarted = false;
      if (itemIdList != null && itemIdList.Count > 0)
      {
        for (int index = 0; index < itemIdList.Count; ++index)
        {
          ItemId itemId = itemIdList[index];
          if (itemId.IsGroup && itemId.MapId == new UIntPtr((uint) mapId))
          {
            if (groupCommandStarted)
            {
              str += ", ";
            }
            else
            {
              str = str + string.Format(" Remove Map Window {0} GroupLayer ", InteropUtility.MapBasicWindowIDFromWindow(mapId));
              groupCommandStarted = true;
            }
            str += itemId.GroupId;
          }
        }
        if (groupCommandStarted)
          str += " Interactive ";
      }
      return str;
    }

    /// <summary>
    /// Renumbers rows from position 1: non-group rows get 1, 2, 3… in order, groups get their own
    /// 1, 2, 3… sequence, and each layer's style and label overrides are renumbered from 1.
    /// </summary>
    public static void RefreshLayerIds(MapDefinition mapDef)
    {
      PropertyCollection<LayerDefinition> layers = mapDef.Layers;
      int nextLayerId = 1;
      int nextGroupId = 1;
      for (int index = 1; index < layers.Count; ++index)
      {
        LayerDefinition layerDefinition = layers[index];
        if (layerDefinition.Type == LayerType.Group)
        {
          int oldGroupId = layerDefinition.Id;
          int newGroupId = nextGroupId;
          ++nextGroupId;
          // When a group's id changes, later rows whose ParentGroup still holds the old id are
          // re-pointed. For example a group moving from id 3 to 2 updates its children from
          // ParentGroup 3 to 2; only rows after the group are checked.
          if (oldGroupId != newGroupId)
          {
            layerDefinition.Id = newGroupId;
            for (int childIndex = index + 1; childIndex < layers.Count; ++childIndex)
            {
              LayerDefinition childLayer = layers[childIndex];
              if (childLayer.ParentGroup == oldGroupId)
                childLayer.ParentGroup = newGroupId;
            }
          }
        }
        else
        {
          layerDefinition.Id = nextLayerId;
          ++nextLayerId;
          if (layerDefinition.StyleOverrides != null)
          {
            for (int overrideIndex = 0; overrideIndex < layerDefinition.StyleOverrides.Count; ++overrideIndex)
              layerDefinition.StyleOverrides[overrideIndex].Id = overrideIndex + 1;
          }
          if (layerDefinition.LabelOverrides != null)
          {
            for (int overrideIndex = 0; overrideIndex < layerDefinition.LabelOverrides.Count; ++overrideIndex)
              layerDefinition.LabelOverrides[overrideIndex].Id = overrideIndex + 1;
          }
        }
      }
    }

    /// <summary>
    /// FHandle is read directly as a native ImageStyles record, so the handle must point to a live
    /// record; the two flags are written as on or off.
    /// </summary>
    public static unsafe string GetAdjustImgStyleClauses(ImageStylesWrapper imgStyle)
    {
      ImageStyles* imageStylesPtr = (ImageStyles*) (void*) imgStyle.FHandle;
      return string.Format(" contrast {0} brightness {1} alpha {2} transparency {3} color {4} grayscale {5}", imageStylesPtr->contrast, imageStylesPtr->brightness, imageStylesPtr->alpha, imageStylesPtr->fTransparent != 0 ? "on" : "off", imageStylesPtr->transColor, imageStylesPtr->fGrayscale != 0 ? "on" : "off");
    }

    /// <summary>
    /// Same as the two-argument overload, but with the friendly name set afterwards.
    /// </summary>
    public static LayerDefinition CreateLayerDefinition(string tableAlias, string friendlyName, int destWin)
    {
      LayerDefinition layerDefinition = LcModelOps.CreateLayerDefinition(tableAlias, destWin);
      layerDefinition.FriendlyName.Value = friendlyName;
      return layerDefinition;
    }

    /// <summary>
    /// Builds the Override Add clause for one style override over the given zoom range; each
    /// property clause is written only when its matching IsSet flag is true, so unset properties
    /// are left to the default.
    /// </summary>
    public static string GetMBCommandForStyleOverride(LayerDefinition ld, double minZoom, double maxZoom)
    {
      string str = "";
      string mbString = str + " Override Add ";
      mbString += string.Format(" Zoom ({0},{1}) Units \"{2}\" ", InteropUtility.DoubleToMBString(minZoom, true), InteropUtility.DoubleToMBString(maxZoom, true), ld.DisplayProps.ZoomUnit.Value);
      mbString += " Enable ";
      // Enable follows the override's Visible value.
      mbString = !ld.Visible.Value ? mbString + "Off " : mbString + "On ";
      if (ld.DisplayProps.IsSetShowCentroids.Value)
      {
        string onOff = ld.DisplayProps.ShowCentroids.Value ? "On" : "Off";
        mbString += string.Format(" Centroids {0}", onOff);
      }
      if (ld.DisplayProps.IsSetShowNodes.Value)
      {
        string onOff = ld.DisplayProps.ShowNodes.Value ? "On" : "Off";
        mbString += string.Format(" Nodes {0}", onOff);
      }
      if (ld.DisplayProps.IsSetShowLineDirection.Value)
      {
        string onOff = ld.DisplayProps.ShowLineDirection.Value ? "On" : "Off";
        mbString += string.Format(" Arrows {0}", onOff);
      }
      if (ld.DisplayProps.IsSetAlpha.Value)
        mbString += string.Format(" Alpha {0}", ld.DisplayProps.TranslucencyFactor.Value);
      if (ld.DisplayProps.IsSetStyleOverride.Value)
        mbString += LcModelOps.GetMultipleStyleOverrideClauses(ld.DisplayProps, false);
      return mbString;
    }

    /// <summary>
    /// Uses the override's own stored zoom range; GetMBForOverrideSplit calls the ranged overload
    /// with a narrower range.
    /// </summary>
    public static string GetMBCommandForStyleOverride(LayerDefinition layerDef)
    {
      return LcModelOps.GetMBCommandForStyleOverride(layerDef, layerDef.DisplayProps.DisplayMinZoom.Value, layerDef.DisplayProps.DisplayMaxZoom.Value);
    }

    public static string GetMBCommandForLabelOverride(LayerDefinition layerDef)
    {
      return LcModelOps.GetMBCommandForLabelOverride(layerDef, layerDef.LabelProps.LabelMinZoom.Value, layerDef.LabelProps.LabelMaxZoom.Value);
    }

    /// <summary>
    /// Builds an Activate clause listing every hotlink definition, or Activate Remove All when
    /// there are none.
    /// </summary>
    public static string GetMBCommandForHotlinks(LcHotlinkPropsInfo hPropInfo)
    {
      string str = " Activate ";
      if (hPropInfo.Definitions.Count > 0)
      {
        using (IEnumerator<HotlinkDefinition> enumerator = hPropInfo.Definitions.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            HotlinkDefinition current = enumerator.Current;
            string expression = current.Expression.Value;
            // An empty expression is written as an empty quoted string so the Using clause still
            // has an operand.
            string mbString = string.Compare(expression, string.Empty) != 0 ? str + "Using " + expression + " On " : str + "Using \"\"" + " On ";
            // A Mode other than Labels, Objects or Selectable adds no On target.
            if (current.Mode.Value == HotlinkMode.Labels)
              mbString += "Labels ";
            else if (current.Mode.Value == HotlinkMode.Objects)
              mbString += "Objects ";
            else if (current.Mode.Value == HotlinkMode.Selectable)
              mbString += "Labels Objects ";
            if (current.Relative.Value)
              mbString += "Relative Path On ";
            else
              mbString += "Relative Path Off ";
            if (current.Enabled.Value)
              mbString += "Enable On ";
            else
              mbString += "Enable Off ";
            // An alias is written only when it is set and differs from resource string 2039.
            if (current.Alias.Value != null && string.Compare(current.Alias.Value, InteropUtility.GetResString(2039)) != 0)
              mbString = mbString + "Alias " + current.Alias.Value + " ";
            str = mbString + ",";
          }
        }
        // Every entry ends with a space and then a comma, so removing from one character before
        // the final comma drops both and leaves no trailing separator.
        int commaIndex = str.IndexOf(',', str.Length - 1);
        str = str.Remove(commaIndex - 1);
      }
      else
        str += "Remove All";
      return str;
    }

    /// <summary>
    /// Maps 0..8 onto the nine anchor names, for example 3 gives " Position Above Right"; values of
    /// 9 or more return null.
    /// </summary>
    public static string GetLabelPosCommand(int iLblPos)
    {
      string[] strArray = new string[9]{ "Center", "Above Left", "Above", "Above Right", "Left", "Right", "Below Left", "Below", "Below Right" };
      string str = " Position ";
      if (iLblPos < strArray.Length)
        return str + strArray[iLblPos];
      return null;
    }

    /// <summary>
    /// Emits only options whose property is Dirty, so untouched settings are left as they are.
    /// </summary>
    public static string GetMBForRegionLabelOptions(LcLabelPropsInfo lblPropsInfo)
    {
      string options = "";
      if (lblPropsInfo.AutoPosition.Dirty)
      {
        string onOff = lblPropsInfo.AutoPosition.Value ? " AutoPosition On " : " AutoPosition Off ";
        options += onOff;
      }
      if (lblPropsInfo.AutoSizes.Dirty)
      {
        // An AutoSizes value of 0 is written as Default instead of the number.
        options = options + " AutoSizes " + (lblPropsInfo.AutoSizes.Value == 0 ? "Default" : lblPropsInfo.AutoSizes.Value) + " ";
      }
      if (lblPropsInfo.AutoSizeStep.Dirty)
        options = options + " AutoSizeStep " + lblPropsInfo.AutoSizeStep.Value + " ";
      if (lblPropsInfo.SuppressIfNoFit.Dirty)
      {
        string onOff = lblPropsInfo.SuppressIfNoFit.Value ? "On " : "Off ";
        options = options + " SuppressIfNoFit " + onOff;
      }
      if (lblPropsInfo.AllowCallouts.Dirty)
      {
        string onOff = lblPropsInfo.AllowCallouts.Value ? "On " : "Off ";
        options = options + " AutoCallout " + onOff;
      }
      return options;
    }

    /// <summary>
    /// Returns an empty string for an empty name so callers can append the result unconditionally;
    /// use GetMBForLayerFriendlyNameDefault to reset a name explicitly.
    /// </summary>
    public static string GetMBForLayerFriendlyName(LayerDefinition ld)
    {
      string str = "";
      if (ld.FriendlyName.Value.Length > 0)
        str = string.Format(" FriendlyName \"{0}\"", ld.FriendlyName.Value.Replace("\"", "\"\""));
      return str;
    }

    public static string GetMBForLayerFriendlyNameDefault()
    {
      return string.Format(" FriendlyName Default", new object[0]);
    }

    /// <summary>
    /// Finds the row an ItemId refers to: a group by GroupId, a layer by LayerId, or one of a
    /// layer's style or label overrides by OverrideId. It returns null when the map or row is not
    /// in the model.
    /// </summary>
    public static unsafe LayerDefinition GetLayerDefinition(LcViewInfo viewInfo, ItemId itemId)
    {
      MapDefinition mapDefinition = LcModelOps.GetMapDefinition(viewInfo, (int) itemId.MapId.ToPointer());
      if (mapDefinition != null)
      {
        for (int index = 0; index < mapDefinition.Layers.Count; ++index)
        {
          LayerDefinition layer = mapDefinition.Layers[index];
          if (itemId.IsGroup && layer.Type == LayerType.Group && layer.Id == itemId.GroupId)
            return layer;
          if (!itemId.IsGroup && layer.Type != LayerType.Group && !itemId.IsOverride && layer.Id == itemId.LayerId)
            return layer;
          if (!itemId.IsGroup && layer.Type != LayerType.Group && (itemId.IsOverride && !itemId.IsLabelOverride) && layer.Id == itemId.LayerId)
            return LcModelOps.GetStyleOverrideDefinition(layer, itemId.OverrideId);
          if (!itemId.IsGroup && layer.Type != LayerType.Group && (itemId.IsOverride && itemId.IsLabelOverride) && layer.Id == itemId.LayerId)
            return LcModelOps.GetLabelOverrideDefinition(layer, itemId.OverrideId);
        }
      }
      return null;
    }

    /// <summary>
    /// With bUngroupAll the All keyword is added to the Ungroup clause; otherwise only the named
    /// group is ungrouped.
    /// </summary>
    public static string GetMBForUngroup(int mapId, int groupId, [MarshalAs(UnmanagedType.U1)] bool bUngroupAll)
    {
      string str = string.Format(" Set Map Window {0} GroupLayer {1} Ungroup ", InteropUtility.MapBasicWindowIDFromWindow(mapId), groupId);
      if (bUngroupAll)
        str += "All ";
      return str;
    }

    /// <summary>
    /// Returns a 1-based insertion index measured in layer ids: Id + 1 for a layer, or for a group
    /// the id after the last layer above it. It returns -1 when either argument is null or they
    /// belong to different maps.
    /// </summary>
    public static int GetLayerIndex(MapDefinition mapDef, LayerDefinition layerDef, int relativePosition)
    {
      if (mapDef != null && layerDef != null && mapDef.Id == layerDef.MapId)
      {
        if (layerDef.Type == LayerType.Group)
        {
          int lastLayerId = -1;
          int layerIndex = -1;
          int index;
          for (index = 0; index < mapDef.Layers.Count; ++index)
          {
            LayerDefinition layerDefinition = mapDef.Layers[index];
            if (layerDefinition.Type != LayerType.Group)
              lastLayerId = layerDefinition.Id;
            else if (layerDefinition.Id == layerDef.Id)
            {
              layerIndex = lastLayerId + 1;
              break;
            }
          }
          // For a collapsed group with a positive relativePosition, the index moves past the
          // group's contents. Example: A(1), G, B(2) and C(3) in G, D(4) at top level. Initially
          // the index is 2; B gives 3, C gives 4, then D, outside G, gives 4 and stops.
          if (relativePosition > 0 && !layerDef.IsExpanded)
          {
            bool leftGroup = false;
            for (int nextIndex = index + 1; nextIndex < mapDef.Layers.Count; ++nextIndex)
            {
              LayerDefinition layerDefinition = mapDef.Layers[nextIndex];
              // leftGroup only flips to true, never back, once a row's ParentGroup is not greater
              // than the group's own ParentGroup.
              leftGroup = layerDefinition.ParentGroup > layerDef.ParentGroup ? leftGroup : true;
              if (layerDefinition.Type != LayerType.Group)
              {
                if (leftGroup)
                {
                  layerIndex = layerDefinition.Id;
                  break;
                }
                layerIndex = layerDefinition.Id + 1;
              }
            }
          }
          return layerIndex;
        }
        return layerDef.Id + 1;
      }
      return -1;
    }

    /// <summary>
    /// Window ids that InteropUtility.IsValidDocumentWindowId rejects return null without
    /// searching.
    /// </summary>
    public static unsafe MapDefinition GetMapDefinition(LcViewInfo viewInfo, int MapId)
    {
      if (InteropUtility.IsValidDocumentWindowId(MapId))
      {
        for (int index = 0; index < viewInfo.Maps.Count; ++index)
        {
          if (viewInfo.Maps[index].Id == new UIntPtr((uint) MapId))
            return viewInfo.Maps[index];
        }
      }
      return null;
    }

    /// <summary>
    /// Only Teltatro layers are handled. A visible override other than the one active at the current
    /// zoom is marked ZoomLayerHidden. An invisible override is never marked.
    /// </summary>
    public static void RefreshOverridesZoomLayering(LayerDefinition layerDef)
    {
      if (layerDef.Type != LayerType.Teltatro)
        return;
      if (layerDef.StyleOverrides != null)
      {
        // Called with true for the style list here and with false for the label list below.
        int activeStyleOverrideId = LcModelOps.GetActiveOverrideId(layerDef, true);
        for (int index = 0; index < layerDef.StyleOverrides.Count; ++index)
        {
          LayerDefinition styleOverride = layerDef.StyleOverrides[index];
          styleOverride.ZoomLayerHidden = styleOverride.Id != activeStyleOverrideId && styleOverride.Visible.Value;
        }
      }
      if (layerDef.LabelOverrides == null)
        return;
      int activeLabelOverrideId = LcModelOps.GetActiveOverrideId(layerDef, false);
      for (int index = 0; index < layerDef.LabelOverrides.Count; ++index)
      {
        LayerDefinition labelOverride = layerDef.LabelOverrides[index];
        labelOverride.ZoomLayerHidden = labelOverride.Id != activeLabelOverrideId && labelOverride.Visible.Value;
      }
    }

    /// <summary>
    /// Bubble, graph and unknown themes form one class; the move helpers only let such a theme swap
    /// with another of the same class.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsModifierTheme(LayerDefinition layerDef)
    {
      if (layerDef.Type == LayerType.Theme && layerDef.ThemeDefinition != null && (layerDef.ThemeDefinition.Type == ThemeType.Bubble || layerDef.ThemeDefinition.Type == ThemeType.Graph || layerDef.ThemeDefinition.Type == ThemeType.Unknown))
        return true;
      return false;
    }

    /// <summary>
    /// Graduated, range and ranged themes form a second class for the move helpers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsObjectTheme(LayerDefinition layerDef)
    {
      if (layerDef.Type == LayerType.Theme && layerDef.ThemeDefinition != null && (layerDef.ThemeDefinition.Type == ThemeType.Graduated || layerDef.ThemeDefinition.Type == ThemeType.Range || layerDef.ThemeDefinition.Type == ThemeType.Ranged))
        return true;
      return false;
    }

    /// <summary>
    /// Dot themes form a class of their own for the move helpers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsDotTheme(LayerDefinition layerDef)
    {
      if (layerDef.Type == LayerType.Theme && layerDef.ThemeDefinition != null && layerDef.ThemeDefinition.Type == ThemeType.Dot)
        return true;
      return false;
    }

    /// <summary>
    /// Returns true when a selected theme's base layer, the first non-theme row below it, is not
    /// also selected; checking stops at the first such theme.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool OrphanedThemesSelected(LcViewInfo viewInfo, List<ItemId> itemIdList)
    {
      bool orphaned = false;
      for (int index = 0; index < itemIdList.Count && !orphaned; ++index)
      {
        ItemId itemId = itemIdList[index];
        LayerDefinition themeLayer = LcModelOps.GetLayerDefinition(viewInfo, itemId);
        if (themeLayer != null && themeLayer.Type == LayerType.Theme)
        {
          MapDefinition mapDefinition = LcModelOps.GetMapDefinition(viewInfo, (int) themeLayer.MapId.ToPointer());
          if (mapDefinition != null)
          {
            bool themeFound = false;
            LayerDefinition baseLayer = null;
            // Themes sit above their base layer, so the scan looks for the theme's row and then
            // takes the next non-theme row after it.
            for (int layerIndex = 1; layerIndex < mapDefinition.Layers.Count; ++layerIndex)
            {
              if (!themeFound)
              {
                if (mapDefinition.Layers[layerIndex] == themeLayer)
                  themeFound = true;
              }
              else if (mapDefinition.Layers[layerIndex].Type != LayerType.Theme)
              {
                baseLayer = mapDefinition.Layers[layerIndex];
                break;
              }
            }
            if (baseLayer != null)
            {
              bool baseLayerSelected = false;
              for (int selIndex = 0; selIndex < itemIdList.Count; ++selIndex)
              {
                ItemId selectedItem = itemIdList[selIndex];
                // The base layer is matched by map and LayerId only, without checking the group or
                // override flags.
                if (selectedItem.MapId == baseLayer.MapId && selectedItem.LayerId == baseLayer.Id)
                {
                  baseLayerSelected = true;
                  break;
                }
              }
              if (!baseLayerSelected)
                orphaned = true;
            }
          }
        }
      }
      return orphaned;
    }

    /// <summary>
    /// Walks up the ParentGroup chain and returns true as soon as any ancestor group is in the
    /// selection; a top-level layer returns false at once.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsLayerInASelectedGroup(LcViewInfo viewInfo, LayerDefinition lyrDef, List<ItemId> selCol)
    {
      while (lyrDef.ParentGroup != 0)
      {
        LayerDefinition groupDefinition = LcModelOps.GetLayerDefinition(viewInfo, new ItemId(lyrDef.MapId, 0, lyrDef.ParentGroup));
        for (int index = 0; index < selCol.Count; ++index)
        {
          ItemId itemId = selCol[index];
          if (itemId.IsGroup && itemId.GroupId == groupDefinition.Id && itemId.MapId == groupDefinition.MapId)
            return true;
        }
        // Each step moves to the parent group's row, so the loop ends when a group with
        // ParentGroup 0 is reached.
        lyrDef = groupDefinition;
      }
      return false;
    }

    /// <summary>
    /// Returns true if some row that is not raster, group or theme is neither selected directly nor
    /// inside a selected group; rows are checked from position 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool MapHasUnselectedMajorLayer(LcViewInfo viewInfo, MapDefinition mapDef, List<ItemId> selCol)
    {
      for (int layerIndex = 0; layerIndex < mapDef.Layers.Count; ++layerIndex)
      {
        LayerDefinition layer = mapDef.Layers[layerIndex];
        if (layer.Type != LayerType.Raster && layer.Type != LayerType.Group && layer.Type != LayerType.Theme)
        {
          bool isSelected = false;
          for (int selIndex = 0; selIndex < selCol.Count; ++selIndex)
          {
            ItemId itemId = selCol[selIndex];
            if (!itemId.IsMap && itemId.LayerId == layer.Id && itemId.MapId == layer.MapId && !itemId.IsOverride)
            {
              isSelected = true;
              break;
            }
          }
          if (!isSelected && !LcModelOps.IsLayerInASelectedGroup(viewInfo, layer, selCol))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the row that the selection would swap with when moved down, or null when a move down
    /// is not possible. The selection must be on one map and hold no overrides, and the last
    /// selected item is used.
    /// </summary>
    public static unsafe LayerDefinition GetLayerDefForMoveDown(LcViewInfo viewInfo, List<ItemId> itemIdList)
    {
      if (itemIdList == null || itemIdList.Count == 0)
        return null;
      uint firstMapId = uint.MaxValue;
      for (int index = 0; index < itemIdList.Count; ++index)
      {
        ItemId itemId = itemIdList[index];
        if (itemId.IsOverride)
          return null;
        if (index == 0)
          firstMapId = (uint) itemId.MapId;
        else if ((UIntPtr) firstMapId != itemId.MapId)
          return null;
      }
      LayerDefinition layerDefinition = LcModelOps.GetLayerDefinition(viewInfo, itemIdList[itemIdList.Count - 1]);
      if (layerDefinition == null)
        return null;
      bool isModifierTheme = false;
      bool isObjectTheme = false;
      bool isDotTheme = false;
      // Theme-class restrictions apply only to a single selected item; a multi-item selection
      // moves like ordinary layers.
      if (itemIdList.Count == 1)
      {
        isModifierTheme = LcModelOps.IsModifierTheme(layerDefinition);
        isObjectTheme = LcModelOps.IsObjectTheme(layerDefinition);
        isDotTheme = LcModelOps.IsDotTheme(layerDefinition);
      }
      MapDefinition mapDefinition = LcModelOps.GetMapDefinition(viewInfo, (int) layerDefinition.MapId.ToPointer());
      if (mapDefinition != null)
      {
        int foundIndex = -1;
        for (int index = 1; index < mapDefinition.Layers.Count; ++index)
        {
          if (foundIndex == -1)
          {
            if (mapDefinition.Layers[index] == layerDefinition)
              foundIndex = index;
          }
          else
          {
            LayerDefinition nextLayer = mapDefinition.Layers[index];
            if (isModifierTheme)
              return LcModelOps.IsModifierTheme(nextLayer) ? nextLayer : null;
            if (isObjectTheme)
              return LcModelOps.IsObjectTheme(nextLayer) ? nextLayer : null;
            if (isDotTheme)
              return LcModelOps.IsDotTheme(nextLayer) ? nextLayer : null;
            // Otherwise the first later non-theme row is the target; when moving a group, it must
            // also have a ParentGroup no greater than the group's, so rows inside the group are
            // skipped.
            if (nextLayer.Type != LayerType.Theme && (layerDefinition.Type != LayerType.Group || nextLayer.ParentGroup <= layerDefinition.ParentGroup))
              return nextLayer;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Mirror of GetLayerDefForMoveDown: uses the first selected item and scans toward position 1.
    /// </summary>
    public static unsafe LayerDefinition GetLayerDefForMoveUp(LcViewInfo viewInfo, List<ItemId> itemIdList)
    {
      if (itemIdList == null || itemIdList.Count == 0)
        return null;
      uint firstMapId = uint.MaxValue;
      for (int index = 0; index < itemIdList.Count; ++index)
      {
        ItemId itemId = itemIdList[index];
        if (itemId.IsOverride)
          return null;
        if (index == 0)
          firstMapId = (uint) itemId.MapId;
        else if ((UIntPtr) firstMapId != itemId.MapId)
          return null;
      }
      LayerDefinition layerDefinition = LcModelOps.GetLayerDefinition(viewInfo, itemIdList[0]);
      if (layerDefinition == null)
        return null;
      bool isModifierTheme = false;
      bool isObjectTheme = false;
      bool isDotTheme = false;
      if (itemIdList.Count == 1)
      {
        isDotTheme = LcModelOps.IsDotTheme(layerDefinition);
        isModifierTheme = LcModelOps.IsModifierTheme(layerDefinition);
        isObjectTheme = LcModelOps.IsObjectTheme(layerDefinition);
      }
      MapDefinition mapDefinition = LcModelOps.GetMapDefinition(viewInfo, (int) layerDefinition.MapId.ToPointer());
      if (mapDefinition != null)
      {
        int foundIndex = -1;
        bool passedMajorLayer = false;
        for (int index = mapDefinition.Layers.Count - 1; index > 0; --index)
        {
          if (foundIndex == -1)
          {
            if (mapDefinition.Layers[index] == layerDefinition)
            {
              foundIndex = index;
              // A row already at position 1 has nothing above it, so the result is null.
              if (index == 1)
                break;
            }
          }
          else
          {
            LayerDefinition previousLayer = mapDefinition.Layers[index];
            if (isModifierTheme)
              return LcModelOps.IsModifierTheme(previousLayer) ? previousLayer : null;
            if (isObjectTheme)
              return LcModelOps.IsObjectTheme(previousLayer) ? previousLayer : null;
            if (isDotTheme)
              return LcModelOps.IsDotTheme(previousLayer) ? previousLayer : null;
            // Themes directly above the selection are passed over until a non-theme row is seen.
            // After that, the target is the top of that row's theme stack. For [meta, T1 theme, B,
            // X], moving X up returns T1, not B.
            if (previousLayer.Type != LayerType.Theme)
              passedMajorLayer = true;
            else if (!passedMajorLayer)
              continue;
            if (index <= 1 || mapDefinition.Layers[index - 1].Type != LayerType.Theme)
              return previousLayer;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// For each selected non-override layer of type Teltatro, also selects the unbroken run of
    /// theme rows with ids just below it, stopping at the first id that is missing or not a theme.
    /// </summary>
    public static unsafe void ExtendSelectionToIncludeThemes(ILcView lcView, LcViewInfo viewInfo)
    {
      List<ItemId> selectionCollection = lcView.SelectionCollection;
      for (int index = 0; index < selectionCollection.Count; ++index)
      {
        ItemId itemId = selectionCollection[index];
        if (!itemId.IsMap && itemId.LayerId > 0 && !itemId.IsOverride)
        {
          MapDefinition mapDefinition = LcModelOps.GetMapDefinition(viewInfo, (int) itemId.MapId.ToPointer());
          LayerDefinition layerDefinition = LcModelOps.GetLayerDefinition(viewInfo, itemId);
          if (layerDefinition != null && mapDefinition != null && layerDefinition.Type == LayerType.Teltatro)
          {
            for (int layerId = layerDefinition.Id - 1; layerId > 0; --layerId)
            {
              LayerDefinition themeLayer = LcModelOps.GetLayerDefinition(viewInfo, new ItemId(itemId.MapId, layerId, 0));
              if (themeLayer == null || themeLayer.Type != LayerType.Theme)
                break;
              lcView.LcLayerContainer.SelectItem(mapDefinition, layerId, 0, false, false, false);
            }
          }
        }
      }
    }

    public static void UpdateUpDownButtons(ILcView lcView, LcViewInfo viewInfo, List<ItemId> itemIdList)
    {
      // Both buttons are disabled when several items are selected and one of them is a theme left
      // without its base layer; otherwise each button is enabled if its target row exists.
      if (itemIdList.Count > 1 && LcModelOps.OrphanedThemesSelected(viewInfo, itemIdList))
      {
        lcView.IsMoveUpEnabled = false;
        lcView.IsMoveDownEnabled = false;
      }
      else
      {
        lcView.IsMoveUpEnabled = LcModelOps.GetLayerDefForMoveUp(viewInfo, itemIdList) != null;
        lcView.IsMoveDownEnabled = LcModelOps.GetLayerDefForMoveDown(viewInfo, itemIdList) != null;
      }
    }

    /// <summary>
    /// Queues removal commands for every map the selection touches and renumbers that map's model
    /// ids. It then refreshes the list (modal) or pushes the changes to the maps and resets the
    /// model. When exactly one map changed, it selects a neighbouring row.
    /// </summary>
    public static unsafe void LayerRemoveUpdate(ILcView lcView, LcViewInfo viewInfo, List<ItemId> itemIdList, [MarshalAs(UnmanagedType.U1)] bool bModal, [MarshalAs(UnmanagedType.U1)] bool bFreezeMap)
    {
      int changedMapCount = 0;
      UIntPtr changedMapId = UIntPtr.Zero;
      for (int index = 0; index < viewInfo.Maps.Count; ++index)
      {
        MapDefinition mapDefinition = viewInfo.Maps[index];
        UIntPtr id = mapDefinition.Id;
        string mbForRemove = LcModelOps.GetMBForRemove((int) id.ToPointer(), itemIdList);
        if (mbForRemove != null)
        {
          // Commands are appended, not run, so a modal session can collect several edits before
          // they are applied.
          mapDefinition.PendingMBStatements = mapDefinition.PendingMBStatements + mbForRemove;
          ++changedMapCount;
          changedMapId = mapDefinition.Id;
          LcModelOps.RefreshLayerIds(mapDefinition);
        }
      }
      if (bModal)
        lcView.UpdateList();
      else if (viewInfo != null)
      {
        if (bFreezeMap)
          LcModelOps.FreezeMap(viewInfo, true);
        LcModelOps.UpdateMaps(viewInfo);
        viewInfo.Reset();
      }
      if (changedMapCount != 1)
        return;
      // The smallest removed layer id on the changed map becomes the row to select next.
      int lowestLayerId = 0;
      for (int index = 0; index < itemIdList.Count; ++index)
      {
        ItemId itemId = itemIdList[index];
        if (itemId.MapId == changedMapId && itemId.LayerId > 0 && (lowestLayerId == 0 || itemId.LayerId < lowestLayerId))
          lowestLayerId = itemId.LayerId;
      }
      if (lowestLayerId <= 0)
        return;
      MapDefinition changedMap = LcModelOps.GetMapDefinition(viewInfo, (int) changedMapId.ToPointer());
      if (changedMap == null)
        return;
      // The id is clamped to the last position; for example removing id 5 when the list now has 5
      // entries selects id 4.
      if (changedMap.Layers.Count <= lowestLayerId)
        lowestLayerId = changedMap.Layers.Count - 1;
      if (bModal)
      {
        LayerDefinition layerDefinition = LcModelOps.GetLayerDefinition(viewInfo, new ItemId(changedMapId, lowestLayerId, 0));
        if (layerDefinition == null)
          return;
        // The modal path passes the row's parent group to SelectItem, while the non-modal path
        // passes 0.
        lcView.LcLayerContainer.SelectItem(changedMap, lowestLayerId, layerDefinition.ParentGroup, true, true, false);
      }
      else
        lcView.LcLayerContainer.SelectItem(changedMap, lowestLayerId, 0, true, true, false);
    }

    /// <summary>
    /// Applies the same Redraw setting, Suspended or On, to every map in viewInfo.
    /// </summary>
    public static unsafe void FreezeMap(LcViewInfo viewInfo, [MarshalAs(UnmanagedType.U1)] bool bFreezeMap)
    {
      string format = "Set Map Window {0} Redraw ";
      string str = !bFreezeMap ? format + "On" : format + "Suspended";
      for (int index = 0; index < viewInfo.Maps.Count; ++index)
        InteropUtility.RunMapBasicCommand(string.Format(str, InteropUtility.MapBasicWindowIDFromWindow((int)viewInfo.Maps[index].Id.ToPointer())), false, false);
    }

    /// <summary>
    /// Returns false without doing anything when viewInfo is null; otherwise it always returns
    /// true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ApplyChanges(LcViewInfo viewInfo, [MarshalAs(UnmanagedType.U1)] bool bFreezeMap)
    {
      if (viewInfo != null)
      {
        if (bFreezeMap)
          LcModelOps.FreezeMap(viewInfo, true);
        LcModelOps.UpdateMaps(viewInfo);
        viewInfo.Reset();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Builds a command adding a new override that covers the lower half of the given override's
    /// zoom range. For example, min 0 and max 10 give an override for 0 to 5. It returns an empty
    /// list when overrideDefinition is null and at most one command otherwise.
    /// </summary>
    public static unsafe List<string> GetMBForOverrideSplit(ItemId item, int overrideId, LayerDefinition overrideDefinition, [MarshalAs(UnmanagedType.U1)] bool carryProperties)
    {
      List<string> list = new List<string>();
      if (overrideDefinition != null)
      {
        string overrideKind = "Style";
        double minZoom;
        double maxZoom;
        string zoomUnit;
        // Any type other than StyleOverride is treated as a label override and reads its range
        // from LabelProps.
        if (overrideDefinition.Type == LayerType.StyleOverride)
        {
          LcDisplayPropsInfo displayProps = overrideDefinition.DisplayProps;
          minZoom = displayProps.DisplayMinZoom.Value;
          maxZoom = displayProps.DisplayMaxZoom.Value;
          zoomUnit = displayProps.ZoomUnit.Value;
        }
        else
        {
          overrideKind = "Label";
          LcLabelPropsInfo labelProps = overrideDefinition.LabelProps;
          minZoom = labelProps.LabelMinZoom.Value;
          maxZoom = labelProps.LabelMaxZoom.Value;
          zoomUnit = labelProps.ZoomUnit.Value;
        }
        double midZoom = (maxZoom - minZoom) * 0.5 + minZoom;
        string command = "Set Map Window";
        command = command + string.Format(" {0} Layer {1} {2} ", InteropUtility.MapBasicWindowIDFromWindow((int)item.MapId.ToPointer()), item.LayerId, overrideKind);
        // With carryProperties the new override copies the source's settings through the full
        // override builders; without it, only the zoom range and units are written.
        if (carryProperties)
        {
          command = overrideDefinition.Type != LayerType.StyleOverride ? command + LcModelOps.GetMBCommandForLabelOverride(overrideDefinition, minZoom, midZoom) : command + LcModelOps.GetMBCommandForStyleOverride(overrideDefinition, minZoom, midZoom);
        }
        else
        {
          string minZoomString = InteropUtility.DoubleToMBString(minZoom, true);
          string midZoomString = InteropUtility.DoubleToMBString(midZoom, true);
          command = command + string.Format(" Override Add Zoom({0}, {1}) Units \"{2}\"", minZoomString, midZoomString, zoomUnit);
        }
        list.Add(command);
      }
      return list;
    }

    /// <summary>
    /// Emits every label override in the list before any style override, whatever order the list
    /// has; items that are not overrides are ignored.
    /// </summary>
    public static unsafe string GetMBForOverrideCopy(List<ItemId> itemIdList, int mapId, int layerId)
    {
      string empty = "";
      string styleOverrides;
      string labelOverrides = styleOverrides = empty;
      for (int index = 0; index < itemIdList.Count; ++index)
      {
        ItemId itemId = itemIdList[index];
        if (itemId.IsLabelOverride)
          labelOverrides = labelOverrides + " Label Override Add Using Window " + InteropUtility.MapBasicWindowIDFromWindow((int) itemId.MapId.ToPointer()) + " Layer " + itemId.LayerId + " Override " + itemId.OverrideId + " ";
        else if (itemId.IsOverride)
          styleOverrides = styleOverrides + " Style Override Add Using Window " + InteropUtility.MapBasicWindowIDFromWindow((int) itemId.MapId.ToPointer()) + " Layer " + itemId.LayerId + " Override " + itemId.OverrideId + " ";
      }
      // If nothing in the list is an override, the result is just the Set Map Window ... Layer
      // prefix with no clauses.
      return " Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(mapId) + " Layer " + layerId + labelOverrides + styleOverrides;
    }

    public static unsafe void RefreshStyleSamplesForLayers(LayerDefinitionList layerDefList, [MarshalAs(UnmanagedType.U1)] bool bSkipObjectFetch)
    {
      for (int index = 0; index < layerDefList.Count; ++index)
      {
        LayerDefinition layerDefinition = layerDefList[index];
        int viewLayerIndex = layerDefinition.Id;
        // Override rows have no native view layer of their own, so the handle is looked up through
        // the owning layer's ParentLayer.
        if (layerDefinition.Type == LayerType.LabelOverride || layerDefinition.Type == LayerType.StyleOverride)
          viewLayerIndex = layerDefinition.ParentLayer;
        int mapId = (int) layerDefinition.MapId.ToPointer();
        uint viewLayerHandle = InteropUtility.GetViewLayerHandle(mapId, viewLayerIndex);
        LcModelOps.RefreshStyleSamplesForLayer(viewLayerHandle, layerDefinition, bSkipObjectFetch);
      }
    }

    /// <summary>
    /// A null layer is ignored.
    /// </summary>
    public static void FreeStyleSamplesForLayer(LayerDefinition layerDef)
    {
      if (layerDef == null)
        return;
      LcModelOps.FreeStyleSamples(layerDef.DisplayProps);
    }

    public static void FreeStyleSamplesForLayers(LayerDefinitionList layerDefList)
    {
      for (int index = 0; index < layerDefList.Count; ++index)
      {
        LayerDefinition layerDefinition = layerDefList[index];
        if (layerDefinition != null)
          LcModelOps.FreeStyleSamples(layerDefinition.DisplayProps);
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool GetMapSelectableLabels(int MapId)
    {
      return NativeMethods.ViewLabelSelectionEnabled(MapId) != 0;
    }

    /// <summary>
    /// Rebuilds layerList from the native view document: position 0 takes the metadata-table
    /// definition when there is one, and then AddViewLayers appends the view's layers.
    /// </summary>
    public static unsafe void UpdateLayerList(VIEW_DOC* pViewDoc, PropertyCollection<LayerDefinition> layerList, MapDefinition mapDef)
    {
      layerList.Clear();
      LayerDefinition layerDefinition = LcModelOps.GetLayerDefinition((uint) pViewDoc->MetadataTable, 0);
      if (layerDefinition != null)
      {
        if (mapDef != null)
        {
          layerDefinition.mapDef = mapDef;
          layerDefinition.MapId = mapDef.Id;
        }
        layerList.Add(layerDefinition);
      }
      LayerList* viewLayers = pViewDoc->ViewLayers;
      // The shared static id counters are reset so that AddViewLayers numbers layers and groups
      // from the start for each rebuild.
      NativeMethods.CurrentLayerId = 0;
      NativeMethods.CurrentGroupId = 0;
      NativeMethods.AddViewLayers(layerList, mapDef, viewLayers, 0);
    }

    /// <summary>
    /// Disposes each of the three cached sample images and clears the reference, so the next
    /// refresh builds new ones.
    /// </summary>
    private static void FreeStyleSamples(LcDisplayPropsInfo displayProps)
    {
      if (displayProps.RegionAndLabelSample != null)
      {
        System.IDisposable regionSample = displayProps.RegionAndLabelSample;
        if (regionSample != null)
          regionSample.Dispose();
        displayProps.RegionAndLabelSample = null;
      }
      if (displayProps.LineAndLabelSample != null)
      {
        System.IDisposable lineSample = displayProps.LineAndLabelSample;
        if (lineSample != null)
          lineSample.Dispose();
        displayProps.LineAndLabelSample = null;
      }
      if (displayProps.SymbolAndLabelSample == null)
        return;
      System.IDisposable symbolSample = displayProps.SymbolAndLabelSample;
      if (symbolSample != null)
        symbolSample.Dispose();
      displayProps.SymbolAndLabelSample = null;
    }

    /// <summary>
    /// Collects the FHandle of each tool setting as a uint, in list order; an empty list gives an
    /// empty result.
    /// </summary>
    private static List<uint> GetToolSettingHandles(LcDisplayPropsInfo displayProps)
    {
      int count = displayProps.ToolSettingsList.Count;
      List<uint> list = new List<uint>();
      if (0 < count)
      {
        for (int index = 0; index < count; ++index)
        {
          uint handle = (uint) displayProps.ToolSettingsList[index].FHandle;
          list.Add(handle);
        }
      }
      return list;
    }

    /// <summary>
    /// Style overrides are read before label overrides.
    /// </summary>
    private static void GetOverrideInfo(uint hViewLayer, LayerDefinition layerDef)
    {
      LcModelOps.GetStyleOverrideInfo(hViewLayer, layerDef);
      LcModelOps.GetLabelOverrideInfo(hViewLayer, layerDef);
    }

    /// <summary>
    /// Sets HasRegionObj, HasLineObj, HasPointObj and HasMiscObj from the object counts of the
    /// layer's table. Filtered, raster, WMS, tile server and grid layers return early, before the
    /// flags are cleared, so they keep their earlier values.
    /// </summary>
    private static unsafe void GetObjectFlags(VIEWLAYER* pViewLayer, LcDisplayPropsInfo displayPropsInfo)
    {
      uint tableId = NativeMethods.ViewTable2(pViewLayer);
      short isImageLayer;
      if (NativeMethods.filter_viewlayer_raster(pViewLayer) == 0 && NativeMethods.filter_viewlayer_WMS(pViewLayer) == 0 && NativeMethods.filter_viewlayer_tileserver(pViewLayer) == 0)
        isImageLayer = 0;
      else
        isImageLayer = 1;
      short isGridLayer = NativeMethods.filter_viewlayer_grid(pViewLayer);
      if (pViewLayer->FiltType != 0 || isImageLayer != 0 || isGridLayer != 0)
        return;
      // When FetchFlag is set, SeamlessSheetUse is called on the table before its base table is
      // read.
      if (pViewLayer->FetchFlag != 0)
        NativeMethods.SeamlessSheetUse(tableId, 0);
      basetable* basetablePtr = NativeMethods.GraphicBaseTable(tableId);
      displayPropsInfo.HasRegionObj = false;
      displayPropsInfo.HasLineObj = false;
      displayPropsInfo.HasPointObj = false;
      displayPropsInfo.HasMiscObj = false;
      // A nonzero value read at a fixed offset of the base table gives a second set of object
      // counts; a flag is set when either that set or the base set reports objects of that kind.
      uint editInfo = *(uint*) ((byte*) basetablePtr + 1300);
      if (editInfo != 0U)
      {
        DBLAYER* editLayer = (DBLAYER*) (editInfo + 168U);
        if (NativeMethods.DBL_GetNumAreaObjects(editLayer) != 0)
          displayPropsInfo.HasRegionObj = true;
        if (NativeMethods.DBL_GetNumLineObjects(editLayer) != 0)
          displayPropsInfo.HasLineObj = true;
        if (NativeMethods.DBL_GetNumPointObjects(editLayer) != 0)
          displayPropsInfo.HasPointObj = true;
        if (NativeMethods.DBL_GetNumMiscObjects(editLayer) != 0)
          displayPropsInfo.HasMiscObj = true;
      }
      DBLAYER* baseLayer = (DBLAYER*) ((byte*) basetablePtr + 160);
      if (NativeMethods.DBL_GetNumAreaObjects(baseLayer) != 0)
        displayPropsInfo.HasRegionObj = true;
      if (NativeMethods.DBL_GetNumLineObjects(baseLayer) != 0)
        displayPropsInfo.HasLineObj = true;
      if (NativeMethods.DBL_GetNumPointObjects(baseLayer) != 0)
        displayPropsInfo.HasPointObj = true;
      if (NativeMethods.DBL_GetNumMiscObjects(baseLayer) == 0)
        return;
      displayPropsInfo.HasMiscObj = true;
    }

    /// <summary>
    /// Copies bits 11 and 12 of StatisticsComputed into IsModified and IsLegendModified; for
    /// example a value with only bit 12 set gives false and true.
    /// </summary>
    private static unsafe void GetThemeInfo(VIEWLAYER* pViewLayer, LayerDefinition layerDef)
    {
      if (layerDef.ThemeDefinition == null)
        return;
      layerDef.ThemeDefinition.IsModified.Value = Convert.ToBoolean(pViewLayer->StatisticsComputed >> 11 & 1);
      layerDef.ThemeDefinition.IsLegendModified.Value = Convert.ToBoolean(pViewLayer->StatisticsComputed >> 12 & 1);
    }

    /// <summary>
    /// Linear search by override id; null when the layer or its style list is null, or when no
    /// override matches.
    /// </summary>
    private static LayerDefinition GetStyleOverrideDefinition(LayerDefinition layerDef, int id)
    {
      if (layerDef != null && layerDef.StyleOverrides != null)
      {
        for (int index = 0; index < layerDef.StyleOverrides.Count; ++index)
        {
          LayerDefinition styleOverride = layerDef.StyleOverrides[index];
          if (styleOverride.Id == id)
            return styleOverride;
        }
      }
      return null;
    }

    private static LayerDefinition GetLabelOverrideDefinition(LayerDefinition layerDef, int id)
    {
      if (layerDef != null && layerDef.LabelOverrides != null)
      {
        for (int index = 0; index < layerDef.LabelOverrides.Count; ++index)
        {
          LayerDefinition labelOverride = layerDef.LabelOverrides[index];
          if (labelOverride.Id == id)
            return labelOverride;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns true only when auto-labelling is on and MILabelDisplayLabels reports no labels at
    /// the rounded zoom read from the label definition. It returns false when the layer has no
    /// table or no label definition.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static unsafe bool GetZoomLabelsHidden(VIEWLAYER* pViewLayer, [MarshalAs(UnmanagedType.U1)] bool bAutolabel)
    {
      bool hidden = false;
      uint tableDef = (uint) pViewLayer->TableDef;
      if (tableDef != 0U)
      {
        uint labelDef = pViewLayer->LabelDef;
        if (labelDef != 0U)
        {
          UNIT_INFO* unitInfo = (UNIT_INFO*) (labelDef + 1056U);
          double zoom = NativeMethods.ViewRoundDouble(*(double*) (labelDef + 1288U), unitInfo);
          short displayLabels = NativeMethods.MILabelDisplayLabels(tableDef, zoom, *(short*) unitInfo);
          hidden = bAutolabel && displayLabels == 0;
        }
      }
      return hidden;
    }

    /// <summary>
    /// Groups and every type after Group in the enum are excluded, so new enum members need care
    /// about where they are placed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsRenamableLayer(LayerType layerType)
    {
      // This depends on the enum order: types from Teltatro up to, but not including, Group qualify.
      return layerType >= LayerType.Teltatro && layerType < LayerType.Group;
    }
  }
}
