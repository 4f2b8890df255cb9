/*
 * Base for objects placed on the world grid: it holds a spec, an optional view, a grid origin, a
 * flip flag, two kinds of instance number and a purchase transaction. UniqueInstanceID comes from
 * the static counter s_iPrevInstanceID, while ObjectID_Instance counts per unique world object ID
 * through a static dictionary. The load constructor restores the saved fields and raises both
 * counters past the loaded numbers, then sets the spec and lets subclasses read derived data;
 * WriteData writes the same fields back. Update runs subclass hooks unless a relocation is in
 * progress, and neighbour queries scan the cells just outside the footprint into shared static
 * sets.
 */
using Google.Protobuf;
using RALREVAN.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using Math = System.Math;

namespace RALREVAN.WB
{
    public class WorldObject : IDestroyable, SortableObject
    {
        public enum Phase
        {
            /// <summary>
            /// Ordinals run PL=0, CS=1, BF=2, L1=3 through L12=14, U2=15, U3=16, UF2=17 and UF3=18;
            /// WorldObjectVisualSpec uses them as array indices and bit positions.
            /// </summary>
            PL,
            CS,
            BF,
            L1,
            L2,
            L3,
            L4,
            L5,
            L6,
            L7,
            L8,
            L9,
            L10,
            L11,
            L12,
            U2,
            U3,
            UF2,
            UF3,

            /// <summary>
            /// The named aliases share values with the codes: UpgradingStart and RestoringStart are
            /// both U2, U1 equals L12 (14) and R1Complete equals U3 (16), so PhaseToString prints
            /// U1 as "L12".
            /// </summary>
            Default = L1,
            Placing = PL,
            Construction = CS,
            BuildFinished = BF,
            LevelStart = L1,
            UpgradingStart = U2,
            RestoringStart = U2,
            RestoringEnd = U3,
            RestoreFinishedStart = UF2,
            RestoreFinishedEnd = UF3,
            // The phase before the first of each run, so that adding a level gives its phase:
            // U1 + 2 is U2, R1Complete + 2 is UF2.
            U1 = U2 - 1,
            R1Complete = UF2 - 1
        }

        /// <summary>
        /// Levels a building is switched to by name.
        /// </summary>
        public static class State
        {
            /// <summary>
            /// A landmark whose dependency is restored: not yet restored, and available to restore.
            /// </summary>
            public const int LANDMARK_DEPENDENCY_INACTIVE_AVAILABLE = 2;
        }

        public const string sc_DefaultPhase = "L1";
        public const string sc_PlacingPhase = "PL";
        public const string sc_ConstructionPhase = "CS";
        public const string sc_BuildFinishedPhase = "BF";
        public const string sc_LevelPhasePrefix = "L";
        /// <summary>
        /// Upgrading and restoring share the prefix "U", and "UF" also starts with "U", so a test
        /// on the "U" prefix alone also matches restore-finished phases.
        /// </summary>
        public const string sc_UpgradingPhasePrefix = "U";
        public const string sc_RestoringPhasePrefix = "U";
        public const string sc_RestoreFinishedPhasePrefix = "UF";

        /// <summary>
        /// Maps each unique world object ID to the next ObjectID_Instance to hand out; it is static
        /// and public, so every WorldObject shares it.
        /// </summary>
        public static Dictionary<string, int> s_dct_strObjectID_to_iNextInstanceID = new Dictionary<string, int>();

        public WorldObjectView BaseView { get { return m_pView; } set { m_pView = value; } }
        public WorldObjectSpec BaseSpec => m_pSpec;
        public Vector2i GridLocation => m_vGridLocation;
        public bool Flipped => m_bFlipped;
        protected WorldObject( int iMode, WorldObjectData pData )
        {
            string strUniqueID = pData.UniqueWorldObjectID;
            m_bFlipped = pData.Flipped;
            m_vGridLocation.x = pData.GridX;
            m_vGridLocation.y = pData.GridY;
            m_iUniqueInstanceID = pData.UniqueInstanceID;
            // Keeps the shared counter at least as high as any loaded ID, so the parameterless
            // constructor, which pre-increments, does not reuse one: after loading IDs 5 and 9,
            // the next new object gets 10.
            s_iPrevInstanceID = Math.Max( s_iPrevInstanceID, m_iUniqueInstanceID );
            m_iObjectID_Instance = pData.ObjectIDInstance;
            WorldObjectManager pManager = WorldObjectManager.Get;
            pManager.TempBuildingData.UniqueWorldObjectID = strUniqueID;
            pManager.TempBuildingData.UniqueInstanceID = m_iUniqueInstanceID;
            if (pData.PurchaseTransaction != null)
            {
                m_pPurchaseTransaction = new ResourceCollection( iMode, pData.PurchaseTransaction );
            }

            int iLastObjectID = s_dct_strObjectID_to_iNextInstanceID.TryGetValueOrInsertAndReturnNew( strUniqueID );
            // Raises the per-ID counter past the loaded instance number without ever lowering it:
            // loaded instance 3 with a stored 2 leaves 4, and with a stored 7 leaves 7.
            s_dct_strObjectID_to_iNextInstanceID[strUniqueID] = Math.Max( m_iObjectID_Instance + 1, iLastObjectID );

            // SetSpec allocates a new ObjectID_Instance only when the loaded one is -1, so a saved
            // number is kept.
            SetSpec( WorldObjectSpecManager.Get.GetWorldObjectSpec( strUniqueID ) );
            // Runs after SetSpec so that subclass readers can use BaseSpec.
            ReadDerivedData( iMode, pData.DerivedData );
            if (pData.Size != null)
            {
                // A saved size smaller than the current default art size on either axis, such as a
                // saved 2x2 against art of 3x2, is reported to the restorer.
                if (pData.Size.X < BaseSpec.DefaultArtSpec.Size.x || pData.Size.Y < BaseSpec.DefaultArtSpec.Size.y)
                {
                    GameRestorer.Get.AddWorldObjectWithSizeChange( strUniqueID );
                }
            }
        }

        protected WorldObject( int iUniqueInstanceID )
        {
            // Uses the given ID as it is and leaves the shared counter untouched.
            m_iUniqueInstanceID = iUniqueInstanceID;
        }

        protected WorldObject()
        {
            // Pre-increments the shared counter: it starts at -1, so the first object gets 0, and
            // after ResetPrevInstanceID sets it to 0 the next object gets 1.
            m_iUniqueInstanceID = ++s_iPrevInstanceID;
        }

        private static int s_iPrevInstanceID = -1;

        /// <summary>
        /// These neighbour containers are static and are cleared at the start of each query, so a
        /// later call on any object overwrites a result that is still being held.
        /// </summary>
        private static Dictionary<Direction_2D_Compass, HashSet<WorldObject>> s_dct_eDirection_to_set_pNeighbors = new Dictionary<Direction_2D_Compass, HashSet<WorldObject>>();
        private static HashSet<WorldObject> s_set_pNorthernNeighbors = new HashSet<WorldObject>();
        private static HashSet<WorldObject> s_set_pSouthernNeighbors = new HashSet<WorldObject>();
        private static HashSet<WorldObject> s_set_pEasternNeighbors = new HashSet<WorldObject>();
        private static HashSet<WorldObject> s_set_pWesternNeighbors = new HashSet<WorldObject>();

        public bool IsRelocating => m_bIsRelocating;
        public bool IsShowing => m_bShowing;
        public int UniqueInstanceID => m_iUniqueInstanceID;

        public virtual int MacroSortingDepth
        {
            get
            {
                return m_iMacroSortingDepth;
            }

            set
            {
                m_iMacroSortingDepth = value;
                // Pushes the new depth to the view when one exists; without a view, only the field
                // changes.
                if (m_pView != null)
                {
                    m_pView.SetMacroSortingDepth( m_iMacroSortingDepth, true );
                }
            }
        }

        public int ObjectID_Instance => m_iObjectID_Instance;

        public int CullingGridSize => m_iCullingGridSize;

        public ResourceCollection PurchaseTransaction => m_pPurchaseTransaction;

        public static void ResetPrevInstanceID()
        {
            s_iPrevInstanceID = 0;
        }

        /// <summary>
        /// Mirrors the load constructor field for field. DerivedData is set only when a subclass
        /// returns a message, and Size always comes from the default art spec, which is the same
        /// size the load constructor compares against.
        /// </summary>
        public WorldObjectData WriteData( int iMode )
        {
            WorldObjectData data = new WorldObjectData();
            data.UniqueWorldObjectID = BaseSpec.UniqueWorldObjectID;
            data.Flipped = m_bFlipped;
            data.GridX = m_vGridLocation.x;
            data.GridY = m_vGridLocation.y;
            data.UniqueInstanceID = m_iUniqueInstanceID;
            data.ObjectIDInstance = m_iObjectID_Instance;
            if (m_pPurchaseTransaction != null)
            {
                data.PurchaseTransaction = m_pPurchaseTransaction.WriteData( iMode );
            }

            IMessage msg = WriteDerivedData( iMode );
            if (msg != null)
            {
                data.DerivedData = msg.ToByteString();
            }

            data.Size = BaseSpec.DefaultArtSpec.Size.WriteData();
            return data;
        }

        virtual protected IMessage WriteDerivedData( int iMode )
        {
            return null;
        }

        virtual protected void ReadDerivedData( int iMode, ByteString pData )
        {
        }

        virtual public void Destroy()
        {
            // After this the spec is null, so calls that reach BaseSpec or GetArtSpec would throw.
            RALREVANEngine.SafeDestroy( ref m_pView );
            m_pSpec = null;
        }

        virtual public Phase GetCurrentArtPhase()
        {
            return Phase.L1;
        }

        virtual public Phase GetCurrentGameplayPhase()
        {
            return Phase.L1;
        }

        virtual public void Notify_Selected()
        {
            BaseView.Notify_Selected();
        }

        virtual public void Notify_Deselected()
        {
            BaseView.Notify_Deselected();
        }

        virtual public void Notify_RelocationBegan()
        {
            // Relocation stops Update entirely until Notify_Relocated or Notify_RelocationCanceled
            // clears the flag.
            m_bDisableUpdate = true;
            m_bIsRelocating = true;
        }

        virtual public void Notify_Relocated()
        {
            m_bDisableUpdate = false;
            m_bIsRelocating = false;
        }

        virtual public void Notify_RelocationCanceled()
        {
            m_bDisableUpdate = false;
            m_bIsRelocating = false;
        }

        virtual public void Notify_VacateWorldObjectBegan() { }

        virtual public void Notify_VacateWorldObjectEnded() { }


        public void Update( float fDeltaTime )
        {
            if (m_bDisableUpdate)
            {
                return;
            }

            // UpdateImpl runs whenever updates are enabled; CulledUpdate and the view update run
            // only while showing, and they need a view then, because Show sets the flag even when
            // there is no view.
            UpdateImpl( fDeltaTime );

            if (m_bShowing)
            {
                CulledUpdate( fDeltaTime );
                m_pView.Update( fDeltaTime );
            }
        }

        /// <summary>
        /// The view, if one exists (a border has none), is moved before borders under the new
        /// footprint are cleared, using the size after the flip.
        /// </summary>
        virtual public void SetGridLocationAndFlipStatus( Vector2i vGridLocation, bool bFlipped )
        {
            m_vGridLocation = vGridLocation;
            m_bFlipped = bFlipped;
            if (m_pView != null)
            {
                m_pView.SetViewPositionFromGridLocationAndFlipStatus( vGridLocation, m_bFlipped );
            }
            // GetCurrentSize reads the flip flag just stored, so borders are cleared under the
            // footprint in its new orientation.
            WorldObjectManager.Get.ClearBordersUnderObject( vGridLocation, GetCurrentSize() );
        }

        virtual public void RefreshView()
        {
            // Requires a view, unlike SetGridLocationAndFlipStatus.
            m_pView.SetViewPositionFromGridLocationAndFlipStatus( m_vGridLocation, m_bFlipped );
        }

        virtual public void HandleInput_TouchDown( out bool bObjectShouldBecomeSelected )
        {
            bObjectShouldBecomeSelected = false;
        }

        virtual public bool IsInteractableByClicking()
        {
            return false;
        }

        public void Show()
        {
            m_bShowing = true;
            if (m_pView != null)
            {
                m_pView.Show();
            }
        }

        public void Hide()
        {
            m_bShowing = false;
            if (m_pView != null)
            {
                m_pView.Hide();
            }
        }

        public Vector2 LocalToWorld( Vector2 vLocalGridLocation )
        {
            // The flip step is applied to the local offset before the grid origin is added;
            // WorldToLocal subtracts the origin first and then applies the same step.
            RALREVAN.Util.Math.SwapComponents( ref vLocalGridLocation, Flipped );
            return new Vector2( m_vGridLocation.x + vLocalGridLocation.x, m_vGridLocation.y + vLocalGridLocation.y );
        }

        public Vector2 WorldToLocal( Vector2 vWorldGridLocation )
        {
            Vector2 vLocalGridLocation = new Vector2( vWorldGridLocation.x - m_vGridLocation.x, vWorldGridLocation.y - m_vGridLocation.y );
            RALREVAN.Util.Math.SwapComponents( ref vLocalGridLocation, Flipped );
            return vLocalGridLocation;
        }

        public Dictionary<Direction_2D_Compass, HashSet<WorldObject>> GetNeighbors()
        {
            // Returns the shared static dictionary holding the shared per-direction sets, with
            // only the directions that have at least one neighbour; clearing it first lets Add run
            // without duplicate-key errors.
            s_dct_eDirection_to_set_pNeighbors.Clear();

            HashSet<WorldObject> set_pNorthernNeighbors = GetNorthernNeighbors();
            if (set_pNorthernNeighbors.Count > 0)
            {
                s_dct_eDirection_to_set_pNeighbors.Add( Direction_2D_Compass.North, set_pNorthernNeighbors );
            }

            HashSet<WorldObject> set_pSouthernNeighbors = GetSouthernNeighbors();
            if (set_pSouthernNeighbors.Count > 0)
            {
                s_dct_eDirection_to_set_pNeighbors.Add( Direction_2D_Compass.South, set_pSouthernNeighbors );
            }

            HashSet<WorldObject> set_pWesternNeighbors = GetWesternNeighbors();
            if (set_pWesternNeighbors.Count > 0)
            {
                s_dct_eDirection_to_set_pNeighbors.Add( Direction_2D_Compass.West, set_pWesternNeighbors );
            }

            HashSet<WorldObject> set_pEasternNeighbors = GetEasternNeighbors();
            if (set_pEasternNeighbors.Count > 0)
            {
                s_dct_eDirection_to_set_pNeighbors.Add( Direction_2D_Compass.East, set_pEasternNeighbors );
            }

            return s_dct_eDirection_to_set_pNeighbors;
        }

        public HashSet<WorldObject> GetNorthernNeighbors()
        {
            s_set_pNorthernNeighbors.Clear();

            //Go left to right along the northern border of the building
            Vector2i vSize = GetCurrentSize();
            // The northern strip is the row just above the footprint: at (4,4) with size 3x2 it
            // checks (4,6), (5,6) and (6,6), and an object covering several of these cells is
            // added once.
            Vector2i vOffsetFromLocalToWorld = new Vector2i( 0, vSize.y );
            for (int i = 0; i < vSize.x; i++)
            {
                WorldObject pWorldObj = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( GridLocation + vOffsetFromLocalToWorld + new Vector2i( i, 0 ) );
                if (pWorldObj != null && pWorldObj != this)
                {
                    s_set_pNorthernNeighbors.Add( pWorldObj );
                }
            }


            return s_set_pNorthernNeighbors;
        }

        public HashSet<WorldObject> GetSouthernNeighbors()
        {
            s_set_pSouthernNeighbors.Clear();

            //Go left to right along the Southern border of the building
            Vector2i vOffsetFromLocalToWorld = new Vector2i( 0, -1 );
            // The southern strip is row y-1, across the footprint's width.
            for (int i = 0; i < GetCurrentSize().x; i++)
            {
                WorldObject pWorldObj = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( GridLocation + vOffsetFromLocalToWorld + new Vector2i( i, 0 ) );
                if (pWorldObj != null && pWorldObj != this)
                {
                    s_set_pSouthernNeighbors.Add( pWorldObj );
                }
            }

            return s_set_pSouthernNeighbors;
        }

        public HashSet<WorldObject> GetEasternNeighbors()
        {
            s_set_pEasternNeighbors.Clear();

            //Go Top to Bottom along the Eastern border of the building
            Vector2i vSize = GetCurrentSize();
            // The eastern strip is the column at x plus width, from y to y plus height minus one.
            Vector2i vOffsetFromLocalToWorld = new Vector2i( vSize.x, 0 );
            for (int i = 0; i < vSize.y; i++)
            {
                WorldObject pWorldObj = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( GridLocation + vOffsetFromLocalToWorld + new Vector2i( 0, i ) );
                if (pWorldObj != null && pWorldObj != this)
                {
                    s_set_pEasternNeighbors.Add( pWorldObj );
                }
            }

            return s_set_pEasternNeighbors;
        }

        public HashSet<WorldObject> GetWesternNeighbors()
        {
            s_set_pWesternNeighbors.Clear();

            //Go Top to Bottom along the western border of the building
            Vector2i vOffsetFromLocalToWorld = new Vector2i( -1, 0 );
            // The western strip is column x-1, across the footprint's height.
            for (int i = 0; i < GetCurrentSize().y; i++)
            {
                WorldObject pWorldObj = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation( GridLocation + vOffsetFromLocalToWorld + new Vector2i( 0, i ) );
                if (pWorldObj != null && pWorldObj != this)
                {
                    s_set_pWesternNeighbors.Add( pWorldObj );
                }
            }

            return s_set_pWesternNeighbors;
        }

        public Vector2i GetCurrentSize()
        {
            // A flipped object swaps width and height: art of 3x2 occupies 2x3.
            if (m_bFlipped)
            {
                Vector2i vArt = GetArtSpec().Size;
                return new Vector2i( vArt.y, vArt.x );
            }
            return GetArtSpec().Size;
        }

        virtual public WorldObjectArtSpec GetArtSpec()
        {
            // Virtual, so subclasses can swap the art spec, and the current size and the culling
            // grid size follow it.
            return BaseSpec.DefaultArtSpec;
        }

        public static string PhaseToString( Phase ePhase )
        {
            switch (ePhase)
            {
                case Phase.PL:
                    return sc_PlacingPhase;
                case Phase.CS:
                    return sc_ConstructionPhase;
                case Phase.BF:
                    return sc_BuildFinishedPhase;
                case Phase.L1:
                    return sc_DefaultPhase;
                case Phase.L2:
                    return "L2";
                case Phase.L3:
                    return "L3";
                case Phase.L4:
                    return "L4";
                case Phase.L5:
                    return "L5";
                case Phase.L6:
                    return "L6";
                case Phase.L7:
                    return "L7";
                case Phase.L8:
                    return "L8";
                case Phase.L9:
                    return "L9";
                case Phase.L10:
                    return "L10";
                case Phase.L11:
                    return "L11";
                case Phase.L12:
                    return "L12";
                case Phase.U2:
                    return "U2";
                case Phase.U3:
                    return "U3";
                case Phase.UF2:
                    return "UF2";
                case Phase.UF3:
                    return "UF3";
            }
            // Phase values outside the listed codes, such as an arbitrary integer cast, give null.
            return null;
        }

        protected void InitializeObject( WorldObjectSpec pSpec )
        {
            SetSpec( pSpec );

            // Replaces any earlier purchase transaction with the spec's next one.
            m_pPurchaseTransaction = m_pSpec.GetNextPurchaseTransaction();
        }

        virtual protected void UpdateImpl( float fDeltaTime )
        {
        }

        virtual protected void CulledUpdate( float fDeltaTime )
        {
        }

        virtual protected void ChangeObjectSpec( WorldObjectSpec pSpec )
        {
            // Clearing the instance number first makes SetSpec allocate a fresh one under the new
            // spec's ID; without this, the old spec's number would be kept.
            m_iObjectID_Instance = -1;
            InitializeObject( pSpec );

            // The save is requested after the switch, with the new spec's save context.
            GameSaver.Get.RequestSave( BaseSpec.WorldObjectSaveContext );
        }

        protected void SetSpec( WorldObjectSpec pSpec )
        {
            m_pSpec = pSpec;
            if (m_iObjectID_Instance == -1)
            {
                // Takes the current per-ID counter and then increments it: a counter of 4 gives
                // instance 4 and leaves the counter at 5.
                m_iObjectID_Instance = s_dct_strObjectID_to_iNextInstanceID.TryGetValueOrInsertAndReturnNew( pSpec.UniqueWorldObjectID );
                s_dct_strObjectID_to_iNextInstanceID[pSpec.UniqueWorldObjectID]++;
            }
            // Read after m_pSpec is set, because GetArtSpec goes through BaseSpec.
            m_iCullingGridSize = GetArtSpec().CullingGridSize;
        }


        private int m_iMacroSortingDepth;

        private WorldObjectView m_pView;
        private WorldObjectSpec m_pSpec;

        /// <summary>
        /// Stays (-1,-1) until the object is placed or loaded.
        /// </summary>
        protected Vector2i m_vGridLocation = new Vector2i( -1, -1 );
        private bool m_bFlipped = false;

        private bool m_bShowing = true;

        private bool m_bDisableUpdate;

        private int m_iUniqueInstanceID = -1;
        /// <summary>
        /// -1 marks an instance number not yet assigned, which SetSpec checks.
        /// </summary>
        private int m_iObjectID_Instance = -1;

        private bool m_bIsRelocating;

        private int m_iCullingGridSize;

        private ResourceCollection m_pPurchaseTransaction;
    }
}
