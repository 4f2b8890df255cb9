/*
 * Builds and removes the scenery that marks locked expansion zones on the 2D world map: decoration
 * tiles, path sprites at block corners, fences along block sides, and border objects on unlocked
 * land just outside a locked zone. CreateExpansionVisuals records each zone's pieces in an
 * Expansion keyed by zone ID. Paths are kept in a separate map keyed by corner location, because
 * neighbouring blocks share corners. UnlockZone takes one zone's pieces apart, deletes paths no
 * block uses any more, and then rechecks the waiting border cells of locked neighbours. All
 * sprites hang under a static root object, which CreateExpansionVisuals must create before any
 * path, fence or tile sprite is made.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
    /// <summary>
    /// This class exists to allow WB2D projects fine-grained control over Expansion visuals/physals
    /// </summary>
	public class WorldMapExpansionManager : RALREVAN.WB.WorldMapExpansionManager
	{
        #region SINGLETON

        /// <summary>
        /// The most recently constructed instance wins; the finalizer below clears it only while
        /// that instance is still the current one.
        /// </summary>
        private static WorldMapExpansionManager  s_instance = null;

        public static WorldMapExpansionManager Get  { get { return s_instance; } }

        #endregion SINGLETON

        #region FIELDS

        /// <summary>
        /// Created on the first CreateExpansionVisuals under the world view's root object. It is
        /// static, so every instance shares it, and DestroyExpansionVisuals does not reset it.
        /// </summary>
        private static GameObject s_pGameObject_ExpansionRoot = null;

        /// <summary>
        /// A zone appears here once its visuals are built and leaves when it is unlocked.
        /// CreateExpansionVisuals skips zones already present, so calling it again does not
        /// duplicate pieces.
        /// </summary>
        private Dictionary<int, Expansion> m_dct_iZoneID_to_pExpansion = new Dictionary<int, Expansion>(Util.ValueComparers.s_IntCompare);
        /// <summary>
        /// One Path per corner cell, shared by every block (of any zone) that has a corner there;
        /// each block adds its own connection flags to it.
        /// </summary>
        private Dictionary<Vector2i, Path> m_dct_vGridLocation_to_pPath = new Dictionary<Vector2i, Path>(Util.ValueComparers.s_Vector2iCompare);

        #endregion FIELDS

        #region CONSTRUCTORS

        public WorldMapExpansionManager()
        {
            s_instance = this;
        }

        ~WorldMapExpansionManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion CONSTRUCTORS

        #region METHODS

        public override void DestroyExpansionVisuals()
        {
            // Stopping tracked coroutines first keeps a CreateExpansionVisuals still in progress
            // from adding zones after the maps are cleared.
            StopAllTrackedCoroutines();

            foreach (KeyValuePair<int, Expansion> kvp in m_dct_iZoneID_to_pExpansion)
            {
                MTLTK2D.SafeDestroyAndClear(kvp.Value.Sprites);
                RALREVANEngine.SafeDestroyAndClear(kvp.Value.Fences);
            }
            m_dct_iZoneID_to_pExpansion.Clear();

            // Paths are not held by any Expansion, so they are emptied separately from the
            // per-zone lists above.
            RALREVANEngine.SafeDestroyAndClear(m_dct_vGridLocation_to_pPath);
        }

        /// <summary>
        /// Dresses every locked, lockable zone block by block: decoration tiles over the block,
        /// paths at its corners joined along its edges, fences along the edges that face another
        /// zone, and border objects on the unlocked land just outside those edges. One zone is
        /// built per frame.
        /// </summary>
        public override IEnumerator CreateExpansionVisuals()
        {
            if (s_pGameObject_ExpansionRoot == null)
            {
                s_pGameObject_ExpansionRoot = MTLTK2D.Get.CreateEmptyGameObject("Expansions", WorldView.Get.RootObject);
            }

            JSON_AssetMap_WB.AssetMap_Expansion pConfig = JSONData.Get.AssetMap_WB.Expansion;
            // Block size is in grid cells and sets the tile, path, fence and border spacing below.
            int iBlockSize = pConfig.ExpansionBlockSize;

            foreach (int iZoneID in AllZoneIDs)
            {
                List<Vector2i> lst_vBlockLocations = WB.WorldMap.Get.GetBlockLocationsForLockableZoneID(iZoneID);
                // Zones that are already unlocked, have no block list, or were built by an earlier
                // call are skipped, and they cost no frame.
                if (IsZoneUnlocked(iZoneID) || lst_vBlockLocations == null || m_dct_iZoneID_to_pExpansion.ContainsKey(iZoneID))
                {
                    continue;
                }

                Expansion pExpansion = new Expansion();
                // The zone is registered before its blocks are dressed, so the whole zone counts
                // as built even though its pieces are added afterwards.
                m_dct_iZoneID_to_pExpansion.Add(iZoneID, pExpansion);

                foreach (Vector2i vBlock in lst_vBlockLocations)
                {
                    if (pConfig.ShowTileDecals.Bool)
                    {
                        // ExpansionTileSize must be positive for these loops to advance. With
                        // block 8 and tile 4, x and y take the values 0 and 4, which gives four
                        // decal tries per block.
                        for (int x = 0; x < iBlockSize; x += pConfig.ExpansionTileSize)
                        {
                            for (int y = 0; y < iBlockSize; y += pConfig.ExpansionTileSize)
                            {
                                AddRandomSpriteForLocation(pExpansion, vBlock + new Vector2i(x, y));
                            }
                        }
                    }

                    if (pConfig.ShowPaths.Bool)
                    {
                        // Corners use offsets of 0 and iBlockSize, so they lie on lines shared
                        // with adjacent blocks. North is +y. The block at (0,0) with size 8 gives
                        // (8,0) North|West, and the block at (8,0) gives the same cell North|East,
                        // so the shared Path draws "NEW".
                        AddPathSprite(pExpansion, vBlock, new Vector2i(0, 0), SpecConnections.North | SpecConnections.East);
                        AddPathSprite(pExpansion, vBlock, new Vector2i(iBlockSize, 0), SpecConnections.North | SpecConnections.West);
                        AddPathSprite(pExpansion, vBlock, new Vector2i(0, iBlockSize), SpecConnections.South | SpecConnections.East);
                        AddPathSprite(pExpansion, vBlock, new Vector2i(iBlockSize, iBlockSize), SpecConnections.South | SpecConnections.West);
                    }

                    // Each side: the first cell of the block's edge row, the step out of the block,
                    // the direction along the side, and the letter that names the side's fence.
                    AddBlockSide(iZoneID, pExpansion, pConfig, vBlock, new Vector2i(0, -1), new Vector2i(1, 0), "S");
                    // North and east sides start from the block's last row or column, so the
                    // outward step lands just past the block: block (16,8) of size 8 starts its
                    // north side at (16,15) and looks at (16,16).
                    AddBlockSide(iZoneID, pExpansion, pConfig, vBlock + new Vector2i(0, iBlockSize - 1), new Vector2i(0, 1), new Vector2i(1, 0), "N");
                    AddBlockSide(iZoneID, pExpansion, pConfig, vBlock, new Vector2i(-1, 0), new Vector2i(0, 1), "W");
                    AddBlockSide(iZoneID, pExpansion, pConfig, vBlock + new Vector2i(iBlockSize - 1, 0), new Vector2i(1, 0), new Vector2i(0, 1), "E");
                }

                // Yielding after each built zone spreads the sprite creation over frames, one zone
                // per frame.
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// A side facing the edge of the map or another block of the same zone gets nothing;
        /// otherwise it is fenced piece by piece and its outer row is checked for border objects.
        /// </summary>
        private void AddBlockSide(int iZoneID, Expansion pExpansion, JSON_AssetMap_WB.AssetMap_Expansion pConfig, Vector2i vEdge, Vector2i vOutward, Vector2i vSide, string strSide)
        {
            // Only the first outside cell of the side decides whether the whole side is skipped.
            Vector2i vOutside = vEdge + vOutward;
            // The bounds test comes first so GetZoneID is never asked about an off-map cell.
            if (vOutside.x < 0 || vOutside.y < 0 || vOutside.x >= WB.WorldMap.Get.SizeX || vOutside.y >= WB.WorldMap.Get.SizeY
                || WB.WorldMap.Get.GetZoneID(vOutside) == iZoneID)
            {
                return;
            }

            if (pConfig.ShowFences.Bool)
            {
                // Sides that run along x get pieces FenceSize wide and 1 tall; sides along y get
                // pieces 1 wide and FenceSize tall.
                Vector2i vSize = vSide.x != 0 ? new Vector2i(pConfig.ExpansionFenceSize, 1) : new Vector2i(1, pConfig.ExpansionFenceSize);
                // With block 8 and fence size 2, pieces start at steps 0, 2, 4 and 6, which gives
                // four fence pieces per side.
                for (int i = 0; i < pConfig.ExpansionBlockSize; i += pConfig.ExpansionFenceSize)
                {
                    // The sprite name is the configured prefix, an underscore, and the side
                    // letter.
                    AddFenceSprite(pExpansion, pConfig.FenceEdgePrefix + "_" + strSide, vEdge + new Vector2i(vSide.x * i, vSide.y * i), new Vector2i(0, 0), vSize);
                }
            }

            // Border objects are checked even when fences are turned off.
            AddBorderObjects(iZoneID, pExpansion, vOutside, vSide);
        }

        /// <summary>
        /// Adds a fence sprite. Fence sprites have a size (width, height) and an offset from their grid location
        /// </summary>
        /// <param name="pExpansion"></param>
        /// <param name="strName"></param>
        /// <param name="vGridLocation"></param>
        /// <param name="vOffset"></param>
        /// <param name="vSize"></param>
        private void AddFenceSprite(Expansion pExpansion, string strName, Vector2i vGridLocation, Vector2i vOffset, Vector2i vSize, int iDepthOffset = 0)
        {
            if (strName == null)
            {
                return;
            }

            // The Fence constructor makes its sprite and registers itself for depth sorting.
            Fence pFence = new Fence(strName, vGridLocation, vOffset, vSize, iDepthOffset);
            pExpansion.Fences.Add(pFence);
        }

        /// <summary>
        /// This adds a random decoration sprite, chosen by Perlin noise at the location
        /// </summary>
        /// <param name="pExpansion"></param>
        /// <param name="vGridLocation"></param>
        private void AddRandomSpriteForLocation(Expansion pExpansion, Vector2i vGridLocation)
        {
            // Generate randomized values, store 'strFoundName'
            float fNoiseFactor = JSONData.Get.AssetMap_WB.Expansion.NoiseFactor;
            // Perlin noise at a fixed location and factor always gives the same value, so a cell
            // gets the same decal every time the visuals are rebuilt.
            float fChanceValue = Mathf.PerlinNoise(vGridLocation.x * fNoiseFactor, vGridLocation.y * fNoiseFactor);

            string strFoundName = null;
            JSON_AssetMap_WB.AssetMap_Expansion.AssetMap_Expansion_Tile[] arr_pExpansionTiles = JSONData.Get.AssetMap_WB.Expansion.ExpansionTiles;

            // Weighted pick: each tile's Chance is subtracted until the value goes below zero.
            // Noise 0.55 with chances 0.3 and 0.4 gives 0.25, then -0.15, so the second tile is
            // chosen. If the chances add up to no more than the noise value, the cell gets no
            // decal.
            for (int i = 0; i < arr_pExpansionTiles.Length; ++i)
            {
                fChanceValue -= arr_pExpansionTiles[i].Chance;
                if (fChanceValue < 0)
                {
                    strFoundName = arr_pExpansionTiles[i].Name;
                    break;
                }
            }

            // Add sprite
            if (strFoundName != null)
            {
                // Decals use one fixed expansion depth and are not registered for depth sorting,
                // unlike fences.
                tk2dSprite pSprite = TK2D.TK2DFactory.Get.CreateSprite(null, strFoundName, SpriteDepths.Get.InGame_Expansion, WorldMapExpansionManager.s_pGameObject_ExpansionRoot.transform);
                pSprite.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));

                pExpansion.Sprites.Add(pSprite);
            }
        }

        private void AddPathSprite(Expansion pExpansion, Vector2i vTileLocation, Vector2i vOffset, SpecConnections eConnections)
        {
            Vector2i vGridLocation = vTileLocation + vOffset;

            // The block origin and corner pair is what UnlockZone uses later to find this path and
            // take back this block's connections.
            pExpansion.Locations.Add(new Expansion.Location(vTileLocation, vGridLocation));

            // now add to/extant-update the specified path location
            Path pPath = null;
            // An existing corner gets this block's flags merged in. A new corner creates its Path,
            // and with it the sprite, right away.
            if (m_dct_vGridLocation_to_pPath.TryGetValue(vGridLocation, out pPath))
            {
                pPath.AddConnections(vTileLocation, eConnections);
            }
            else
            {
                m_dct_vGridLocation_to_pPath.Add(vGridLocation, new Path(vTileLocation, vGridLocation, eConnections));
            }
        }

        public override void UnlockZone(int iZoneID)
        {
            base.UnlockZone(iZoneID);

            // The indexer throws if the zone has no Expansion, so this expects the zone's visuals
            // to have been built and not yet removed.
            Expansion pExpansion = m_dct_iZoneID_to_pExpansion[iZoneID];
            int iNumLocations = pExpansion.Locations.Count;

            // Remove paths
            for (int i = 0; i < iNumLocations; i++)
            {
                Expansion.Location pLocation = pExpansion.Locations[i];
                // Every recorded location has a Path, because AddPathSprite always adds or updates
                // one.
                Path pPath = m_dct_vGridLocation_to_pPath[pLocation.PathLocation];

                //  returns false if no connections are left
                if (!pPath.RemoveConnections(pLocation.TileLocation))
                {
                    // The path is destroyed only when the last block using that corner has been
                    // removed; corners still shared with other zones keep a redrawn sprite.
                    RALREVANEngine.SafeDestroy(ref pPath);
                    m_dct_vGridLocation_to_pPath.Remove(pLocation.PathLocation);
                }
            }

            // Remove sprites, fences
            MTLTK2D.SafeDestroyAndClear(pExpansion.Sprites);
            RALREVANEngine.SafeDestroyAndClear(pExpansion.Fences);

            // Remove border sprites
            int iNumBorders = pExpansion.BorderObjects.Count;
            for (int i = 0; i < iNumBorders; i++)
            {
                BorderObject pBorderObject = pExpansion.BorderObjects[i];
                // The border objects themselves stay in the world; only this zone's claim on them
                // is dropped.
                pBorderObject.UnregisterExpansionZone(iZoneID);
            }
            pExpansion.BorderObjects.Clear();

            // Remove this expansion
            m_dct_iZoneID_to_pExpansion.Remove(iZoneID);

            // Update any still-locked zones along this zone's border
            foreach (int iNeighborZoneID in WB.WorldMap.Get.GetNeighborZonesForZoneID(iZoneID))
            {
                // Neighboring zone
                if (IsZoneLocked(iNeighborZoneID) && !IsZoneSpecial(iNeighborZoneID))
                {
                    // base.UnlockZone has already marked this zone as unlocked, so neighbour
                    // border cells waiting inside it now pass the unlocked check. This relies on
                    // every locked, non-special neighbour having an Expansion entry.
                    UpdateAllBorders(iNeighborZoneID, m_dct_iZoneID_to_pExpansion[iNeighborZoneID]);
                }
            }
        }

        /// <summary>
        /// Checks every BorderLocation and adds border objects where possible
        /// </summary>
        /// <param name="pExpansion"></param>
        private void UpdateAllBorders(int iZoneID, Expansion pExpansion)
        {
            // A copy is iterated because CheckAndAddBorderObject adds to and removes from
            // BorderLocations, and changing a HashSet inside a foreach over it throws.
            List<Vector2i> lstLocations = new List<Vector2i>(pExpansion.BorderLocations);
            for (int i = 0; i < lstLocations.Count; i++)
            {
                Vector2i vGridLocation = lstLocations[i];
                CheckAndAddBorderObject(iZoneID, pExpansion, vGridLocation);
            }
        }

        /// <summary>
        /// Checks a row of border locations along vSide and adds border objects where needed
        /// </summary>
        /// <param name="pExpansion"></param>
        /// <param name="vGridLocation"></param>
        private void AddBorderObjects(int iZoneID, Expansion pExpansion, Vector2i vGridLocation, Vector2i vSide)
        {
            // vSide: for getting pos in the right direction
            int iCount = JSONData.Get.AssetMap_WB.Expansion.ExpansionBlockSize;
            for (int i = 0; i < iCount; i++)
            {
                // Walks ExpansionBlockSize cells from the first outside cell, in the side's
                // direction.
                Vector2i vNewGridLocation = vGridLocation + (vSide * i);
                CheckAndAddBorderObject(iZoneID, pExpansion, vNewGridLocation);
            }
        }

        /// <summary>
        /// Does the (border) not-yet-occupied location contain land? If so, make one
        /// </summary>
        /// <param name="vGridLocation"></param>
        private void CheckAndAddBorderObject(int iZoneID, Expansion pExpansion, Vector2i vGridLocation)
        {
            // Is the location in an unlocked zone?
            int iZoneIDAtLocation = WB.WorldMap.Get.GetZoneID(vGridLocation);
            // A cell that is not yet unlocked is saved for a later UnlockZone; the HashSet ignores
            // repeats.
            if (!base.IsZoneUnlocked(iZoneIDAtLocation))
            {
                pExpansion.BorderLocations.Add(vGridLocation);
                return;
            }

            // No object, but land: make one
            WB.WorldObject pObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation);
            // A new border object is made only on an empty cell that carries the Land flag.
            if (pObject == null && (WB.WorldMap.Get.GetFlagsForCell(vGridLocation.x, vGridLocation.y) & WB.WorldMapFlag.Land) > 0)
            {
                // Object is not there, but if its tile is there, make it.
                BorderObject pBorderObject = WorldObjectFactory.Get.CreateWorldObject(WB.BorderObject.s_BorderSpec) as BorderObject;
                pBorderObject.RegisterExpansionZone(iZoneID);

                WorldObjectManager.Get.AddWorldObjectAtLocation(pBorderObject, vGridLocation, false, true, false);

                // Crossings are connected after the object is placed, so it can join border
                // objects that are already on the map.
                pBorderObject.ConnectCrossingsToNeighbors(true);

                // Track the border object for later removal
                pExpansion.BorderObjects.Add(pBorderObject);

                // Object is there now, remove it from consideration for next time
                pExpansion.BorderLocations.Remove(vGridLocation);
            }
            else
            {
                // Just register this border object as belonging to this zone
                BorderObject pBorderObject = pObject as BorderObject;
                // An existing border object, such as one placed by another zone's side, is shared:
                // it is registered with this zone as well, so one object can belong to several
                // zones.
                if (pBorderObject != null)
                {
                    pExpansion.BorderObjects.Add(pBorderObject);

                    pExpansion.BorderLocations.Remove(vGridLocation);

                    pBorderObject.RegisterExpansionZone(iZoneID);
                }
                else
                {
                    // Cells that are blocked by a non-border object or are not land stay in
                    // BorderLocations and are tried again whenever UpdateAllBorders runs.
                    pExpansion.BorderLocations.Add(vGridLocation);
                }
            }
        }
        #endregion METHODS

        #region HELPERS
        
        /// <summary>
        /// Holds data for a path between expansion blocks
        /// </summary>
        private class Path : IDestroyable
        {
            private tk2dSprite m_pSprite;
            private Vector2i m_vGridLocation;
            /// <summary>
            /// Connection flags are kept per block origin that uses this corner; the sprite shows
            /// the union of all of them.
            /// </summary>
            private Dictionary<Vector2i, SpecConnections>   m_dct_vGridLocation_to_eConnections = new Dictionary<Vector2i, SpecConnections>(Util.ValueComparers.s_Vector2iCompare);

            public Path(Vector2i vTileLocation, Vector2i vPathLocation, SpecConnections eConnections)
            {
                m_dct_vGridLocation_to_eConnections[vTileLocation] = eConnections;
                m_vGridLocation = vPathLocation;

                CreateSprite(eConnections);
            }

            public tk2dSprite Sprite { get { return m_pSprite; } }

            /// <summary>
            /// Rebuilt each time as the OR of every block's flags.
            /// </summary>
            public SpecConnections Connections
            {
                get
                {
                    SpecConnections eConnections = SpecConnections.None;
                    foreach (var kvp in m_dct_vGridLocation_to_eConnections)
                    {
                        eConnections |= kvp.Value;
                    }

                    return eConnections;
                }
            }

            public void AddConnections(Vector2i vTileLocation, SpecConnections eConnections)
            {
                SpecConnections eStartingConnections = Connections;

                m_dct_vGridLocation_to_eConnections[vTileLocation] = eConnections;

                // The sprite is redrawn with the union unless the new block's flags equal the old
                // union. For example, N|E already present plus N|W gives a new "NEW" sprite.
                if (eStartingConnections != eConnections)
                {
                    MTLTK2D.SafeDestroy(ref m_pSprite);

                    CreateSprite(eConnections | eStartingConnections);
                }
            }

            /// <summary>
            /// Returns false once no block is left. The sprite is not destroyed here; the caller
            /// destroys the path.
            /// </summary>
            public bool RemoveConnections(Vector2i vTileLocation)
            {
                SpecConnections eStartingConnections = Connections;

                m_dct_vGridLocation_to_eConnections.Remove(vTileLocation);

                if (m_dct_vGridLocation_to_eConnections.Count == 0)
                {
                    return false;
                }

                SpecConnections eEndingConnections = Connections;

                // Redraw only if the union changed: removing the N|W block from {N|E, N|W} leaves
                // N|E, so the sprite is swapped.
                if (eEndingConnections != eStartingConnections)
                {
                    MTLTK2D.SafeDestroy(ref m_pSprite);
                    CreateSprite(eEndingConnections);
                }

                return true;
            }

            public void Destroy()
            {
                m_dct_vGridLocation_to_eConnections.Clear();
                MTLTK2D.SafeDestroy(ref m_pSprite);
            }

            /// <summary>
            /// Creates the path sprite, picking a random variation if there are any
            /// </summary>
            /// <param name="eConnections"></param>
            private void CreateSprite(SpecConnections eConnections)
            {
                // The suffix letters always come in the order N, E, S, W, so the same set of flags
                // always maps to one sprite name.
                string strSuffix = GetSuffixFromConnections(eConnections);

                StringBuilder pString = Util.Text.GetSharedStringBuilder();
                pString.Append(JSONData.Get.AssetMap_WB.Expansion.PathPrefix).Append("_").Append(strSuffix);

                int iVariations;
                // Variation counts are keyed by suffix; a suffix without an entry uses the base
                // name alone. A pick such as 7 is written as "_007".
                if (JSONData.Get.AssetMap_WB.Expansion.PathVariations.TryGetValue(strSuffix, out iVariations))
                {
                    // Skip _000
                    pString.Append(string.Format("_{0:d3}", Util.Math.GetRandomValueInRange(1, iVariations)));
                }

                m_pSprite = TK2D.TK2DFactory.Get.CreateSprite(null, pString.ToString(), SpriteDepths.Get.InGame_Expansion, WorldMapExpansionManager.s_pGameObject_ExpansionRoot.transform);
                m_pSprite.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(m_vGridLocation));
            }

            /// <summary>
            /// North|South gives "NS", and all four flags give "NESW".
            /// </summary>
            private string GetSuffixFromConnections(SpecConnections eConnections)
            {
                string strSuffix = string.Empty;
                if (eConnections.HasFlags(SpecConnections.North))
                {
                    strSuffix += "N";
                }
                if (eConnections.HasFlags(SpecConnections.East))
                {
                    strSuffix += "E";
                }
                if (eConnections.HasFlags(SpecConnections.South))
                {
                    strSuffix += "S";
                }
                if (eConnections.HasFlags(SpecConnections.West))
                {
                    strSuffix += "W";
                }

                return strSuffix;
            } 
        }

        /// <summary>
        /// Created at depth 0; its real depth arrives when the object manager sets
        /// MacroSortingDepth during depth resolution.
        /// </summary>
        private class Fence : IDestroyable, SortableObject
        {
            private Vector2i m_vGridLocation;
            private int m_iMacroSortingDepth;
            private Vector2i m_vSize;
            private tk2dSprite m_pSprite;
            private int m_iDepthOffset;

            public Fence(string strName, Vector2i vGridLocation, Vector2i vOffset, Vector2i vSize, int iDepthOffset)
            {
                m_vGridLocation = vGridLocation + vOffset;
                m_vSize = vSize;

                // Fences are placed before depth sorting runs, so the 0 depth given here lasts
                // only until MacroSortingDepth is first set.
                m_pSprite = TK2D.TK2DFactory.Get.CreateSprite(null, strName, 0.0f, WorldMapExpansionManager.s_pGameObject_ExpansionRoot.transform);

                // The grid coordinates are added to the object name so each fence piece can be
                // told apart in the scene hierarchy.
                m_pSprite.name = string.Format("{0} ({1}, {2})", m_pSprite.name, vGridLocation.x, vGridLocation.y);

                Vector2 vWorldLocation = WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation);
                m_pSprite.SetPositionXY(vWorldLocation);

                m_iDepthOffset = iDepthOffset;

                // From here on, the object manager holds this fence, so Destroy must unregister
                // it.
                WorldObjectManager.Get.AddSortableObject(this);
            }

            public Vector2i GridLocation
            {
                get
                {
                    return m_vGridLocation;
                }
            }

            public int MacroSortingDepth
            {
                get
                {
                    return m_iMacroSortingDepth;
                }

                set
                {                    
                    m_iMacroSortingDepth = value;
                    // The sorting depth plus this fence's own offset goes straight to the sprite.
                    m_pSprite.SetGlobalDepth(value + m_iDepthOffset);
                }
            }

            /// <summary>
            /// The size gives the bounds the object manager compares when it orders sortables.
            /// </summary>
            public Vector2i GetCurrentSize()
            {
                return m_vSize;
            }

            public void Destroy()
            {
                // Unregistering before the sprite is destroyed keeps the sorter from setting a
                // depth on a destroyed sprite.
                WorldObjectManager.Get.RemoveSortableObject(this);

                MTLTK2D.SafeDestroy(ref m_pSprite);
            }
        }

        /// <summary>
        /// Everything one locked zone owns, so unlocking can undo exactly that zone.
        /// </summary>
        private class Expansion
        {
            public List<tk2dSprite> Sprites = new List<tk2dSprite>();
            public List<Fence> Fences = new List<Fence>();
            /// <summary>
            /// One entry per block corner, four per block.
            /// </summary>
            public List<Location> Locations = new List<Location>();
            /// <summary>
            /// Border objects this zone has registered with, whether it created them or found them
            /// already placed.
            /// </summary>
            public List<BorderObject> BorderObjects = new List<BorderObject>();

            /// <summary>
            /// This is a coord-based (absolute, NOT relative-to-start position) set of 'border' locations to be checked for creating borders
            /// </summary>
            public HashSet<Vector2i>  BorderLocations = new HashSet<Vector2i>();

            public Expansion()
            {
            }

            /// <summary>
            /// This is a thing for Paths data
            /// </summary>
            public struct Location
            {
                /// <summary>
                /// Origin of the block that added the path connection.
                /// </summary>
                public Vector2i TileLocation;
                /// <summary>
                /// Corner cell where the shared Path sits.
                /// </summary>
                public Vector2i PathLocation;

                public Location(Vector2i vTileLocation, Vector2i vPathLocation)
                {
                    TileLocation = vTileLocation;
                    PathLocation = vPathLocation;
                }
            }
        }
        #endregion HELPERS
    }
}
