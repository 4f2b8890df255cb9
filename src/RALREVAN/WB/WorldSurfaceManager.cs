/*
 * Keeps one surface per grid cell in a two-dimensional array and mirrors it in a dictionary. Each
 * key is a flat index: the cell index, plus SizeX*SizeY when the surface is fixed. Each value is
 * the position of the surface's spec in WorldSurfaceSpecManager's list. A set records which flat
 * indices were created without visuals. Initialize must run after WorldMap is ready and before any
 * lookup. Creating and destroying a surface keeps all three structures in step and requests a
 * world-state save. The restore methods write the dictionary and set out, then read them back and
 * rebuild each surface.
 */
using Google.Protobuf;
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public abstract class WorldSurfaceManager : GameComponent
    {
        /// <summary>
        /// Subclasses build the actual surface object here. It is called only from
        /// CreateSurfaceAtLocation, after any surface with a different spec at that cell has been
        /// destroyed. Whatever it returns is stored in the cell as is.
        /// </summary>
        abstract protected WorldSurface CreateSurfaceImpl(
            Vector2i vGridLocation, string strSurfaceID, bool bFixedSurface,
            bool bCreateVisual);

        /// <summary>
        /// Each construction overwrites the shared instance, so Get returns the most recently
        /// constructed manager.
        /// </summary>
        public WorldSurfaceManager()
        {
            s_instance = this;
        }

        public static WorldSurfaceManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Clears the shared instance when this object is finalized, unless a newer instance has
        /// since replaced it.
        /// </summary>
        ~WorldSurfaceManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void Initialize()
        {
            // The array is sized from the map. Every grid location passed to the lookup, create
            // and destroy methods must lie within 0..SizeX-1 and 0..SizeY-1; otherwise array
            // access throws IndexOutOfRangeException.
            m_mtxSurfaceWithFootprintAtLocation =
                new WorldSurface[WorldMap.Get.SizeX, WorldMap.Get.SizeY];
        }

        /// <summary>
        /// pMessage is expected to be a WorldStateContextData; iMode is not read here. Each
        /// dictionary pair is split across two parallel lists at the same position.
        /// ReadFromRestoreCode rejoins them by position.
        /// </summary>
        virtual public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            WorldStateContextData pContext = pMessage as WorldStateContextData;

            WorldSurfaceManagerData pContent = new WorldSurfaceManagerData();

            foreach (KeyValuePair<int, int> SurfaceTypeKV in m_dct_iSingleDimensionIndex_to_iSurfaceType)
            {
                pContent.SingleDimensionIndexToSurfaceTypeKeys.Add(SurfaceTypeKV.Key);
                pContent.SingleDimensionIndexToSurfaceTypeValues.Add(SurfaceTypeKV.Value);
            }

            foreach (int iSingleDimensionIndex in m_set_iSingleDimensionIndex_EmptySurface)
            {
                pContent.EmptySingleDimensionIndices.Add(iSingleDimensionIndex);
            }

            // The content is stored as serialized bytes in the context, not as a nested message
            // object.
            pContext.WorldSurfaceManagerData = pContent.ToByteString();
        }

        /// <summary>
        /// Adds to the existing dictionary and set without clearing them. Dictionary.Add throws
        /// ArgumentException for any key already present, so this expects an empty manager.
        /// </summary>
        virtual public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            WorldStateContextData pContext = pMessage as WorldStateContextData;

            WorldSurfaceManagerData pContent = new WorldSurfaceManagerData();
            pContent.MergeFrom(pContext.WorldSurfaceManagerData);

            for (int iIndex = 0; iIndex < pContent.SingleDimensionIndexToSurfaceTypeKeys.Count; ++iIndex)
            {
                m_dct_iSingleDimensionIndex_to_iSurfaceType.Add(
                    pContent.SingleDimensionIndexToSurfaceTypeKeys[iIndex],
                    pContent.SingleDimensionIndexToSurfaceTypeValues[iIndex]);
            }

            for (int iIndex = 0; iIndex < pContent.EmptySingleDimensionIndices.Count; ++iIndex)
            {
                m_set_iSingleDimensionIndex_EmptySurface.Add(
                    pContent.EmptySingleDimensionIndices[iIndex]);
            }

            // The keys are copied first so the loop can go on while CreateSurfaceAtLocation writes
            // to the dictionary and, if it replaces a surface, removes from it.
            List<int> lst_Indices = new List<int>(m_dct_iSingleDimensionIndex_to_iSurfaceType.Keys);

            foreach (int iIndex in lst_Indices)
            {
                // The stored value is a position in the spec list, so restoring requires the specs
                // to be loaded in the same order as when the data was saved.
                WorldSurfaceSpec pSurfaceSpec =
                    WorldSurfaceSpecManager.Get.GetSurfaceSpec(
                        m_dct_iSingleDimensionIndex_to_iSurfaceType[iIndex]);

                // A surface gets visuals unless its index is in the empty set. Passing true for
                // bFromRestore stops each re-created surface from requesting another save.
                CreateSurfaceAtLocation(
                    GetGridLocationFromSingleDimensionIndex(iIndex),
                    pSurfaceSpec.ID,
                    GetFixednessFromSingleDimensionIndex(iIndex),
                    !m_set_iSingleDimensionIndex_EmptySurface.Contains(iIndex), true);
            }
        }

        public void DestroyAllSurfaces()
        {
            // The keys are copied because DestroySurfaceAtLocation removes entries from the
            // dictionary during the loop.
            List<int> lst_Indices = new List<int>(m_dct_iSingleDimensionIndex_to_iSurfaceType.Keys);

            foreach (int iIndex in lst_Indices)
            {
                DestroySurfaceAtLocation(GetGridLocationFromSingleDimensionIndex(iIndex));
            }
        }

        public WorldSurface GetSurfaceAtGridLocation(Vector2i vGridLocation)
        {
            // Returns null for an empty cell; there is no bounds check beyond the array's own.
            return m_mtxSurfaceWithFootprintAtLocation[vGridLocation.x, vGridLocation.y];
        }

        /// <summary>
        /// If the cell already holds a surface with the same spec ID, nothing happens, even when
        /// fixedness or visuals differ. A different spec is destroyed first, and that destroy
        /// requests its own save.
        /// </summary>
        public void CreateSurfaceAtLocation(
            Vector2i vGridLocation, string strSurfaceID, bool bFixedSurface,
            bool bCreateVisuals, bool bFromRestore)
        {
            WorldSurface pExistingSurface = GetSurfaceAtGridLocation(vGridLocation);
            if (pExistingSurface != null)
            {
                if (pExistingSurface.Spec.ID != strSurfaceID)
                {
                    DestroySurfaceAtLocation(vGridLocation);
                }
                else
                {
                    return;
                }
            }

            WorldSurface pSurface = CreateSurfaceImpl(
                vGridLocation, strSurfaceID, bFixedSurface, bCreateVisuals);

            m_mtxSurfaceWithFootprintAtLocation[vGridLocation.x, vGridLocation.y] = pSurface;

            // For example, with SizeX 10, SizeY 8 and cell (3,2), this gives 3 + 2*10 = 23, or 23
            // + 80 = 103 when the surface is fixed.
            int iSingleDimensionIndex = GetSingleDimensionIndexFromGridLocationAndFixedness(
                vGridLocation, bFixedSurface);

            // Stores the spec's list position, not its ID string. GetSurfaceIndex returns -1 for
            // an ID that is not loaded.
            m_dct_iSingleDimensionIndex_to_iSurfaceType[iSingleDimensionIndex] =
                WorldSurfaceSpecManager.Get.GetSurfaceIndex(strSurfaceID);

            // Recording surfaces made without visuals lets ReadFromRestoreCode re-create them the
            // same way.
            if (!bCreateVisuals)
            {
                m_set_iSingleDimensionIndex_EmptySurface.Add(iSingleDimensionIndex);
            }

            // A restore rebuilds state that is already saved, so only live changes request a save.
            if (!bFromRestore)
            {
                GameSaver.Get.RequestSave(
                SaveGameContexts_WB.Get.WorldState);
            }
        }

        public bool DestroySurfaceAtLocation(Vector2i vGridLocation)
        {
            WorldSurface pSurfaceToDestroy = m_mtxSurfaceWithFootprintAtLocation[vGridLocation.x, vGridLocation.y];

            if (pSurfaceToDestroy != null)
            {
                m_mtxSurfaceWithFootprintAtLocation[vGridLocation.x, vGridLocation.y] = null;

                // A cell has two possible keys, so the surface's own Fixed flag selects the one it
                // was stored under.
                int iSingleDimensionIndex = GetSingleDimensionIndexFromGridLocationAndFixedness(
                    vGridLocation, pSurfaceToDestroy.Fixed);

                m_dct_iSingleDimensionIndex_to_iSurfaceType.Remove(iSingleDimensionIndex);
                // HashSet.Remove simply returns false when the index was never added.
                m_set_iSingleDimensionIndex_EmptySurface.Remove(iSingleDimensionIndex);

                GameSaver.Get.RequestSave(
                    SaveGameContexts_WB.Get.WorldState);

                // The surface is destroyed only after it has been unlinked from all bookkeeping
                // and the save request is made.
                pSurfaceToDestroy.Destroy();

                return true;
            }

            return false;
        }

        private int GetSingleDimensionIndexFromGridLocationAndFixedness(Vector2i vGridLocation, bool bFixed)
        {
            return vGridLocation.x + (vGridLocation.y * WorldMap.Get.SizeX) +
                (!bFixed ? 0 : WorldMap.Get.SizeX * WorldMap.Get.SizeY);
        }

        private Vector2i GetGridLocationFromSingleDimensionIndex(int iIndex)
        {
            // The modulo strips the fixed offset. For example, with SizeX 10 and SizeY 8, 103 % 80
            // = 23, which gives (23 % 10, 23 / 10) = (3,2).
            iIndex %= WorldMap.Get.SizeX * WorldMap.Get.SizeY;
            return new Vector2i(iIndex % WorldMap.Get.SizeX, iIndex / WorldMap.Get.SizeX);
        }

        private bool GetFixednessFromSingleDimensionIndex(int iKey)
        {
            // Only fixed indices reach SizeX*SizeY or above; for example, 103 >= 80 is fixed,
            // while 23 is not.
            return iKey >= (WorldMap.Get.SizeX * WorldMap.Get.SizeY);
        }

        private static WorldSurfaceManager s_instance;

        private WorldSurface[,] m_mtxSurfaceWithFootprintAtLocation;

        /// <summary>
        /// Maps flat cell index to spec list position; this is the data written to and read from
        /// the restore code.
        /// </summary>
        private Dictionary<int, int> m_dct_iSingleDimensionIndex_to_iSurfaceType =
            new Dictionary<int, int>(RALREVAN.Util.ValueComparers.s_IntCompare);

        /// <summary>
        /// Holds flat indices of surfaces created without visuals. Create adds to it and destroy
        /// removes from it alongside the dictionary, so its entries stay among the dictionary's
        /// keys.
        /// </summary>
        private HashSet<int> m_set_iSingleDimensionIndex_EmptySurface = new HashSet<int>();
    }
}
