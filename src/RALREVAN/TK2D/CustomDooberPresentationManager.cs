/*
 * Runs a set of active doober presentations each frame and retires the ones that report they are
 * finished. Update calls each presentation's Update, collects those that return true into a side
 * list, and only after the loop destroys them and removes them from the active list.
 * CreatePresentation_Explode_Float_Seek splits a resource amount into shares, asks
 * ResourceDooberManager to spawn doobers for each share at one screen point, and registers a
 * single presentation over all of them. CancelAllPresentations destroys and empties the active
 * list.
 */
using System;
using System.Collections.Generic;
using RALREVAN;
#region MTLTK2D
using UnityEngine;
#endregion //MTLTK2D

namespace RALREVAN.TK2D
{
    public class CustomDooberPresentationManager : GameComponent
    {
        #region Public_Member_Functions - STANDARD HEADER

        public CustomDooberPresentationManager()
        {
            s_instance = this;
        }
        ~CustomDooberPresentationManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion //Public_Member_Functions


        #region Public_Member_Properties - STANDARD HEADER

        public static CustomDooberPresentationManager Get
        {
            get { return s_instance; }
        }
        #endregion //Public_Member_Properties



        #region GameComponent
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            //Routines will be sloughed when they return true

            List<CustomDooberPresentation> lst_pPresentations_Sloughed = null;
            // The side list is only allocated once some presentation finishes, so frames in which
            // nothing finishes allocate nothing.
            foreach (CustomDooberPresentation pPresentation in m_lst_pPresentations)
            {
                Boolean bShouldBeSlouged = pPresentation.Update(fDeltaTime);
                if (bShouldBeSlouged)
                {
                    if (lst_pPresentations_Sloughed == null)
                        lst_pPresentations_Sloughed = new List<CustomDooberPresentation>();

                    lst_pPresentations_Sloughed.Add(pPresentation);
                }
            }

            //All of this to avoid a foreach-while-iterating error
            if (lst_pPresentations_Sloughed != null)
                foreach (CustomDooberPresentation pPresentation in lst_pPresentations_Sloughed)
                {
                    // Each finished presentation is destroyed before it leaves the list, so it is
                    // not updated again from the next frame on.
                    pPresentation.Destroy();
                    m_lst_pPresentations.Remove(pPresentation);
                }
        }
        #endregion //GameComponent


        #region Public_Interface
        public void CancelAllPresentations()
        {
            // Every active presentation is destroyed and the list emptied, whether or not it had
            // finished.
            RALREVANEngine.SafeDestroyAndClear(m_lst_pPresentations);
        }
        #endregion //Public_Interface


        #region Presentations
        /// <summary>
        /// Creates iNumDoobers spawns, each given a share of the amount, and returns every doober
        /// created. Shares are split so the last spawn takes the remainder: for 10 over 3, the loop
        /// gives 10/3=3 (7 left), 7/2=3 (4 left), then 4/1=4, totalling 10. When the amount is
        /// smaller than the count, early shares are zero: 2 over 3 gives 0, 1, 1. A count of zero
        /// creates nothing.
        /// </summary>
        protected List<ResourceDoober> CreatePresentation_Explode_Float_Seek(String strResourceCode, Int64 iResourceCount, Int32 iNumDoobers, String strDooberContext, JSON_Tuning_TK2D.JSON_CustomDooberPresentation_Explode_Float_Seek jConfig, Vector2 vPos_Spawn)
        {
            List<ResourceDoober> lst_pDoobers = new List<ResourceDoober>();

            ResourceCollection pResourceCollection;

            for (Int32 i = 0; i < iNumDoobers; i++)
            {
                Int32 iNumLeft = iNumDoobers - i;
                // Dividing the remaining amount by the spawns still to come keeps every share
                // within one of the others, with no loss from rounding.
                Int64 iNextResourceCount = iResourceCount / iNumLeft;

                pResourceCollection = new ResourceCollection(strResourceCode, iNextResourceCount);

                //Because the context may already exist it will not be overwritten (but it will be added to)
                List<ResourceDoober> lst_pDoobersCreated = ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(vPos_Spawn, pResourceCollection, strDooberContext);

                lst_pDoobers.AddRange(lst_pDoobersCreated);

                iResourceCount -= iNextResourceCount;
            }

            // The presentation is registered even when no doobers were created, and from the next
            // Update on it runs with the others.
            RegisterPresentation(new CustomDooberPresentation_Explode_Float_Seek(lst_pDoobers, jConfig));

            return lst_pDoobers;
        }
        #endregion //Presentations


        #region Protected_Methods
        /// <summary>
        /// Subclasses use this to add presentations; each one is then updated every frame until its
        /// Update returns true or all presentations are cancelled.
        /// </summary>
        protected void RegisterPresentation(CustomDooberPresentation pPresentation)
        {
            m_lst_pPresentations.Add(pPresentation);
        }
        #endregion //Protected_Methods


        #region Private_Members

        private static CustomDooberPresentationManager s_instance;

        private List<CustomDooberPresentation> m_lst_pPresentations = new List<CustomDooberPresentation>();
        #endregion //Private_Members
    }
}
