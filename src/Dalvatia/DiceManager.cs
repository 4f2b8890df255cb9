using UnityEngine;
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.Util;
using Google.Protobuf;

namespace Dalvatia
{
    /// <summary>
    /// Where the monopoly-specificness goes into the base class dice manager
    /// </summary>
    public abstract class DiceManager : GameComponent
    {
        private const float m_fMaxWaitTime = 1.0f;
        private const float m_fForceMultiplier = 10.0f;

        /// <summary>
        /// Access the singleton.
        /// </summary>
        public static DiceManager Get { get { return s_instance; } }
        private static DiceManager s_instance = null;

        private GameObject m_pEnvironment;
        private GameObject m_pCamera;
        private bool m_bIsRolling;
        private JSON_DiceRolls.JSON_DiceFrame[] m_ary_pDiceFrames;
        private float m_fElapsedTime;
        private int[] m_ary_iDiceValues;
        private List<GameObject> m_lst_pDice = new List<GameObject>();
        private int m_iForcedTotal = -1;
        private System.Text.StringBuilder m_strLog = new System.Text.StringBuilder();
        private System.Diagnostics.Stopwatch m_pStopWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Constructor
        /// </summary>
        public DiceManager() : base()
        {
            // The most recently built instance becomes the singleton, and the finalizer clears it if it is still the singleton.
            s_instance = this;
        }

        ~DiceManager()
        {
            if (object.ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// For Saving and Loading so it can know it needs to save
        /// </summary>
        protected abstract void RequestSave();

        /// <summary>
        /// What we can turn into a save string or the like
        /// </summary>
        /// <param name="pMessage"></param>
        /// <param name="iMode"></param>
        public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            // Mode 1 skips dice data both here and in ReadFromRestoreCode, so the two stay in
            // step.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            DiceManager_MonopolyData managerMonopolyData = new DiceManager_MonopolyData();
            if (m_ary_iDiceValues != null)
            {
                byte[] diceValues = new byte[m_ary_iDiceValues.Length];
                for (int i = 0; i < m_ary_iDiceValues.Length; ++i)
                {
                    // Each value is cast to one byte. This is fine because die values are 1 to 6.
                    diceValues[i] = (byte)m_ary_iDiceValues[i];
                }
                managerMonopolyData.DiceValues = Google.Protobuf.ByteString.CopyFrom(diceValues);
            }
            WriteDataToContext(pMessage, managerMonopolyData.ToByteString());
        }
        protected abstract Google.Protobuf.ByteString ReadDataFromContext(Google.Protobuf.IMessage pMessage);

        protected abstract void WriteDataToContext(Google.Protobuf.IMessage pMessage, Google.Protobuf.ByteString pBytes);

        public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            DiceManager_MonopolyData managerMonopolyData = new DiceManager_MonopolyData();
            managerMonopolyData.MergeFrom(ReadDataFromContext(pMessage));

            // When the saved data holds no values, the values already in memory are kept.
            if (managerMonopolyData.DiceValues.Length > 0)
            {
                m_ary_iDiceValues = new int[managerMonopolyData.DiceValues.Length];
                byte[] diceValues = new byte[managerMonopolyData.DiceValues.Length];
                managerMonopolyData.DiceValues.CopyTo(diceValues, 0);
                for (int i = 0; i < diceValues.Length; ++i)
                {
                    m_ary_iDiceValues[i] = diceValues[i];
                }
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="fDeltaTime">Change in time since the last call to Update</param>
        public override void Update(float fDeltaTime)
        {
            if (m_bIsRolling)
            {
                UpdateAnimatedRoll();
            }
        }

        /// <summary>
        /// Start dice roll
        /// </summary>
        public void RollDice(int iNumDice, int iForcedTotal, bool bForceDoubles, bool bForceNonDoubles)
        {
            // Don't re-roll for the duration of the animation
            if (m_bIsRolling)
            {
                return;
            }

            // Destroys the previous dice, environment and camera and resets the rolling flag, so a
            // new roll always starts from an empty dice list.
            ClearDice();

            m_pEnvironment = Prefabs.Get.DiceEnvironment.InstantiateFromPrefab();
            m_pCamera = Prefabs.Get.DiceCamera.InstantiateFromPrefab();

            // Set before the animation exists. Only a non-negative forced total goes on to pick
            // values, frames and dice below.
            m_bIsRolling = iForcedTotal >= 0;

            // See which type of roll we will do
            if (iForcedTotal >= 0)
            {
                m_iForcedTotal = iForcedTotal;
                SetupAnimatedRoll(iNumDice, m_iForcedTotal, bForceDoubles, bForceNonDoubles);
            }
        }

        /// <summary>
        /// Clean up the dice
        /// </summary>
        public void ClearDice()
        {
            // Tracked coroutines are stopped before the dice are destroyed, so a running slide
            // never touches destroyed objects.
            StopAllTrackedCoroutines();

            RALREVANEngine.SafeDestroyAndClear(m_lst_pDice);
            RALREVANEngine.SafeDestroy(ref m_pEnvironment);
            RALREVANEngine.SafeDestroy(ref m_pCamera);

            m_bIsRolling = false;
        }

        /// <summary>
        /// What's the current value of the dice
        /// we currently roll
        /// </summary>
        /// <returns></returns>
        public int GetValueOfCurrentRoll()
        {
            int iValue = 0;

            if (m_ary_iDiceValues != null)
            {
                foreach (int iDice in m_ary_iDiceValues)
                {
                    iValue += iDice;
                }
            }

            return iValue;
        }

        /// <summary>
        /// Did the roll have doubles?
        /// </summary>
        /// <returns>True if the current roll has doubles</returns>
        public bool DoesCurrentRollHaveDoubles()
        {
            if (m_ary_iDiceValues == null)
            {
                return false;
            }

            // Only the first two dice are compared, so this needs at least two values.
            return m_ary_iDiceValues[0] == m_ary_iDiceValues[1];
        }

        /// <summary>
        /// Hold up Coroutine execution until the dice stop "rolling"
        /// </summary>
        public System.Collections.IEnumerator WaitForSettle()
        {
            // If quick dice option is on, we speed up time for the duration of the animation
            if (DebugOptions.Get.QuickDice)
            {
                // Speeds up Unity time for the roll only. The previous scale is set back once the
                // rolling flag clears.
                Time.timeScale = m_fForceMultiplier * JSONData.Get.BoardGame.DiceSpeedMultiplier;
            }

            // Polls once per frame. It only ends when the playback or ClearDice clears the flag.
            while (m_bIsRolling)
            {
                yield return CoroutineCaches.NextFrame;
            }

            if (DebugOptions.Get.QuickDice)
            {
                Time.timeScale = 1.0f * JSONData.Get.BoardGame.DiceSpeedMultiplier;
            }
        }

        /// <summary>
        /// Move the dice offscreen to the side
        /// </summary>
        /// <param name="bInstantaneous">If True, move the dice instantly instead of over time</param>
        public System.Collections.IEnumerator MoveDiceToTheSide(bool bInstantaneous = false)
        {
            // Worked example: a slide time of 1.0 with a speed multiplier of 2 lasts 0.5 s. With
            // quick dice it lasts 0.05 s.
            float fDuration = JSONData.Get.BoardGame.Time_DiceSlide / JSONData.Get.BoardGame.DiceSpeedMultiplier *
                (!DebugOptions.Get.QuickDice ? 1.0f : 0.1f);

            Progressor_0to1 pProgressor = new Progressor_0to1(fDuration);

            int iNumDice = m_lst_pDice.Count;
            Vector3[] ary_v3InitialPositions = new Vector3[iNumDice];
            Vector3[] ary_v3EndPositions = new Vector3[iNumDice];
            Vector3[] ary_v3InitialScales = new Vector3[iNumDice];
            Vector3[] ary_v3EndScales = new Vector3[iNumDice];

            Vector3 v3CenterEndPos = JSONData.Get.BoardGame.WorldPositions.DiceMove_EndPosition.V3;
            Vector3 v3EndSeparation = JSONData.Get.BoardGame.WorldPositions.DiceMove_Separation.V3;
            Vector3 v3EndScale = JSONData.Get.BoardGame.WorldPositions.DiceMove_EndScale.V3;

            // Cache initial dice position and calculate end position for each die
            for (int iDiceIter = 0; iDiceIter < iNumDice; ++iDiceIter)
            {
                // Made kinematic so physics does not fight the scripted move.
                m_lst_pDice[iDiceIter].GetComponent<Rigidbody>().isKinematic = true;
                ary_v3InitialPositions[iDiceIter] = m_lst_pDice[iDiceIter].transform.position;
                ary_v3EndPositions[iDiceIter] = v3CenterEndPos + (v3EndSeparation * iDiceIter);
                ary_v3InitialScales[iDiceIter] = m_lst_pDice[iDiceIter].transform.localScale;
                ary_v3EndScales[iDiceIter] = v3EndScale;
            }

            // The do-while always runs at least once. When bInstantaneous is set, the whole
            // duration is fed in at once, so the dice reach the end pose in a single pass.
            do
            {
                pProgressor.Update(bInstantaneous ? fDuration : RALREVANEngine.Get.DeltaTime);

                for (int iDiceIter = 0; iDiceIter < iNumDice; ++iDiceIter)
                {
                    float fCurvePos = Math.MapToSinusoid(pProgressor.Progress, 1.0f, Math.SinusoidShape.AccelAndDecel);
                    Vector3 v3NewPos = Math.GetInterpolatedVectorPosition(ary_v3InitialPositions[iDiceIter], ary_v3EndPositions[iDiceIter], fCurvePos);
                    Vector3 v3NewScale = Math.GetInterpolatedVectorPosition(ary_v3InitialScales[iDiceIter], ary_v3EndScales[iDiceIter], fCurvePos);

                    m_lst_pDice[iDiceIter].transform.position = v3NewPos;
                    m_lst_pDice[iDiceIter].transform.localScale = v3NewScale;
                }
                yield return CoroutineCaches.NextFrame;
            }
            while (!pProgressor.Finished);

            yield break;
        }

        /// <summary>
        /// For visually displaying what the dice will look like in their final state
        /// with the proper number of dice
        /// </summary>
        /// <param name="iNumDice"></param>
        public System.Collections.IEnumerator ShowDiceInEndPosition(int iNumDice)
        {
            // Rebuilds the dice at rest from the stored values, for example after a restore. Any
            // recorded animation works, because CreateAndTransformDie rigs each die to its value.
            ClearDice();

            m_pEnvironment = Prefabs.Get.DiceEnvironment.InstantiateFromPrefab();
            m_pCamera = Prefabs.Get.DiceCamera.InstantiateFromPrefab();

            // Set the animation; use a random one...
            int iWhichRoll = Math.GetRandomValueInRange(0, JSONData.Get.DiceRolls.AnimatedDiceRolls[iNumDice.ToString()].Length - 1);
            m_ary_pDiceFrames = JSONData.Get.DiceRolls.AnimatedDiceRolls[iNumDice.ToString()][iWhichRoll];

            // Get the number of frames so we can find the last one
            int iNumFrames = m_ary_pDiceFrames.Length;

            // We need each die individually to set its own rotation, so assume the list is already full
            // even though we haven't completed the spinning animation until later. That lets determine
            // what side it's resting on and manipulate the dice as needed.
            for (int iDiceIter = 0; iDiceIter < iNumDice; ++iDiceIter)
            {  
                // m_ary_iDiceValues must already hold at least iNumDice entries.
                GameObject pCurDie = CreateAndTransformDie(iDiceIter, m_ary_iDiceValues[iDiceIter]);

                // Change it's position the last frame of the animated dice animation, -1 for 0 indexed
                // Then set the rotation appropriately. This should show the die at rest in its end position.
                pCurDie.transform.position = m_ary_pDiceFrames[iNumFrames - 1].Dice[iDiceIter].GetPosition();
                pCurDie.transform.rotation = m_ary_pDiceFrames[iNumFrames - 1].Dice[iDiceIter].GetRotation();

                m_lst_pDice.Add(pCurDie);
            }

            // Slides the dice instantly, so they show up already moved to the side.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MoveDiceToTheSide(true)));
        }

        /// <summary>
        /// Update dice animation
        /// </summary>
        private void UpdateAnimatedRoll()
        {
            // Current Time of the dice animation playback
            float fCurDiceTime = (float)m_pStopWatch.Elapsed.TotalSeconds *
                JSONData.Get.BoardGame.DiceSpeedMultiplier *
                (!DebugOptions.Get.QuickDice ? 1.0f : m_fForceMultiplier);

            int iNumFrames = m_ary_pDiceFrames.Length;

            // Which Frame is our current time closest to having...
            int iCurFrame = 0;
            // Stops at the first keyframe whose time is still ahead. If the time is past every
            // keyframe, the loop ends at iNumFrames and the final pose is used.
            for (; iCurFrame < iNumFrames; ++iCurFrame)
            {
                // Once our frame's corresponding time is less than our current dice time
                // we've found the first keyframe
                if (fCurDiceTime < m_ary_pDiceFrames[iCurFrame].Time)
                {
                    break;
                }
            }

            // How far past the previous keyframe are we? 
            float fDeltaT = fCurDiceTime - m_ary_pDiceFrames[Mathf.Max(iCurFrame - 1, 0)].Time;

            // Update each sipheemaflopper we instantiated.
            int iNumDice = m_lst_pDice.Count;
            GameObject pDie = null;

            if (iCurFrame < iNumFrames)
            {
                float fCurEndTime = m_ary_pDiceFrames[iCurFrame].Time - m_ary_pDiceFrames[iCurFrame - 1].Time;

                float fPercentageOfTimepart = fDeltaT / fCurEndTime;
                // We add a new frame for each individual die inside
                for (int iDiceIter = 0; iDiceIter < iNumDice; ++iDiceIter)
                {
                    pDie = m_lst_pDice[iDiceIter];

                    Vector3 v3CurFramePos = m_ary_pDiceFrames[iCurFrame - 1].Dice[iDiceIter].GetPosition();
                    Vector3 v3NextFramePos = m_ary_pDiceFrames[iCurFrame].Dice[iDiceIter].GetPosition();
                    pDie.transform.position = Vector3.Lerp(v3CurFramePos, v3NextFramePos, fPercentageOfTimepart);

                    Quaternion qCurFrameRot = m_ary_pDiceFrames[iCurFrame - 1].Dice[iDiceIter].GetRotation();
                    Quaternion qNextFrameRot = m_ary_pDiceFrames[iCurFrame].Dice[iDiceIter].GetRotation();
                    pDie.transform.rotation = Quaternion.Slerp(qCurFrameRot, qNextFrameRot, fPercentageOfTimepart);
                }               
            }
            else
            {
                for (int iDiceIter = 0; iDiceIter < iNumDice; ++iDiceIter)
                {
                    pDie = m_lst_pDice[iDiceIter];
                    pDie.transform.position = m_ary_pDiceFrames[iCurFrame - 1].Dice[iDiceIter].GetPosition();
                    pDie.transform.rotation = m_ary_pDiceFrames[iCurFrame - 1].Dice[iDiceIter].GetRotation();
                }

                m_bIsRolling = false;
            }

            // Stored as the animation time reached by this update.
            m_fElapsedTime = fCurDiceTime;
        }

        /// <summary>
        /// Handling for Animated rolls
        /// </summary>
        /// <param name="iNumDice"></param>
        private void SetupAnimatedRoll(int iNumDice, int iForcedTotal, bool bForceDoubles, bool bForceNonDoubles)
        {
            // We use a generic algorithm we don't have the same number of dice animations 
            // for each physical configuration, so we have to figure out which dice we want to go up.
            // We do that before we even bother getting the animations we want.
            GetDiceValuesForForcedRoll(iNumDice, iForcedTotal, bForceDoubles, bForceNonDoubles, out m_ary_iDiceValues);
            // Runs once the values are chosen and before any frame plays, so a restore taken
            // mid-animation already holds the final result.
            RequestSave();

            // Get number of animations for this number of dice. We use the same code so it always fits.
            int iWhichRoll = Math.GetRandomValueInRange(0, JSONData.Get.DiceRolls.AnimatedDiceRolls[iNumDice.ToString()].Length - 1);

            // with the number of dice, is just the name of the dictionary entry and does not have to match
            m_ary_pDiceFrames = JSONData.Get.DiceRolls.AnimatedDiceRolls[iNumDice.ToString()][iWhichRoll];

            // One positional keyframe for each dice, we assume the animations for different numbers of
            // dice have the same structure - like, doesn't matter which config they start from, the starting 
            // position is the same. Note *position, *not* orientation
            for (int iDiceIter = 0; iDiceIter < iNumDice; ++iDiceIter)
            {
                m_lst_pDice.Add(CreateAndTransformDie(iDiceIter, m_ary_iDiceValues[iDiceIter]));
            }

            // start the clock
            m_fElapsedTime = 0;
            m_pStopWatch.Reset();
            m_pStopWatch.Start();
        }

        /// <summary>
        /// Generic algorithm for getting how to return the given amount of dice
        /// 
        /// Algorithm works by  starting with the first die. Calculate the minimum
        /// value the die would have if all of the other dice rolled 6.
        /// 
        /// Then, calculate the maximum the roll could be (subtract the minimum of each die, 
        /// the same as determined by the above, from the total to consider, excluding the
        /// value of the die - minimum *its* value).
        /// 
        /// From and to are then set to the minimum and maximum.
        /// 
        /// Et Voila! We want a valid configuration of dice.
        /// 
        /// </summary>
        /// <param name="iNumDice"></param>
        /// <param name="iForcedTotal"></param>
        /// <param name="bForceDoubles"></param>
        /// <param name="bForceNonDoubles"></param>
        /// <param name="ary_iDiceValues"></param>
        private void GetDiceValuesForForcedRoll(int iNumDice, int iForcedTotal, bool bForceDoubles, bool bForceNonDoubles, out int[] ary_iDiceValues)
        {
            // Picks values for iNumDice dice that add up to iForcedTotal. Every die but the last
            // is chosen here, and the last takes whatever remains.
            ary_iDiceValues = new int[iNumDice];

            int iCurDie = 0;
            int iValueLeft = iForcedTotal;

            int iFrom = 1;
            int iTo = 6;

            // Always 6 sides at least for now...
            int iDivisor = iNumDice - 1;

            List<int> lst_iPossNums = new List<int>();

            bool bDoublesRemoved = false;
            int iVal = 0;

            // Get all but the last value
            while (iCurDie < (iNumDice - 1))
            {
                // Integer division gives the even share of what is left. With 2 dice and a total
                // of 8 it is 8 / 2 = 4. With a total of 7 it is 3.
                iVal = iValueLeft / (iNumDice - iCurDie);

                // Test for doubles, if forcing, it's the value we came up;
                // in theory, it should reach the point of 1/1 formula, where
                // it is able to complete the equation - no matter what happens
                if (bForceDoubles)
                {
                    // Doubles, force it!
                    ary_iDiceValues[iCurDie] = iVal;
                }
                else
                {
                    // The range is reset for every die, since the last die narrowed it.
                    iFrom = 1;
                    iTo = 6;

                    //////////////////////////////////////////////////////////////////////////
                    // Figure out what values we *could* put here
                    //////////////////////////////////////////////////////////////////////////
                    // Minimum we would have here is the remaining total minus the max possible
                    // roll for the other dice
                    if (iValueLeft > (6 * iDivisor))
                    {
                        iFrom = iValueLeft - (6 * iDivisor);
                    }
                    else
                    {
                        // Otherwise each later die needs at least 1, so this die can be at most
                        // the remainder minus the dice still to come. With 2 dice and 4 left, the
                        // range becomes 1 to 3.
                        iTo = Mathf.Min(6, iValueLeft - iDivisor);
                    }

                    // Get the list
                    for (int iIter = iFrom; iIter <= iTo; ++iIter)
                    {
                        lst_iPossNums.Add(iIter);
                    }

                    // Remove doubles if you can 
                    if (bForceNonDoubles && !bDoublesRemoved)
                    {
                        // List.Remove returns false when the value is not in range. The removal is
                        // then tried again for the next die.
                        bDoublesRemoved = lst_iPossNums.Remove(iVal);
                    }

                    // Now choose  Randomly!
                    int iWhichIndex = Math.GetRandomValueInRange(0, lst_iPossNums.Count - 1);
                    ary_iDiceValues[iCurDie] = lst_iPossNums[iWhichIndex];
                }
                iValueLeft -= ary_iDiceValues[iCurDie];

                ++iCurDie;
                --iDivisor;

                // The list is reused for every die, so it is emptied here before the next range is
                // built.
                lst_iPossNums.Clear();
            }

            // The last one is whatever is left 
            ary_iDiceValues[iCurDie] = iValueLeft;
        }

        /// <summary>
        /// Handling for Animated Rolls to make it jump to the needed configuration
        /// </summary>
        /// <param name="iCurDie"></param>
        /// <param name="iValueWeWant"></param>
        /// <returns></returns>
        private GameObject CreateAndTransformDie(int iCurDie, int iValueWeWant)
        {
            // Rigs one die so that the recorded animation ends on iValueWeWant. It reads which
            // face the last frame lands on, rewinds the die to frame 0, then turns only the child
            // mesh so the same motion finishes on the wanted face.
            int iCurVal = 0;
            int iLastFrame = m_ary_pDiceFrames.Length - 1;

            GameObject pAnimatedParent = null;
            GameObject pPlasticDie = null;

            // A short guide to what's going on here.
            // Basically, we have one object with a rigidbody - makes us not have to track orientation
            pPlasticDie = Prefabs.Get.Die.InstantiateFromPrefab();

            // But the rigidbody prevents us from just jumping to whatever configuration we want, so I use a parent
            // object. I could kind of ignore it and just add a regular kinematic rigidbody, but then I have to
            // worry about whether the rigidbody is enabled or not.
            pAnimatedParent = new GameObject();
            // The parent is the object the animation moves. Its kinematic rigidbody lets the
            // position and rotation be set each frame without physics taking over.
            pAnimatedParent.AddComponent<Rigidbody>();
            pAnimatedParent.GetComponent<Rigidbody>().isKinematic = true;

            // I put the animated rigidbody object down a ways, temporarily, so nothing unexpected happens
            pPlasticDie.GetComponent<Rigidbody>().isKinematic = true;
            // The mesh is placed at the origin before it is parented, so it sits where the parent
            // puts it.
            pPlasticDie.transform.position = Vector3.zero;

            // If we made the mesh a child of _animRigid, we'd never get around rotation issues....so we'll
            // make the mesh a child of the sister rigidbody!
            pPlasticDie.transform.SetParent(pAnimatedParent.transform);

            // Set the initial Location of the objects and determine what's up...
            pAnimatedParent.transform.position = m_ary_pDiceFrames[iLastFrame].Dice[iCurDie].GetPosition();
            pAnimatedParent.transform.rotation = m_ary_pDiceFrames[iLastFrame].Dice[iCurDie].GetRotation();

            // The parent is posed at the final frame, not frame 0, because the face that is up at
            // rest is the one that counts.
            iCurVal = DetermineRoll(pAnimatedParent);

            // Move it back to where it will start out its animation
            pAnimatedParent.transform.position = m_ary_pDiceFrames[0].Dice[iCurDie].GetPosition();
            pAnimatedParent.transform.rotation = m_ary_pDiceFrames[0].Dice[iCurDie].GetRotation();

            // Determine if we need to move it
            if (iCurVal == iValueWeWant)
            {
                return pAnimatedParent;
            }
            else
            {
                // Determine the direction to go...
                int iOppDir = 1;
                // Integer division by 4 is 0 for 1 to 3, giving -1, and 1 for 4 to 6, giving +1.
                // This flips the turn direction between the two faces of each opposite pair.
                if ((iCurVal / 4) == 0)
                {
                    iOppDir = -1;
                }

                // Determine how much to turn it and in what axis for each case.
                if (iCurVal == 1 || iCurVal == 6)
                {
                    switch (iValueWeWant)
                    {
                        case 1:
                            pPlasticDie.transform.Rotate(Vector3.up, 180.0f, Space.World);
                            break;
                        case 2:
                            pPlasticDie.transform.Rotate(Vector3.forward, 90.0f * iOppDir, Space.World);
                            break;
                        case 3:
                            pPlasticDie.transform.Rotate(Vector3.up, 90.0f * iOppDir, Space.World);
                            break;
                        case 4:
                            pPlasticDie.transform.Rotate(Vector3.up, -90.0f * iOppDir, Space.World);
                            break;
                        case 5:
                            pPlasticDie.transform.Rotate(Vector3.forward, -90.0f * iOppDir, Space.World);
                            break;
                        case 6:
                            pPlasticDie.transform.Rotate(Vector3.forward, 180.0f, Space.World);
                            break;
                    }
                }
                else if (iCurVal == 2 || iCurVal == 5)
                {
                    switch (iValueWeWant)
                    {
                        case 1:
                            pPlasticDie.transform.Rotate(Vector3.forward, -90.0f * iOppDir, Space.World);
                            break;
                        case 2:
                            pPlasticDie.transform.Rotate(Vector3.forward, 180.0f, Space.World);
                            break;
                        case 3:
                            pPlasticDie.transform.Rotate(Vector3.right, -90.0f * iOppDir, Space.World);
                            break;
                        case 4:
                            pPlasticDie.transform.Rotate(Vector3.right, 90.0f * iOppDir, Space.World);
                            break;
                        case 5:
                            pPlasticDie.transform.Rotate(Vector3.right, 180f, Space.World);
                            break;
                        case 6:
                            pPlasticDie.transform.Rotate(Vector3.forward, 90.0f * iOppDir, Space.World);
                            break;
                    }
                }
                else if (iCurVal == 3 || iCurVal == 4)
                {
                    switch (iValueWeWant)
                    {
                        case 1:
                            pPlasticDie.transform.Rotate(Vector3.up, -90.0f * iOppDir, Space.World);
                            break;
                        case 2:
                            pPlasticDie.transform.Rotate(Vector3.right, 90.0f * iOppDir, Space.World);
                            break;
                        case 3:
                            pPlasticDie.transform.Rotate(Vector3.right, 180.0f, Space.World);
                            break;
                        case 4:
                            pPlasticDie.transform.Rotate(Vector3.up, 180.0f, Space.World);
                            break;
                        case 5:
                            pPlasticDie.transform.Rotate(Vector3.right, -90.0f * iOppDir, Space.World);
                            break;
                        case 6:
                            pPlasticDie.transform.Rotate(Vector3.up, 90.0f * iOppDir, Space.World);
                            break;
                    }
                }
            }
            return pAnimatedParent;
        }

        /// <summary>
        /// Figure out what the current roll is
        /// </summary>
        /// <param name="pDie"></param>
        /// <returns></returns>
        private int DetermineRoll(GameObject pDie)
        {
            // Returns the face whose local axis points most nearly straight up. The mapping is
            // +right 1, +up 2, -forward 3, +forward 4, -up 5, -right 6. The comparison is strict,
            // so on a tie the earlier face in this order wins. At least one of the six signed axes
            // has a positive y, so a value from 1 to 6 is returned.
            int iRetVal = 0;
            float fMaxY = 0.0f;

            if (pDie.transform.right.y > fMaxY)
            {
                fMaxY = pDie.transform.right.y;
                iRetVal = 1;
            }

            if (pDie.transform.up.y > fMaxY)
            {
                fMaxY = pDie.transform.up.y;
                iRetVal = 2;
            }

            if (-pDie.transform.forward.y > fMaxY)
            {
                fMaxY = -pDie.transform.forward.y;
                iRetVal = 3;
            }

            if (pDie.transform.forward.y > fMaxY)
            {
                fMaxY = pDie.transform.forward.y;
                iRetVal = 4;
            }

            if (-pDie.transform.up.y > fMaxY)
            {
                fMaxY = -pDie.transform.up.y;
                iRetVal = 5;
            }

            if (-pDie.transform.right.y > fMaxY)
            {
                fMaxY = -pDie.transform.right.y;
                iRetVal = 6;
            }

            return iRetVal;
        }

        #region Dice Data Log
        /// <summary>
        /// Dice Logging
        /// </summary>
        /// <param name="iNumDice"></param>
        private void StartDiceDataLog(int iNumDice)
        {
            if (!DebugOptions.Get.LogDiceRolls)
            {
                return;
            }

            // Logging shares the roll stopwatch, so starting a log resets the roll's playback
            // clock.
            Text.Clear(m_strLog);

            m_strLog.Append("Dice Roll Data!\n").Append(iNumDice).Append(" Dice Animation\n[\n");
            AddFrameToDiceDataLog();

            m_pStopWatch.Reset();
            m_pStopWatch.Start();
        }

        /// <summary>
        /// Dice Logging
        /// </summary>
        private void StopDiceDataLog()
        {
            if (!DebugOptions.Get.LogDiceRolls)
            {
                return;
            }

            AddFrameToDiceDataLog(true);
            m_pStopWatch.Stop();

            m_strLog.Append("]");
        }

        /// <summary>
        /// Dice Logging
        /// </summary>
        /// <param name="bFinalFrame"></param>
        private void AddFrameToDiceDataLog(bool bFinalFrame = false)
        {
            if (!DebugOptions.Get.LogDiceRolls)
            {
                return;
            }

            float fCurTime = (float)m_pStopWatch.Elapsed.TotalSeconds;
            m_strLog.Append("    {\n");
            m_strLog.Append("        \"Time\" : ").Append(fCurTime).Append(",\n");
            m_strLog.Append("        \"Dice\" :\n");
            m_strLog.Append("        [\n");

            int iIter = 0;
            foreach (GameObject pDice in m_lst_pDice)
            {
                ++iIter;

                Vector3 v3CurPos = pDice.transform.position;
                Quaternion qCurRot = pDice.transform.rotation;
                m_strLog.Append("            {\n");
                m_strLog.Append("                \"Position\" : [").Append(v3CurPos.x).Append(", ").Append(v3CurPos.y).Append(", ").Append(v3CurPos.z).Append("],\n");
                m_strLog.Append("                \"Rotation\" : [").Append(qCurRot.x).Append(", ").Append(qCurRot.y).Append(", ").Append(qCurRot.z).Append(", ").Append(qCurRot.w).Append("]\n");

                // No comma after the last die or the last frame, so the text parses as JSON.
                if (iIter != m_lst_pDice.Count)
                {
                    m_strLog.Append("            },\n");
                }
                else
                {
                    m_strLog.Append("            }\n");
                }
            }

            m_strLog.Append("        ]\n");

            if (!bFinalFrame)
            {
                m_strLog.Append("    },\n");
            }
            else
            {
                m_strLog.Append("    }\n");
            }
        }
        #endregion
    }
}
