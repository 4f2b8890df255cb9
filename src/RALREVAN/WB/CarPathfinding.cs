/*
 * Finds a route of road connections between two road points with a best-first search over a
 * score-keyed open list. CreatePath seeds the search from the start point, then repeatedly pops
 * the cheapest step with GetNextStep and expands it with AddConnectionsToOpenList, which passes
 * each outgoing connection to AddPointToList to be scored and queued. All search state lives in
 * static fields shared by every call. The open list and the best-score table are cleared before
 * CreatePath returns, and step objects and bucket lists are recycled through two queues instead of
 * being reallocated.
 */
using System.Collections.Generic;
using RALREVAN;
using UnityEngine;

namespace RALREVAN.WB
{
    public class CarPathfinding
    {
        /// <summary>
        /// One node of the search: the point reached, the connection used to reach it, the step it
        /// came from, and the road object whose footprint covers the point. The chain of previous
        /// steps is what CreatePath walks back along to build the result.
        /// </summary>
        private class PathStep
        {
            public RoadObject pRoadObject;
            public RoadFlowManager.RoadPoint pPoint;
            public RoadFlowManager.RoadPointConnection pConnection;
            public PathStep pPreviousStep;

            public PathStep(RoadObject pRoadObject, RoadFlowManager.RoadPoint pPoint, RoadFlowManager.RoadPointConnection pConnection, PathStep pPreviousStep)
            {
                Reset(pRoadObject, pPoint, pConnection, pPreviousStep);
            }

            public void Reset(RoadObject pRoadObject, RoadFlowManager.RoadPoint pPoint, RoadFlowManager.RoadPointConnection pConnection, PathStep pPreviousStep)
            {
                this.pRoadObject = pRoadObject;
                this.pPoint = pPoint;
                this.pConnection = pConnection;
                this.pPreviousStep = pPreviousStep;
            }

            /// <summary>
            /// Drops all references before the step goes into the reuse queue, so a cached step
            /// keeps no nodes from an earlier search alive.
            /// </summary>
            public void Clear()
            {
                pRoadObject = null;
                pPoint = null;
                pConnection = null;
                pPreviousStep = null;
            }
        }

        /// <summary>
        /// Open list bucketed by score. SortedList keeps its keys ascending, so the first entry
        /// always holds the cheapest steps, and steps with equal scores share one list.
        /// </summary>
        private static SortedList<int, List<PathStep>> s_pOpenList = new SortedList<int, List<PathStep>>();
        /// <summary>
        /// Lowest score recorded so far for each point that has entered the open list.
        /// AddPointToList uses it to drop worse routes and replace queued ones with better ones.
        /// </summary>
        private static Dictionary<RoadFlowManager.RoadPoint, int> s_dct_pUsedPoints = new Dictionary<RoadFlowManager.RoadPoint, int>();
        /// <summary>
        /// Emptied bucket lists waiting to be reused.
        /// </summary>
        private static Queue<List<PathStep>> s_pathCache = new Queue<List<PathStep>>();
        /// <summary>
        /// Cleared steps waiting to be reused by GetPathStep.
        /// </summary>
        private static Queue<PathStep> s_stepCache = new Queue<PathStep>();

        private static PathStep GetPathStep(RoadFlowManager.RoadPoint pPoint, RoadFlowManager.RoadPointConnection pConnection, PathStep pPreviousStep)
        {
            // The road object is found by the grid cell of the point's location. The as cast
            // leaves it null when the object there is not a RoadObject.
            RoadObject pRoadObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(pPoint.vLocation.ToV2I()) as RoadObject;

            if (s_stepCache.Count == 0)
            {
                return new PathStep(pRoadObject, pPoint, pConnection, pPreviousStep);
            }
            {
                // Reuses a cached step. Reset overwrites every field, so nothing from the previous
                // search carries over.
                PathStep pStep = s_stepCache.Dequeue();
                pStep.Reset(pRoadObject, pPoint, pConnection, pPreviousStep);
                return pStep;
            }
        }

        public static List<RoadFlowManager.RoadPointConnection> CreatePath(RoadFlowManager.RoadPoint pStartPoint, RoadFlowManager.RoadPoint pEndPoint)
        {
            int iRunningDistance = 0;
            // The start step has no connection and no previous step. That null previous link is
            // what stops the path walk below.
            PathStep pCurrentStep = GetPathStep(pStartPoint, null, null);
            AddConnectionsToOpenList(pCurrentStep, pEndPoint, iRunningDistance);

            while (s_pOpenList.Count > 0)
            {
                // iRunningDistance becomes the popped bucket's key, which already includes the
                // estimate added when that step was scored.
                pCurrentStep = GetNextStep(out iRunningDistance);
                // This is a reference comparison. The search stops the first time the end point is
                // popped, not when it is first queued.
                if (pCurrentStep.pPoint == pEndPoint)
                {
                    break;
                }

                AddConnectionsToOpenList(pCurrentStep, pEndPoint, iRunningDistance);
            }

            // Static state is cleared on both success and failure, so the next call starts empty.
            s_pOpenList.Clear();
            s_dct_pUsedPoints.Clear();
            // Reached when the open list ran dry without popping the end point, for example when
            // the start point has no connections and is not itself the end.
            if (pCurrentStep.pPoint != pEndPoint) { return null; }

            List<RoadFlowManager.RoadPointConnection> lst_pPath = new List<RoadFlowManager.RoadPointConnection>();
            // Walks back from the end step. The result is ordered from end to start, with one
            // connection for each step except the start step. A start equal to the end with
            // nothing popped gives an empty list.
            while (pCurrentStep.pPreviousStep != null)
            {
                lst_pPath.Add(pCurrentStep.pConnection);
                PathStep pParentStep = pCurrentStep;
                pCurrentStep = pCurrentStep.pPreviousStep;
                pParentStep.Clear();
                s_stepCache.Enqueue(pParentStep);
            }
            return lst_pPath;
        }

        private static void AddPointToList(RoadFlowManager.RoadPointConnection pConnection, RoadFlowManager.RoadPoint pTarget, PathStep pCurrentStep, int iRunningDistance)
        {
            RoadFlowManager.RoadPoint pEndPoint = pConnection.pEndPoint;

            // Destroyed points are never queued, so routes never pass through them.
            if (pEndPoint.bDestroyed) { return; }

            List<PathStep> pEstimatedDistanceList;

            // We use the greedy Manhattan distance to the target as the guess.
            Vector2 vDelta = pTarget.vLocation - pEndPoint.vLocation;
            float fDistance = Mathf.Abs(vDelta.x) + Mathf.Abs(vDelta.y);

            // Score is the key of the step being expanded plus the connection weight plus the
            // Manhattan estimate, truncated to an int. Example: expanding a step with key 8 over a
            // connection of weight 2, to a point 3 across and 1 down from the target, gives 8 + 2
            // + 4 = 14.
            int iNewDistance = iRunningDistance + pConnection.iWeight + (int)fDistance;
            if (s_dct_pUsedPoints.ContainsKey(pEndPoint))
            {
                // Only a strictly lower score replaces the queued step. An equal or higher score
                // returns without queuing anything.
                if (iNewDistance < s_dct_pUsedPoints[pEndPoint])
                {
                    int iOldDistance = s_dct_pUsedPoints[pEndPoint];
                    pEstimatedDistanceList = s_pOpenList[iOldDistance];
                    // Removes the older, more expensive step for this point from its bucket and
                    // recycles it before the new step is added.
                    for (int i = 0; i < pEstimatedDistanceList.Count; i++)
                    {
                        if (pEstimatedDistanceList[i].pPoint == pEndPoint)
                        {
                            PathStep pStep = pEstimatedDistanceList[i];
                            pStep.Clear();
                            s_stepCache.Enqueue(pStep);
                            pEstimatedDistanceList.RemoveAt(i);
                            break;
                        }
                    }
                    // An emptied bucket has to leave the sorted list, or GetNextStep would take it
                    // as cheapest and index into an empty list.
                    if (pEstimatedDistanceList.Count == 0) { s_pOpenList.Remove(iOldDistance); s_pathCache.Enqueue(pEstimatedDistanceList); }

                    s_dct_pUsedPoints[pEndPoint] = iNewDistance;
                }
                else
                {
                    return;
                }
            }
            else
            {
                s_dct_pUsedPoints.Add(pEndPoint, iNewDistance);
            }

            if (s_pOpenList.TryGetValue(iNewDistance, out pEstimatedDistanceList))
            {
                pEstimatedDistanceList.Add(GetPathStep(pEndPoint, pConnection, pCurrentStep));
            }
            else
            {
                // A new bucket is taken from the reuse queue when one is waiting.
                if (s_pathCache.Count > 0)
                {
                    pEstimatedDistanceList = s_pathCache.Dequeue();
                }
                else
                {
                    pEstimatedDistanceList = new List<PathStep>();
                }

                pEstimatedDistanceList.Add(GetPathStep(pEndPoint, pConnection, pCurrentStep));
                s_pOpenList.Add(iNewDistance, pEstimatedDistanceList);
            }
        }

        private static PathStep GetNextStep(out int iRunningDistance)
        {
            // Precondition: the open list is not empty. CreatePath checks this before every call.
            IEnumerator<KeyValuePair<int, List<PathStep>>> pEnumerator = s_pOpenList.GetEnumerator();
            pEnumerator.MoveNext();

            KeyValuePair<int, List<PathStep>> pValues = pEnumerator.Current;
            List<PathStep> pEstimatedDistanceList = pValues.Value;
            // Takes the last step of the cheapest bucket, so among equal scores the most recently
            // added step is expanded first.
            int iIndex = pEstimatedDistanceList.Count - 1;

            PathStep pStep = pEstimatedDistanceList[iIndex];
            pEstimatedDistanceList.RemoveAt(iIndex);
            iRunningDistance = pEnumerator.Current.Key;

            if (pEstimatedDistanceList.Count == 0)
            {
                // The emptied bucket is removed and recycled, as in AddPointToList.
                s_pOpenList.Remove(iRunningDistance);
                s_pathCache.Enqueue(pEstimatedDistanceList);
            }

            return pStep;
        }

        private static void AddConnectionsToOpenList(PathStep pCurrentStep, RoadFlowManager.RoadPoint pTarget, int iRunningDistance)
        {
            RoadFlowManager.RoadPoint pPoint = pCurrentStep.pPoint;
            // Every outgoing connection is offered to AddPointToList, which skips destroyed points
            // and scores that are not an improvement.
            foreach (RoadFlowManager.RoadPointConnection pConnection in pPoint.lst_pConnections)
            {
                AddPointToList(pConnection, pTarget, pCurrentStep, iRunningDistance);
            }
        }
    }
}
