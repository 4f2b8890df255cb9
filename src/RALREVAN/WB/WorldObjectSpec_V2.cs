/*
 * Turns protobuf structure data into the in-memory art description of a world object: per-asset
 * art specs, phase-indexed sorting, touch and emitter data, and ped flow node specs.
 * WorldObjectArtSpec builds one WorldObjectArtAssetSpec per proto art asset. It also registers
 * every sorting depth for art assets and person sorting orders in a MicroOrderResolver for each
 * phase. Only after all registrations does CalculateSortingOrders rank the depths, then push
 * relative depths into the asset specs and the ped flow spec. The node spec classes hold ped flow
 * points, crossings and connections, each with a phase list and visual-ID rules that switch it on
 * or off.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using RALREVAN;
using RALREVAN.Util;
using RALREVAN.DictionaryList;

namespace RALREVAN.WB
{
    //
    // WorldObjectArtAssetSpec
    //
    public class WorldObjectArtAssetSpec : WorldObjectVisualSpec
    {
        public enum AssetType
        {
            TK2D,
            Spine
        };

        public string Asset;
        public string SubFolder;
        public AssetType Type;
        public string Anim;
        public string Skin;
        public string VisualID;
        /// <summary>
        /// Starts at zero; the proto constructor overwrites it with the scaled pixel centre, and
        /// the string constructor sets it to zero again.
        /// </summary>
        public Vector2 PixelOffset = new Vector2(0.0f, 0.0f);
        public string[] ActiveIntervals;
        public bool Ground;
        public bool Selectable;
        public string[] LocationIDs;
        public string DecalCategory;
        public int[] SelectionEmitterIDs;
        public Vector2 UI_PixelOffset = new Vector2( 0.0f, 0.0f );
        /// <summary>
        /// AlwaysOn and NeverOn are derived from the schedule at the end of the proto constructor;
        /// when either is set, ActiveIntervals is null.
        /// </summary>
        public bool AlwaysOn = false;
        public bool NeverOn = false;

        /// <summary>
        /// Reads one proto art asset. Every phase name passed to Enum.Parse must exactly match a
        /// WorldObject.Phase member, or construction throws.
        /// </summary>
        public WorldObjectArtAssetSpec(Proto.Structure.ArtAsset protoArtAsset)
        {
            Asset = protoArtAsset.Asset;
            SubFolder = string.Intern(protoArtAsset.SubFolder);
            // Enum.Parse is case-sensitive here, so the proto Type string must be exactly TK2D or
            // Spine, or an ArgumentException is thrown.
            this.Type = (WorldObjectArtAssetSpec.AssetType)Enum.Parse(typeof(WorldObjectArtAssetSpec.AssetType), protoArtAsset.Type);
            // An empty Anim, Skin or VisualID string leaves the field null rather than empty, and
            // callers test it that way (for example string.IsNullOrEmpty on VisualID).
            if( protoArtAsset.Anim.Length > 0 )
            {
                Anim = string.Intern(protoArtAsset.Anim);
            }
            if( protoArtAsset.Skin.Length > 0 )
            {
                Skin = string.Intern(protoArtAsset.Skin);
            }
            if (protoArtAsset.VisualID.Length > 0)
            {
                VisualID = protoArtAsset.VisualID;
            }
            
            // Phases
            int iNumPhases = protoArtAsset.Phases.Count;

            // Only sizes the depth array here: it grows until it has a slot at index (int)phase
            // for the highest listed phase. With phase values 1 and 3 it ends with 4 NaN entries.
            List<float> lst_fSortingDepths = new List<float>();

            for( int i = 0; i < iNumPhases; ++i )
            {
                int iPhase = (int)Enum.Parse(typeof(WorldObject.Phase), protoArtAsset.Phases[i].Phase);

                while( lst_fSortingDepths.Count <= iPhase ) 
                {
                    lst_fSortingDepths.Add( float.NaN );
                }
            }

            // NaN marks a phase with no depth yet; real values arrive later through
            // SetSortingDepthForPhase, called from the owning WorldObjectArtSpec's
            // CalculateSortingOrders.
            m_ary_fSortingDepths = lst_fSortingDepths.ToArray();

            // Highlight Phases
            iNumPhases = protoArtAsset.HighlightPhases.Count;

            for (int i = 0; i < iNumPhases; ++i)
            {
                WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), protoArtAsset.HighlightPhases[i]);
                // Builds a bitmask with one bit per highlighted phase; a phase with value 2 sets
                // bit 2 (value 4), and repeated names just set the same bit again.
                this.m_iHighlightedPhases |= 1u << (int)ePhase;
            }
            Ground = protoArtAsset.Ground;
            Selectable = protoArtAsset.Selectable;
            if( protoArtAsset.DecalCategory.Length > 0 )
            {
                DecalCategory = string.Intern(protoArtAsset.DecalCategory);
            }

            // Schedule
            iNumPhases = protoArtAsset.ActiveIntervalsList.Count;

            // With no intervals in the proto, ActiveIntervals stays null, which the schedule check
            // below turns into AlwaysOn.
            if (iNumPhases > 0)
            {
                this.ActiveIntervals = new string[iNumPhases];

                for (int i = 0; i < iNumPhases; ++i)
                {
                    this.ActiveIntervals[i] = protoArtAsset.ActiveIntervalsList[i];
                }
            }

            // Location IDs
            iNumPhases = protoArtAsset.LocationIDS.Count;

            if (iNumPhases > 0)
            {
                this.LocationIDs = new string[iNumPhases];

                for (int i = 0; i < iNumPhases; ++i)
                {
                    this.LocationIDs[i] = string.Intern(protoArtAsset.LocationIDS[i]);
                }
            }

            iNumPhases = protoArtAsset.SelectionEmitterIDs.Count;
            if (iNumPhases > 0)
            {
                this.SelectionEmitterIDs = new int[iNumPhases];
                for (int i = 0; i < iNumPhases; ++i)
                {
                    // Drops the first character and parses the rest as an integer, so "x12" gives
                    // 12; a non-numeric remainder throws FormatException.
                    string strEmitterID = protoArtAsset.SelectionEmitterIDs[i].Substring(1);
                    this.SelectionEmitterIDs[i] = int.Parse(strEmitterID);
                }
            }

            // Proto pixel positions are scaled by a quarter of the world scale factor's x; with a
            // factor of 2, a centre of (8, 4) becomes (4, 2).
            this.PixelOffset = new Vector2((float)protoArtAsset.PixelLocationCenter.X, (float)protoArtAsset.PixelLocationCenter.Y) * ( JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4.0f );

            // When the proto has no UI offset, UI_PixelOffset keeps its zero default.
            if( protoArtAsset.UIPixelOffset != null )
            {
                this.UI_PixelOffset = new Vector2((float)protoArtAsset.UIPixelOffset.X, (float)protoArtAsset.UIPixelOffset.Y) * ( JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4.0f );
            }

            // Only the first interval is checked. No list or "Always" means AlwaysOn, an empty
            // first entry means NeverOn, and in both of those cases the list is cleared. Any other
            // first entry keeps the list with both flags false.
            if( this.ActiveIntervals == null )
            {
                this.AlwaysOn = true;
            }
            else if( this.ActiveIntervals[0] == "Always" )
            {
                this.ActiveIntervals = null;
                this.AlwaysOn = true;
            }
            else if( string.IsNullOrEmpty( this.ActiveIntervals[0] ) )
            {
                this.ActiveIntervals = null;
                this.NeverOn = true;
            }
        }

        /// <summary>
        /// Minimal spec built from an asset name alone: TK2D type, empty Anim, zero offset and
        /// always on, with no phases, highlights or schedule.
        /// </summary>
        public WorldObjectArtAssetSpec(string strAsset)
        {
            Asset = strAsset;
            this.Type = AssetType.TK2D;
            Anim = string.Empty;
            this.PixelOffset = new Vector2(0.0f, 0.0f);
            this.AlwaysOn = true;
        }
    }

    //
    // WorldObjectArtSpec
    //
    public class WorldObjectArtSpec
    {
        /// <summary>
        /// Particle emitter on a structure; one instance is shared between the by-ID list and the
        /// emitter list of every phase that names it.
        /// </summary>
        public class Emitter
        {
            public int ID;
            public string EffectID;
            public Vector2 Center;
            public int[] PixelCenter;
            public float Elevation;
        };

        #region Private/Protected Members
        private string m_strArtConfigName;
        private Vector2i m_vSize;
        private Vector2i m_vSnapSize;
        /// <summary>
        /// Same order as the proto ArtAssets list; CalculateSortingOrders relies on index i here
        /// matching proto asset i.
        /// </summary>
        private WorldObjectArtAssetSpec[] m_ary_pArtAssetSpecs;
        private Dictionary<string, WorldObjectAccessorySpec> m_dct_strAccessoryType_to_pAccessorySpec;
        private bool m_bFlippable;
        private WorldObjectPedFlowSpec m_pWorldObjectPedFlowSpec;
        private TimeIntervalCollection m_pTimeIntervalCollection;
        /// <summary>
        /// Indexed by (int)WorldObject.Phase; entries for phases that were never mentioned are
        /// treated as null by the getters.
        /// </summary>
        private List<PhaseData> m_lst_pPhaseData;
        /// <summary>
        /// Largest extent used for culling: the max of the grid size's x and y and of every touch
        /// offset plus one.
        /// </summary>
        private int m_iCullingGridSize;
        private List<Emitter> m_lst_pEmitters;
        /// <summary>
        /// Created lazily, so it stays null when no asset has a VisualID.
        /// </summary>
        private Dictionary<string, List<WorldObjectArtAssetSpec>> m_dct_strVisualID_to_lst_pAssetSpecs;

        #region Micro Sorting Order Stuff
        /// <summary>
        /// Turns sparse, author-chosen sorting depths for one phase into dense consecutive ranks.
        /// Every depth must be registered before Calculate, and only after Calculate may
        /// GetResolvedMicroOrder be called.
        /// </summary>
        private class MicroOrderResolver
        {
            #region Public Methods
            public MicroOrderResolver()
            {
            }

            public void RegisterMicroOrder( int iUnresolvedMicroOrderIndex, int iNumNanoOrders )
            {
                // SortedDictionary.Add throws on a repeated key, so within one phase no two art
                // assets or person sorting orders may share a SortingDepth.
                m_dct_iUnresolvedMicroOrderIndex_to_iNumNanoOrders.Add( iUnresolvedMicroOrderIndex, iNumNanoOrders );

                // Before Calculate this holds the largest raw depth; Calculate replaces it with
                // the largest dense rank.
                m_iMaxResolvedMicroOrder = System.Math.Max(iUnresolvedMicroOrderIndex, m_iMaxResolvedMicroOrder);
            }

            public int GetMaxResolvedMicroOrder()
            {
                return m_iMaxResolvedMicroOrder;
            }

            public int GetResolvedMicroOrder( int iUnresolvedMicroOrderIndex, int iNanoOrderIndex )
            {
                // Nano indices count down from the top of the slot; with 3 nano orders at base
                // rank 0, index 0 gives rank 2 and index 2 gives rank 0. This file always
                // registers 1 nano order and asks for index 0, so the step is 0.
                int iNanoStep = m_dct_iUnresolvedMicroOrderIndex_to_iNumNanoOrders[ iUnresolvedMicroOrderIndex ] - 1 - iNanoOrderIndex;
                return m_dct_iUnresolvedMicroOrderIndex_to_iResolvedMicroOrderIndex[ iUnresolvedMicroOrderIndex ] + iNanoStep;
            }

            /// <summary>
            /// Walks depths in ascending key order and gives each a base rank equal to the total
            /// nano orders before it. Depths 5, 2 and 9 with one nano order each resolve to 2→0,
            /// 5→1 and 9→2, with a max of 2; an empty resolver gives a max of -1.
            /// </summary>
            public void Calculate()
            {
                int iResolvedIndex = 0;

                foreach( KeyValuePair<int, int> kvp in m_dct_iUnresolvedMicroOrderIndex_to_iNumNanoOrders )
                {
                    m_dct_iUnresolvedMicroOrderIndex_to_iResolvedMicroOrderIndex[ kvp.Key ] = iResolvedIndex;

                    iResolvedIndex += kvp.Value;
                }

                m_iMaxResolvedMicroOrder = iResolvedIndex - 1;
            }
            #endregion Public Methods

            #region Private Members
            private int m_iMaxResolvedMicroOrder;
            private SortedDictionary<int, int> m_dct_iUnresolvedMicroOrderIndex_to_iNumNanoOrders = new SortedDictionary<int, int>();
            private Dictionary<int, int> m_dct_iUnresolvedMicroOrderIndex_to_iResolvedMicroOrderIndex = new Dictionary<int, int>( ValueComparers.s_IntCompare );
            #endregion Private Members
        };

        /// <summary>
        /// Everything known about one phase; each member may be null when the proto gave nothing of
        /// that kind for the phase.
        /// </summary>
        private class PhaseData
        {
            public MicroOrderResolver MicroOrderResolver;
            public Vector2i[] GridTouchDetection;
            public List<Emitter> EmitterData;
        };
        #endregion Micro Sorting Order Stuff
        #endregion Private/Protected Members

        #region Construction
        /// <summary>
        /// The order of steps matters. Assets and person sorting orders register depths first, then
        /// touch grids and emitters fill the per-phase data. CalculateSortingOrders runs last,
        /// because each rank depends on the full set of depths in its phase.
        /// </summary>
        public WorldObjectArtSpec(Proto.Structure.StructureData pProtoData, string strArtConfigName)
        {
            m_strArtConfigName = strArtConfigName;

            m_pWorldObjectPedFlowSpec = WorldObjectFactory.Get.CreateWorldObjectPedFlowSpec(pProtoData, strArtConfigName);
            m_vSize = new Vector2i(pProtoData.GridSize.X, pProtoData.GridSize.Y);
            // Starting value only; touch offsets can raise it further below.
            m_iCullingGridSize = Mathf.Max(m_vSize.x, m_vSize.y);
            m_vSnapSize = new Vector2i(pProtoData.SnapSize.X, pProtoData.SnapSize.Y);
            m_bFlippable = pProtoData.Flippable;

            // The interval collection exists only when the proto lists times of day; otherwise
            // TimeIntervalCollection returns null.
            if( pProtoData.TimesOfDay.Count > 0 )
            {
                m_pTimeIntervalCollection = new TimeIntervalCollection();
                foreach( Proto.Structure.TimeOfDay pProtoTimeOfDay in pProtoData.TimesOfDay )
                {
                    m_pTimeIntervalCollection.RegisterTime( pProtoTimeOfDay.TimeID, pProtoTimeOfDay.EarliestTime, pProtoTimeOfDay.LatestTime );
                }
            }

            // Create object's asset specs
            m_lst_pPhaseData = new List<PhaseData>();
            List<WorldObjectArtAssetSpec> lst_pArtAssetSpecs = new List<WorldObjectArtAssetSpec>();
            int iNumArtAssets = pProtoData.ArtAssets.Count;
            for( int i = 0; i < iNumArtAssets; ++i )
            {
                Proto.Structure.ArtAsset pProtoArtAsset = pProtoData.ArtAssets[i];
                var pWorldObjectArtAssetSpec = new WorldObjectArtAssetSpec(pProtoArtAsset);
                lst_pArtAssetSpecs.Add(pWorldObjectArtAssetSpec);

                // Assets sharing a VisualID are grouped so GetAssetSpecsForVisualID can return
                // them all together.
                if( !string.IsNullOrEmpty( pWorldObjectArtAssetSpec.VisualID ) )
                {
                    if( m_dct_strVisualID_to_lst_pAssetSpecs == null )
                    {
                        m_dct_strVisualID_to_lst_pAssetSpecs = new Dictionary<string, List<WorldObjectArtAssetSpec>>();
                    }
                    List<WorldObjectArtAssetSpec> lst_pAssetSpecs = m_dct_strVisualID_to_lst_pAssetSpecs.TryGetValueOrInsertAndReturnNew( pWorldObjectArtAssetSpec.VisualID );
                    lst_pAssetSpecs.Add( pWorldObjectArtAssetSpec );
                }

                int iNumPhases = pProtoArtAsset.Phases.Count;
                for (int j = 0; j < iNumPhases; ++j)
                {
                    Proto.Structure.PhaseInfo pProtoPhaseInfo = pProtoArtAsset.Phases[j];

                    // Depths are registered per phase, so the same SortingDepth may appear in
                    // different phases but not twice in one phase.
                    int iMicroOrderIndex = pProtoPhaseInfo.SortingDepth;
                    WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoPhaseInfo.Phase);

                    var pPhaseData = m_lst_pPhaseData.TryGetOrInsertAndReturnNew((int)ePhase);

                    if( pPhaseData.MicroOrderResolver == null )
                    {
                        pPhaseData.MicroOrderResolver = new MicroOrderResolver();
                    }

                    pPhaseData.MicroOrderResolver.RegisterMicroOrder( iMicroOrderIndex, 1 );
                }
            }
            // Must be assigned before CalculateSortingOrders, which indexes this array by proto
            // asset position.
            m_ary_pArtAssetSpecs = lst_pArtAssetSpecs.ToArray();

            // Create people order resolver info
            int iNumPersonSortingOrders = pProtoData.PersonSortingOrders.Count;
            // Person sorting orders share the phase resolvers with art assets, so people get ranks
            // between the art layers of the same phase.
            for (int i = 0; i < iNumPersonSortingOrders; ++i)
            {
                Proto.Structure.PersonSortingOrder pProtoPersonSortingOrder = pProtoData.PersonSortingOrders[ i ];
                int iNumPhases = pProtoPersonSortingOrder.Phases.Count;
                for (int j = 0; j < iNumPhases; ++j)
                {
                    Proto.Structure.PhaseInfo pProtoPhaseInfo = pProtoPersonSortingOrder.Phases[j];

                    int iMicroOrderIndex = pProtoPhaseInfo.SortingDepth;
                    WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoPhaseInfo.Phase);

                    var pPhaseData = m_lst_pPhaseData.TryGetOrInsertAndReturnNew((int)ePhase);

                    if (pPhaseData.MicroOrderResolver == null)
                    {
                        pPhaseData.MicroOrderResolver = new MicroOrderResolver();
                    }

                    pPhaseData.MicroOrderResolver.RegisterMicroOrder(iMicroOrderIndex, 1);
                }
            }

            // Create flippable markers
            m_dct_strAccessoryType_to_pAccessorySpec = new Dictionary<string, WorldObjectAccessorySpec>();

            int iNumFlippableMarkers = pProtoData.FlippableMarkers.Count;
            for (int i = 0; i < iNumFlippableMarkers; ++i)
            {
                Proto.Structure.Marker pProtoFlippableMarker = pProtoData.FlippableMarkers[i];
                // Dictionary.Add throws if two flippable markers share a MarkerName.
                m_dct_strAccessoryType_to_pAccessorySpec.Add(pProtoFlippableMarker.MarkerName, new WorldObjectAccessorySpec(pProtoFlippableMarker));
            }

            // Touch
            int iNumGridTouchDetections = pProtoData.GridTouchDetection.Count;
            for( int i = 0; i < iNumGridTouchDetections; ++i )
            {
                Proto.Structure.GridSquares pProtoGridSquares = pProtoData.GridTouchDetection[ i ];

                int iNumGridOffsets = pProtoGridSquares.GridOffset.Count;

                WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoGridSquares.PhaseName);
                var pPhaseData = m_lst_pPhaseData.TryGetOrInsertAndReturnNew((int)ePhase);

                // A second touch entry naming the same phase replaces the earlier offsets for that
                // phase.
                pPhaseData.GridTouchDetection = new Vector2i[ iNumGridOffsets ];

                for( int j = 0; j < iNumGridOffsets; ++j )
                {
                    Proto.Structure.Vec2 pProtoOffset = pProtoGridSquares.GridOffset[ j ];
                    Vector2i vGridOffset = new Vector2i( pProtoOffset.X, pProtoOffset.Y );

                    pPhaseData.GridTouchDetection[ j ] = vGridOffset;
                    // An offset of (4, 1) on a 3x3 object raises the culling size from 3 to 5.
                    m_iCullingGridSize = Mathf.Max(new int[] {m_iCullingGridSize, vGridOffset.x + 1, vGridOffset.y + 1});
                }
            }

            // Emitters
            m_lst_pEmitters = new List<Emitter>();

            int iNumEmitters = pProtoData.Emitters.Count;
            for (int i = 0; i < iNumEmitters; ++i)
            {
                Proto.Structure.Emitter pProtoEmitter = pProtoData.Emitters[ i ];
                Emitter pEmitter = new Emitter();

                // The ID keeps only the characters after the first one, so "x3" is stored as 3.
                string strId = pProtoEmitter.ID.Substring(1);
                pEmitter.ID = int.Parse(strId);

                pEmitter.EffectID = pProtoEmitter.EffectID;
                pEmitter.Center = new Vector2((float)pProtoEmitter.Center.X, (float)pProtoEmitter.Center.Y) * (JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x / 4.0f);
                // Elevation is taken from the proto's PSOID value as a float.
                pEmitter.Elevation = pProtoEmitter.PSOID;

                int iNumPhases = pProtoEmitter.Phases.Count;
                for( int j = 0; j < iNumPhases; ++j)
                {
                    WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoEmitter.Phases[j]);
                    var pPhaseData = m_lst_pPhaseData.TryGetOrInsertAndReturnNew((int)ePhase);

                    if( pPhaseData.EmitterData == null )
                    {
                        pPhaseData.EmitterData = new List<Emitter>();
                    }

                    pPhaseData.EmitterData.Add(pEmitter);
                }

                // The by-ID list is keyed by the parsed number, so GetEmitterFromID takes that
                // integer rather than the original string.
                m_lst_pEmitters.Set( pEmitter.ID, pEmitter );
            }

            // Resolve primary sorting orders
            CalculateSortingOrders(pProtoData);
        }

        /// <summary>
        /// Builds a spec from string properties: one always-on TK2D asset per "Art Asset" entry.
        /// The only phase data is an empty entry for L3, and no ped flow spec, accessories or
        /// emitters are set up.
        /// </summary>
        public WorldObjectArtSpec(Dictionary<string, string> properties)
        {
            m_vSize = properties.GetVector2i("Size X", "Size Y");
            m_vSnapSize = properties.GetVector2i("Snap Size X", "Snap Size Y");

            string[] arrStrAssets = properties.GetStringArray_Optional("Art Asset");
            m_ary_pArtAssetSpecs = new WorldObjectArtAssetSpec[ arrStrAssets.Length ];
            for( int i = 0; i < arrStrAssets.Length; ++i )
            {
                string strAsset = arrStrAssets[i];
                m_ary_pArtAssetSpecs[i] = new WorldObjectArtAssetSpec(strAsset);
            }

            m_bFlippable = properties.GetBool_Optional("Flippable");

            PhaseData pPhaseData = new PhaseData();
            m_lst_pPhaseData = new List<PhaseData>();
            // The L3 entry has no resolver, touch grid or emitters; the getters for L3 therefore
            // return null.
            m_lst_pPhaseData.Set( (int)WorldObject.Phase.L3, pPhaseData );
            m_iCullingGridSize = Mathf.Max(m_vSize.x, m_vSize.y);
        }

        /// <summary>
        /// Fallback spec of one grid cell, with an empty phase list and all other members left at
        /// their defaults.
        /// </summary>
        public WorldObjectArtSpec()
        {
            m_vSize = new Vector2i(1, 1);
            m_bFlippable = false;
            m_lst_pPhaseData = new List<PhaseData>();
        }
        #endregion // Construction

        #region Getters
        public string ArtConfigName { get { return m_strArtConfigName; } }
        public Vector2i Size { get { return m_vSize; } }
        public Vector2i SnapSize { get { return m_vSnapSize; } }
        public WorldObjectArtAssetSpec[] ArtAssetSpecs { get { return m_ary_pArtAssetSpecs; } }
        public Dictionary<string, WorldObjectAccessorySpec> AccessorySpecs { get { return m_dct_strAccessoryType_to_pAccessorySpec; } }
        public bool Flippable { get { return m_bFlippable; } }
        public WorldObjectPedFlowSpec WorldObjectPedFlowSpec { get { return m_pWorldObjectPedFlowSpec; } }
        public TimeIntervalCollection TimeIntervalCollection { get { return m_pTimeIntervalCollection; } }
        public int CullingGridSize { get { return m_iCullingGridSize; } }

        /// <summary>
        /// Indexes the phase list directly, so the phase must have phase data with a
        /// MicroOrderResolver; the result is based on the resolved maximum rank after
        /// CalculateSortingOrders.
        /// </summary>
        public float GetMicroDepthIncreaseToNextRelativeDepth( string strPhase )
        {
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), strPhase);
            return GameUtility.GetMicroDepthIncreaseToNextRelativeDepth(m_lst_pPhaseData[ (int)ePhase ].MicroOrderResolver.GetMaxResolvedMicroOrder());
        }

        public bool HasVFX( string strPhase )
        {
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), strPhase);

            if( m_lst_pPhaseData != null )
            {
                PhaseData pPhaseData = m_lst_pPhaseData.Get((int)ePhase);
                // True only when the phase has an emitter list, which exists only once at least
                // one emitter names that phase.
                return pPhaseData != null && pPhaseData.EmitterData != null;
            }

            return false;
        }

        /// <summary>
        /// Takes the integer emitter ID parsed in the constructor.
        /// </summary>
        public Emitter GetEmitterFromID(int iID)
        {
            return m_lst_pEmitters.Get( iID );
        }

        public List<WorldObjectArtAssetSpec> GetAssetSpecsForVisualID( string strVisualID )
        {
            // Returns null when no asset had any VisualID, or when this VisualID is not in the
            // map.
            return m_dct_strVisualID_to_lst_pAssetSpecs?.TryGetValueOrReturnDefault( strVisualID );
        }

        /// <summary>
        /// Returns the shared emitter list for the phase, or null when the phase has no data or no
        /// emitters.
        /// </summary>
        public List<Emitter> GetEmittersForPhase( string strPhase )
        {
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), strPhase);
            var pPhaseData = m_lst_pPhaseData.Get((int)ePhase);

            if (pPhaseData != null)
            {
                return pPhaseData.EmitterData;
            }

            return null;
        }

        public Vector2i[] GetGridTouchDetectionForPhase(string strPhase)
        {
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), strPhase);
            return GetGridTouchDetectionForPhase(ePhase);
        }

        /// <summary>
        /// Returns null when the phase has no data or no touch grid entry.
        /// </summary>
        public Vector2i[] GetGridTouchDetectionForPhase(WorldObject.Phase ePhase)
        {
            PhaseData pPhaseData = m_lst_pPhaseData.Get((int)ePhase);
            if (pPhaseData != null)
            {
                return pPhaseData.GridTouchDetection;
            }

            return null;
        }
        #endregion Getters

        #region Private/Protected Methods
        // Resolve micro-sorting orders
        private void CalculateSortingOrders(Proto.Structure.StructureData protoData)
        {
            // Ranks must be dense for every phase before any relative depth is computed below.
            foreach( PhaseData pPhaseData in m_lst_pPhaseData )
            {
                if( pPhaseData != null && pPhaseData.MicroOrderResolver != null )
                {
                    pPhaseData.MicroOrderResolver.Calculate();
                }
            }

            // Art Asset sorting orders
            int iNumArtAssets = protoData.ArtAssets.Count;
            for (int i = 0; i < iNumArtAssets; ++i)
            {
                Proto.Structure.ArtAsset pProtoArtAsset = protoData.ArtAssets[i];
                // Relies on the asset specs array being in proto order, as built in the
                // constructor.
                WorldObjectArtAssetSpec pWorldObjectArtAssetSpec = m_ary_pArtAssetSpecs[i];

                int iNumPhases = pProtoArtAsset.Phases.Count;
                for (int j = 0; j < iNumPhases; ++j)
                {
                    Proto.Structure.PhaseInfo pProtoPhaseInfo = pProtoArtAsset.Phases[j];

                    WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoPhaseInfo.Phase);

                    int iUnresolvedMicroOrderIndex = pProtoPhaseInfo.SortingDepth;
                    MicroOrderResolver pMicroOrderResolver = m_lst_pPhaseData[ (int)ePhase ].MicroOrderResolver;
                    // Nano index 0 with one registered nano order gives exactly the dense base
                    // rank of this depth.
                    int iPostResolvedMicroDepth = pMicroOrderResolver.GetResolvedMicroOrder(iUnresolvedMicroOrderIndex, 0);
                    int iMaxMicroOrder = pMicroOrderResolver.GetMaxResolvedMicroOrder();
                    // Both the rank and the phase's maximum rank go into the conversion, so the
                    // relative depth reflects the asset's position among all layers of that phase.
                    float fRelativeDepth = GameUtility.GetMicroDepthFromRelativeDepth(iPostResolvedMicroDepth, iMaxMicroOrder);

                    pWorldObjectArtAssetSpec.SetSortingDepthForPhase(ePhase, fRelativeDepth);
                }
            }

            // Person sorting orders
            var set_pPhases = new HashSet<WorldObject.Phase>();
            // Uses the ped flow spec created at the start of the constructor, so that spec must be
            // non-null whenever person sorting orders exist.
            int iNumPersonSortingOrders = protoData.PersonSortingOrders.Count;
            for (int i = 0; i < iNumPersonSortingOrders; ++i)
            {
                Proto.Structure.PersonSortingOrder pProtoPersonSortingOrder = protoData.PersonSortingOrders[i];

                int iNumPhases = pProtoPersonSortingOrder.Phases.Count;
                for (int j = 0; j < iNumPhases; ++j)
                {
                    Proto.Structure.PhaseInfo pProtoPhaseInfo = pProtoPersonSortingOrder.Phases[j];

                    WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoPhaseInfo.Phase);

                    int iUnresolvedMicroOrderIndex = pProtoPhaseInfo.SortingDepth;
                    MicroOrderResolver pMicroOrderResolver = m_lst_pPhaseData[ (int)ePhase ].MicroOrderResolver;
                    int iPostResolvedMicroDepth = pMicroOrderResolver.GetResolvedMicroOrder(iUnresolvedMicroOrderIndex, 0);
                    int iMaxMicroOrder = pMicroOrderResolver.GetMaxResolvedMicroOrder();
                    float fRelativeDepth = GameUtility.GetMicroDepthFromRelativeDepth(iPostResolvedMicroDepth, iMaxMicroOrder);

                    // Pairs the relative depth with the person sorting order's ID before handing
                    // it to the ped flow spec for that phase.
                    var microSortingOrderAndMinGridLocation = new WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation(fRelativeDepth, pProtoPersonSortingOrder.ID);
                    m_pWorldObjectPedFlowSpec.AddSortingOrder(ePhase, microSortingOrderAndMinGridLocation);

                    set_pPhases.Add(ePhase);
                }
            }

            // sort
            foreach( WorldObject.Phase ePhase in set_pPhases )
            {
                // Each phase that received orders is sorted once, after all additions; the set
                // keeps a phase from being sorted repeatedly.
                m_pWorldObjectPedFlowSpec.SortPhaseSortingOrders(ePhase);
            }
        }
        #endregion Private/Protected Methods
    };

    //
    // WorldObjectPedFlowNodeSpec
    //
    public class WorldObjectPedFlowNodeSpec
    {
        public enum Type
        {
            Point,
            Crossing,
            Connection
        };

        /// <summary>
        /// Node identity as a kind plus number; the string form is a one-letter prefix followed by
        /// the number.
        /// </summary>
        public struct NodeID
        {
            public NodeID(string strId)
            {
                // Only 'P' and 'C' prefixes are accepted; any other first character throws, and an
                // empty string throws IndexOutOfRangeException.
                switch( strId[ 0 ] )
                {
                    case 'P': type = Type.Point; break;
                    case 'C': type = Type.Crossing; break;
                    default: throw new System.Exception("Unhandled node ID " + strId);
                }
                // "P7" parses to Point 7 and "C12" to Crossing 12.
                id = int.Parse(strId.Substring(1));
            }

            public NodeID(int iId, Type eType)
            {
                id = iId;
                type = eType;
            }

            public override string ToString()
            {
                switch( type ) 
                {
                    case Type.Point: return "P" + id;
                    case Type.Crossing: return "C" + id;
                    // Connection nodes print as "CC" plus the number, a form the string
                    // constructor has no case for.
                    case Type.Connection: return "CC" + id;
                    default: throw new Exception("Invalid node type");
                }
            }

            public int id;
            public Type type;
        }

        #region Public Methods
        public WorldObjectPedFlowNodeSpec.NodeID ID { get { return m_id; } }
        public List<WorldObject.Phase> Phases { get { return m_lst_ePhases; } }

        /// <summary>
        /// Rules are checked in order. Any active ID in the disable list turns the node off. With
        /// no enable list the node is on; otherwise at least one enable ID must be active. For
        /// example, enable {A}, disable {B} and active {A, B} gives false, while active {A} gives
        /// true.
        /// </summary>
        public virtual bool IsEnabled(HashSet<string> set_strActiveVisualIds)
        {
            if( set_strActiveVisualIds != null )
            {
                int iNumDisableOnVisualIds = m_lst_strDisableOnVisualIDs != null ? m_lst_strDisableOnVisualIDs.Count : 0;
                for( int i = 0; i < iNumDisableOnVisualIds; ++i )
                {
                    if( set_strActiveVisualIds.Contains( m_lst_strDisableOnVisualIDs[ i ] ) )
                    {
                        return false;
                    }
                }
            }

            int iNumEnableOnVisualIDs = m_lst_strEnableOnVisualIDs != null ? m_lst_strEnableOnVisualIDs.Count : 0;
            // A node with no enable list is on even when no active set is given, unless a disable
            // ID matched first.
            if( iNumEnableOnVisualIDs == 0 )
            {
                return true;
            }
            else if( set_strActiveVisualIds != null )
            {
                for (int i = 0; i < iNumEnableOnVisualIDs; ++i)
                {
                    if (set_strActiveVisualIds.Contains(m_lst_strEnableOnVisualIDs[i]))
                    {
                        return true;
                    }
                }
            }

            // Reached when enable IDs exist but none is active, or when the active set is null.
            return false;
        }
        #endregion Public Methods

        #region Private/Protected Members
        private NodeID m_id;
        /// <summary>
        /// Subclasses fill these; a null list counts as empty in IsEnabled.
        /// </summary>
        protected List<WorldObject.Phase> m_lst_ePhases;
        protected List<string> m_lst_strEnableOnVisualIDs;
        protected List<string> m_lst_strDisableOnVisualIDs;
        #endregion Private/Protected Members

        #region Construction
        protected WorldObjectPedFlowNodeSpec(NodeID id)
        {
            m_id = id;
        }
        #endregion Construction
    };

    //
    // WorldObjectPedFlowConnectionPointSpec
    //
    public class WorldObjectPedFlowConnectionPointSpec : WorldObjectPedFlowNodeSpec
    {
        private Vector2 m_vGridLocation;

        /// <summary>
        /// Connection points all use ID 0 of type Connection and set no phases or visual-ID lists,
        /// so Phases is null and IsEnabled always returns true.
        /// </summary>
        public WorldObjectPedFlowConnectionPointSpec( Vector2 vGridLocation ) 
            : base( new WorldObjectPedFlowNodeSpec.NodeID( 0, WorldObjectPedFlowNodeSpec.Type.Connection) )
        {
            m_vGridLocation = vGridLocation;
        }

        public Vector2 GridLocation { get { return m_vGridLocation; } }

        /// <summary>
        /// Lets the owner move the point after construction; it is the only mutable location among
        /// these node specs.
        /// </summary>
        public void UpdateGridLocation( Vector2 vGridLocation )
        {
            m_vGridLocation = vGridLocation;
        }
    };

    //
    // WorldObjectPedFlowCrossingSpec
    //
    public class WorldObjectPedFlowCrossingSpec : WorldObjectPedFlowNodeSpec
    {
        private float m_fMinCrossPosition;
        private float m_fMaxCrossPosition;

        private Vector2 m_vGridLocation1;
        private Vector2 m_vGridLocation2;
        private Direction_2D_Compass m_eDirection;

        /// <summary>
        /// Builds a crossing from proto data: its ID string must use the 'C' or 'P' prefix, and
        /// both pixel ends are turned into local grid positions using the 4x texture size.
        /// </summary>
        public WorldObjectPedFlowCrossingSpec(Proto.Structure.Crossing pProtoCrossing, Vector2i vTextureSize_4x)
            : base(new WorldObjectPedFlowNodeSpec.NodeID(pProtoCrossing.ID))
        {
            Vector2i vPixelLocation1 = new Vector2i(pProtoCrossing.PixelLocation1.X, pProtoCrossing.PixelLocation1.Y);
            Vector2i vPixelLocation2 = new Vector2i(pProtoCrossing.PixelLocation2.X, pProtoCrossing.PixelLocation2.Y);

            m_vGridLocation1 = WorldGridMath.GetLocalGridLocationFromPixelLocation(vTextureSize_4x, vPixelLocation1);
            m_vGridLocation2 = WorldGridMath.GetLocalGridLocationFromPixelLocation(vTextureSize_4x, vPixelLocation2);

            // The min and max cross positions and the direction are all derived from the two grid
            // ends, so they stay consistent with GridLocation1 and GridLocation2.
            WorldGridMath.GetLocalGridMinAndMaxFromGridLocations(m_vGridLocation1, m_vGridLocation2, out m_fMinCrossPosition, out m_fMaxCrossPosition, out m_eDirection);

            m_lst_ePhases = new List<WorldObject.Phase>();
            int iNumPhases = pProtoCrossing.Phases.Count;
            for (int i = 0; i < iNumPhases; ++i)
            {
                WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse(typeof(WorldObject.Phase), pProtoCrossing.Phases[i]);
                m_lst_ePhases.Add(ePhase);
            }

            int iNumVisualIDs = pProtoCrossing.EnableOnVisualIDs.Count;
            // Visual-ID lists are created only when the proto has entries and stay null otherwise,
            // which IsEnabled treats as no rule.
            if (iNumVisualIDs > 0)
            {
                m_lst_strEnableOnVisualIDs = new List<string>();
            }
            for (int i = 0; i < iNumVisualIDs; ++i)
            {
                m_lst_strEnableOnVisualIDs.Add(pProtoCrossing.EnableOnVisualIDs[i]);
            }

            iNumVisualIDs = pProtoCrossing.DisableOnVisualIDs.Count;
            if (iNumVisualIDs > 0)
            {
                m_lst_strDisableOnVisualIDs = new List<string>();
            }
            for (int i = 0; i < iNumVisualIDs; ++i)
            {
                m_lst_strDisableOnVisualIDs.Add(pProtoCrossing.DisableOnVisualIDs[i]);
            }
        }

        /// <summary>
        /// Builds a crossing directly from grid positions. It is active only in phase L1 and has no
        /// visual-ID rules, so it is always enabled.
        /// </summary>
        public WorldObjectPedFlowCrossingSpec(int iCrossingID, Vector2 vLocalGridLocation1, Vector2 vLocalGridLocation2) 
            : base(new WorldObjectPedFlowNodeSpec.NodeID(iCrossingID, WorldObjectPedFlowNodeSpec.Type.Crossing))
        {
            m_vGridLocation1 = vLocalGridLocation1;
            m_vGridLocation2 = vLocalGridLocation2;

            WorldGridMath.GetLocalGridMinAndMaxFromGridLocations(m_vGridLocation1, m_vGridLocation2, out m_fMinCrossPosition, out m_fMaxCrossPosition, out m_eDirection);

            m_lst_ePhases = new List<WorldObject.Phase>();
            m_lst_ePhases.Add(WorldObject.Phase.L1);
        }

        public float MinCrossPosition { get { return m_fMinCrossPosition; } }
        public float MaxCrossPosition { get { return m_fMaxCrossPosition; } }

        public Vector2 GridLocation1 { get { return m_vGridLocation1; } }
        public Vector2 GridLocation2 { get { return m_vGridLocation2; } }
        public Direction_2D_Compass Direction { get { return m_eDirection; } }
    };
}
