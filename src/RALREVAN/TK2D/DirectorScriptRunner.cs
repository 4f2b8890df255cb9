/*
 * Runs scripted presentation sequences by sending named commands to coroutine handlers.
 * BuildCommandList registers each command name with its handler, a yield flag and its ordered
 * parameter names, and RegisterCommand gives every command and parameter name a byte index.
 * Scripts are addressed by "file/script" keys, and each one is wrapped in a DirectorScript that
 * stays in a map while it runs. Handlers receive their parameters as a byte-index-to-string
 * dictionary and read them through GetParameter, which can resolve "__var(...)" values from the
 * calling script. Character dialogs, per-type user input objects, named locks and scripted menus
 * are shared by all running scripts. Initialize must run before any lookup, because the command
 * and index tables start empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;
using static RALREVAN.Util.Math;
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Shared director that owns every running script and the state its commands act on. Get
    /// exposes the instance, and the handlers use it to resolve parameter indices.
    /// </summary>
    public class DirectorScriptRunner : GameComponent
    {
        #region Inner Classes
        
        /// <summary>
        /// Registry entry that pairs a command handler with its yield flag and the parameter names
        /// given at registration. Debug_RunCommand matches positional arguments against the order
        /// of these names.
        /// </summary>
        public class FunctionAndParameters
        {
            public DirectorCommandFunction Function;
            /// <summary>
            /// Command pairs such as RunSubscript and RunSubscript_WaitForFinish, or Show and
            /// Show_NoYield, share one handler and differ only in this flag.
            /// </summary>
            public bool YieldOnFunction;
            /// <summary>
            /// The array passed to RegisterCommand, kept as given. GetListOfParametersForCommand
            /// returns this same array, and a command registered with no names gets an empty array.
            /// </summary>
            public string[] Parameters;

            public FunctionAndParameters(DirectorCommandFunction function, bool bYieldOnFunction, string[] parameters)
            {
                Function = function;
                YieldOnFunction = bYieldOnFunction;
                Parameters = parameters;
            }
        }
        
        #endregion
        
        #region Variables
        
        /// <summary>
        /// Each constructor overwrites this field, so the most recently constructed runner is the
        /// one that Get returns.
        /// </summary>
        private static DirectorScriptRunner s_instance = null;
        
        /// <summary>
        /// The byte keys come from GetIndexForParameter. strFileAndScript is the "file/script" key
        /// of the calling script. GetParameter uses it to resolve "__var" values, and the Dialog
        /// handler uses it to find the DirectorScript. Debug_RunCommand passes null here.
        /// </summary>
        public delegate IEnumerator DirectorCommandFunction(Dictionary<byte, string> parameters, string strFileAndScript);
        
        /// <summary>
        /// Set when any script starts. It is cleared only when the script map becomes empty, either
        /// after a script finishes or after TerminateScript.
        /// </summary>
        private bool m_bRunningScript = false;
        /// <summary>
        /// Raised by Notify_ManualContinue and consumed by WaitForManualNotify. That wait resets
        /// the flag before and after waiting, so a notify sent before the wait starts does not
        /// count.
        /// </summary>
        private bool m_bManualNotify = false;
        /// <summary>
        /// While this is true, CanRunScriptCommand returns false.
        /// </summary>
        private bool m_bHandlingNonInterruptibleDrag = false;
        /// <summary>
        /// Ends WaitForUserTouchOrSkipFlag. Nothing here resets it, so while it stays true every
        /// later skip-aware wait passes after its first check.
        /// </summary>
        private bool m_bSkipFlag = false;
        
        /// <summary>
        /// Waiting handlers set their entry to false, and Notify_UserInput sets it to true. The
        /// wait loops also require the key to exist, so ClearDialogs removing the entries ends
        /// them.
        /// </summary>
        protected Dictionary<DirectorUserInput.InputType, bool> m_dct_eType_to_bInputReceived = new Dictionary<DirectorUserInput.InputType, bool>();
        /// <summary>
        /// Holds at most one input object per type. Each one is created on demand by the handler
        /// that needs it and destroyed when that handler's wait ends.
        /// </summary>
        protected Dictionary<DirectorUserInput.InputType, DirectorUserInput> m_dct_eType_to_pInput = new Dictionary<DirectorUserInput.InputType, DirectorUserInput>();
        
        /// <summary>
        /// Running scripts keyed by "file/script". Add rejects duplicates, so starting a key that
        /// is still in the map throws.
        /// </summary>
        protected Dictionary<string, DirectorScript> m_dct_strFileAndScript_pDirectorScript = new Dictionary<string, DirectorScript>();
        
        /// <summary>
        /// Dialogs keyed by screen location. Show adds to this map and to the character map, and
        /// Hide removes from both, so the two maps are kept in step.
        /// </summary>
        private Dictionary<string, CharacterDialog> m_dct_strLocation_to_pDialog = new Dictionary<string, CharacterDialog>();
        /// <summary>
        /// Dialog, MoodChange and Hide find a character's dialog in two steps: from the character
        /// to its location here, then from the location to the dialog in the map above.
        /// </summary>
        private Dictionary<string, string> m_dct_strCharacter_to_strLocation = new Dictionary<string, string>();
        
        /// <summary>
        /// Filled only by RegisterCommand. A second registration of the same name throws, because
        /// the entry is added with Add.
        /// </summary>
        private Dictionary<string, FunctionAndParameters> m_dct_Commands = new Dictionary<string, FunctionAndParameters>();
        
        /// <summary>
        /// Filled and emptied by AddMenu and RemoveMenu. Menu commands whose handle is missing do
        /// nothing.
        /// </summary>
        private Dictionary<string, Menu_ScriptedPresentation> m_dct_strHandleID_to_pMenu = new Dictionary<string, Menu_ScriptedPresentation>();
        
        /// <summary>
        /// A name in this set is held: AcquireLock adds it and waits while it is present, and
        /// ReleaseLock removes it.
        /// </summary>
        private HashSet<string> m_set_strLocks = new HashSet<string>();
        
        #endregion
        
        #region Command Storage
        
        /// <summary>
        /// Command names in the order they were first registered. The position of a name is its
        /// index, so GetCommandForIndex inverts GetIndexForCommand.
        /// </summary>
        private List<string> m_lst_strAllCommands = new List<string>();
        private Dictionary<string, byte> m_dct_strCommand_to_iIndex = new Dictionary<string, byte>();
        
        /// <summary>
        /// Parameter names are shared across commands. "Script" is indexed once, even though
        /// RunSubscript, RunSubscript_WaitForFinish and TerminateScript all declare it.
        /// </summary>
        private List<string> m_lst_strAllParameters = new List<string>();
        private Dictionary<string, byte> m_dct_strParameter_to_iIndex = new Dictionary<string, byte>();
        
        #endregion
        
        //
        // Methods
        //
        public DirectorScriptRunner()
        {
            // Registers this runner as the shared instance, replacing any earlier one.
            s_instance = this;
        }
        
        /// <summary>
        /// Returns null if no runner has been constructed, or if the finalizer of the current
        /// runner has cleared the instance.
        /// </summary>
        public static DirectorScriptRunner Get
        {
            get
            {
                return s_instance;
            }
        }
        
        /// <summary>
        /// The finalizer clears the instance only if it still refers to this runner.
        /// </summary>
        ~DirectorScriptRunner()
        {
            if ( s_instance == this )
            {
                s_instance = null;
            }
        }
        
        /// <summary>
        /// True from the start of the first script until the script map empties.
        /// </summary>
        public bool IsRunningAnyScript
        {
            get { return m_bRunningScript; }
        }
        
        public bool HandlingNonInterruptibleDrag
        {
            get { return m_bHandlingNonInterruptibleDrag; }
            set { m_bHandlingNonInterruptibleDrag = value; }
        }

        public bool SkipFlag
        {
            get { return m_bSkipFlag; }
            set { m_bSkipFlag = value; }
        }

        /// <summary>
        /// Maps each positional value to the parameter name at the same position, then to that
        /// name's byte index, and starts the handler with no script key. For example,
        /// Debug_RunCommand("Delay", new[]{"2"}) builds a dictionary from the index of "Time" to
        /// "2" and waits two seconds. An unknown command name throws in GetCommand.
        /// </summary>
        public void Debug_RunCommand(string strCommand, string[] parameters)
        {
            Dictionary<byte, string> dct = new Dictionary<byte, string>();
            
            FunctionAndParameters command = GetCommand(strCommand);
            
            int iNumParameters = parameters.Length;
            for ( int i = 0; i < iNumParameters; ++i )
            {
                string strParameter = command.Parameters[i];
                byte iIndexForParameter = GetIndexForParameter(strParameter);
                dct.Add(iIndexForParameter, parameters[i]);
            }
            
            // Calling the delegate only creates the iterator. The handler body runs once
            // StartCoroutine begins stepping it.
            IEnumerator pFunction = command.Function(dct, null);
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pFunction, string.Empty));
        }

        /// <summary>
        /// The indexer creates the entry when it is absent, so a notify can arrive before any wait
        /// of that type has started.
        /// </summary>
        public void Notify_UserInput(DirectorUserInput.InputType eInputType)
        {
            m_dct_eType_to_bInputReceived[eInputType] = true;
        }
        
        public void Notify_ManualContinue()
        {
            m_bManualNotify = true;
        }
        
        /// <summary>
        /// Must be called once before any command or index lookup. A second call throws, because
        /// RegisterCommand adds every name again with Add.
        /// </summary>
        public void Initialize()
        {
            BuildCommandList();
        }
        
        /// <summary>
        /// Tears down in order: tracked coroutines, then input objects and dialogs through
        /// ClearDialogs, then locks, then every DirectorScript. Clearing the lock set frees every
        /// name still held, so AcquireLock waits started later succeed at once.
        /// </summary>
        public virtual void Destroy()
        {
            StopAllTrackedCoroutines();
            
            ClearDialogs();
            
            m_set_strLocks.Clear();
            
            RALREVANEngine.SafeDestroyAndClear(m_dct_strFileAndScript_pDirectorScript);
        }
        
        /// <summary>
        /// Returns null for an unknown command, whereas GetCommand throws.
        /// </summary>
        public string[] GetListOfParametersForCommand(string strCommand)
        {
            FunctionAndParameters function = m_dct_Commands.TryGetValueOrReturnDefault(strCommand);
            return (function == null) ? null : function.Parameters;
        }
        
        /// <summary>
        /// True while any location holds a dialog, including during a Show transition, because Show
        /// registers the dialog before awaiting it.
        /// </summary>
        public bool IsShowingCharacterDialog()
        {
            return m_dct_strLocation_to_pDialog.Count > 0;
        }
        
        /// <summary>
        /// Looks the context up in the tuning data's DirectorScripts table. If the context has no
        /// entry, the coroutine ends immediately without running anything.
        /// </summary>
        public IEnumerator RunDirectorScriptForContext(string strContext)
        {
            string strFileAndScript;
            if ( JSONData.Get.Tuning_TK2D.DirectorScript.DirectorScripts.TryGetValue(strContext, out strFileAndScript) )
            {
                // For "Intro/Start" the tokens are "Intro" and "Start". Only the first two tokens
                // are used, and a value with no '/' throws when the second token is read.
                string[] aryTokens = strFileAndScript.Split('/');
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunDirectorScript(aryTokens[0], aryTokens[1]), string.Empty));
            }
        }
        
        /// <summary>
        /// Splits a combined "file/script" key and forwards the optional parameters. It waits until
        /// the inner run ends.
        /// </summary>
        public IEnumerator RunDirectorScript(string strFileAndScript,
                                             Dictionary<byte, string> dct_strParameterName_to_strParameterValue = null)
        {
            string[] aryTokens = strFileAndScript.Split('/');
            string strFile = aryTokens[0];
            string strScript = aryTokens[1];
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunDirectorScript(strFile, strScript, dct_strParameterName_to_strParameterValue), string.Empty));
        }

        /// <summary>
        /// Registers a DirectorScript under "file/script", starts it, then polls once per frame
        /// until it is either finished or terminated. Only a finished script is cleaned up here. A
        /// terminated script was already destroyed and removed by TerminateScript.
        /// </summary>
        public IEnumerator RunDirectorScript(string strFile, 
                                             string strScript, 
                                             Dictionary<byte, string> dct_strParameterName_to_strParameterValue = null)
        {
            // Set before the script is registered, so IsRunningAnyScript is already true while the
            // first commands run.
            m_bRunningScript = true;
            
            string strFileAndScript = strFile + '/' + strScript;
            
            DirectorScript pScript = new DirectorScript(strFileAndScript);
            m_dct_strFileAndScript_pDirectorScript.Add(strFileAndScript, pScript);
            
            // The script's run is started without being yielded on, so this coroutine can watch
            // for both end states with the polling loop below.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pScript.RunDirectorScript(strFile, 
                                                                                  strScript, 
                                                                                  dct_strParameterName_to_strParameterValue), 
                                                        string.Empty));
            while ( (pScript.IsTerminated == false) &&
                    (pScript.IsFinished == false) )
            {
                yield return CoroutineCaches.NextFrame;
            }
            
            // A terminated script was already removed by TerminateScript. Removing or clearing it
            // here is only done on the finished path.
            if ( pScript.IsFinished )
            {
                pScript.Clear();
                
                m_dct_strFileAndScript_pDirectorScript.Remove(strFileAndScript);
                
                // Only the last script to leave the map clears the running flag.
                if ( m_dct_strFileAndScript_pDirectorScript.Count == 0 )
                {
                    m_bRunningScript = false;
                }
            }
        }
        
        /// <summary>
        /// Throws if the handle is already registered, because Add rejects duplicates.
        /// </summary>
        public void AddMenu(string strHandleID, Menu_ScriptedPresentation pMenu)
        {
            m_dct_strHandleID_to_pMenu.Add(strHandleID, pMenu);
        }
        
        public void RemoveMenu(string strHandleID)
        {
            m_dct_strHandleID_to_pMenu.Remove(strHandleID);
        }
        
        public bool IsRunningFileAndScript(string strFileAndScript)
        {
            return m_dct_strFileAndScript_pDirectorScript.ContainsKey(strFileAndScript);
        }
        
        /// <summary>
        /// Throws for an unknown name. Use GetListOfParametersForCommand for a lookup that returns
        /// null instead.
        /// </summary>
        public FunctionAndParameters GetCommand(string strCommand)
        {
            return m_dct_Commands[strCommand];
        }
        
        /// <summary>
        /// An unknown key is ignored. A known script is told to terminate, destroyed and removed,
        /// and that order lets its RunDirectorScript loop stop by seeing IsTerminated.
        /// BranchOnCondition calls this on its own calling script when the branch ends with "end".
        /// </summary>
        public void TerminateScript(string strFileAndScript)
        {
            if ( m_dct_strFileAndScript_pDirectorScript.ContainsKey(strFileAndScript) )
            {
                DirectorScript pScript = m_dct_strFileAndScript_pDirectorScript[strFileAndScript];
                pScript.Terminate();

                RALREVANEngine.SafeDestroy(ref pScript);

                m_dct_strFileAndScript_pDirectorScript.Remove(strFileAndScript);
            
                if ( m_dct_strFileAndScript_pDirectorScript.Count == 0 )
                {
                    m_bRunningScript = false;
                }
            }
        }
        
        /// <summary>
        /// Subclasses can override this to add further conditions to the drag check.
        /// </summary>
        public virtual bool CanRunScriptCommand()
        {
            return !HandlingNonInterruptibleDrag;
        }
        
        /// <summary>
        /// The context string is looked up as a location key in the dialog map.
        /// </summary>
        public bool IsCharacterDialogActive(string strContext)
        {
            CharacterDialog pDialog;
            return m_dct_strLocation_to_pDialog.TryGetValue(strContext, out pDialog);
        }
        
        /// <summary>
        /// Throws for a name that was never registered.
        /// </summary>
        public byte GetIndexForCommand(string strCommand)
        {
            return m_dct_strCommand_to_iIndex[strCommand];
        }
        
        /// <summary>
        /// Throws for an index beyond the number of registered commands.
        /// </summary>
        public string GetCommandForIndex(byte iIndex)
        {
            return m_lst_strAllCommands[iIndex];
        }
        
        /// <summary>
        /// Every handler resolves its parameter names through this method, so a name never passed
        /// to RegisterCommand throws here.
        /// </summary>
        public byte GetIndexForParameter(string strParameter)
        {
            return m_dct_strParameter_to_iIndex[strParameter];
        }
        
        public string GetParameterForIndex(byte iIndex)
        {
            return m_lst_strAllParameters[iIndex];
        }
        
        /// <summary>
        /// Forwards the orientation change to every dialog currently shown, whatever its location.
        /// </summary>
        public override void Notify_DeviceOrientationChanged()
        {
            foreach ( KeyValuePair<string, CharacterDialog> kvp in m_dct_strLocation_to_pDialog )
            {
                kvp.Value.Notify_DeviceOrientationChanged();
            }
        }
        
        /// <summary>
        /// Destroys all input objects and dialogs and empties every related map. Pending touch
        /// waits end once their flags are cleared.
        /// </summary>
        public void ClearDialogs()
        {
            // Destroys each input object before the maps are cleared.
            RALREVANEngine.SafeDestroyAndClear(m_dct_eType_to_pInput);
            
            RALREVANEngine.SafeDestroyAndClear(m_dct_strLocation_to_pDialog);
            
            // Cleared together with the dialog map, so a character lookup can never reach a dialog
            // that has already been destroyed.
            m_dct_strCharacter_to_strLocation.Clear();
            
            m_dct_eType_to_pInput.Clear();
            m_dct_eType_to_bInputReceived.Clear();
        }
        
        //
        // Protected
        //
        protected Dictionary<string, CharacterDialog> GetActiveCharacterDialogs()
        {
            // Returns the live map rather than a copy, so changes a subclass makes here affect the
            // Show, Hide and Dialog lookups.
            return m_dct_strLocation_to_pDialog;
        }
        
        /// <summary>
        /// A name gets an index only the first time it appears, and that index is its position in
        /// the list. For example, RunSubscript becomes command 0 with "Script" as parameter 0.
        /// RunSubscript_WaitForFinish then becomes command 1 and reuses parameter 0, and
        /// BranchOnCondition becomes command 2 with "Condition", "ScriptsIfTrue" and
        /// "ScriptsIfFalse" as parameters 1, 2 and 3.
        /// </summary>
        protected void RegisterCommand(string strCommand, 
                                       DirectorCommandFunction function,
                                       bool bYieldOnFunction, 
                                       params string[] parameters)
        {
            if ( m_dct_strCommand_to_iIndex.ContainsKey(strCommand) == false )
            {
                m_lst_strAllCommands.Add(strCommand);
                
                int iCommandIndex = m_lst_strAllCommands.Count -1;
                // The cast to byte keeps only the low eight bits, so indices stay distinct only
                // for the first 256 command names.
                m_dct_strCommand_to_iIndex.Add(strCommand, (byte)iCommandIndex);
            }
            
            foreach ( string strParameter in parameters )
            {
                if ( m_dct_strParameter_to_iIndex.ContainsKey(strParameter) == false )
                {
                    m_lst_strAllParameters.Add(strParameter);
                    
                    int iCommandIndex = m_lst_strAllParameters.Count -1;
                    // The same byte cast applies here, so parameter indices stay distinct only for
                    // the first 256 parameter names.
                    m_dct_strParameter_to_iIndex.Add(strParameter, (byte)iCommandIndex);
                }
            }
            
            // An already indexed command name skips the step above, but this Add still throws for
            // a repeated name.
            m_dct_Commands.Add(strCommand, new FunctionAndParameters(function, bYieldOnFunction, parameters));
        }
        
        //
        // Virtual Methods
        //
        protected virtual void BuildCommandList()
        {
            // Registration order fixes every index, so inserting a command or a new parameter name
            // earlier shifts the indices of everything after it. Subclasses can override this
            // method to register more commands.
            RegisterCommand("RunSubscript", 
                            RunDirectorCommand_RunSubscript,
                            false, 
                            "Script");
            
            RegisterCommand("RunSubscript_WaitForFinish", 
                            RunDirectorCommand_RunSubscript,
                            true, 
                            "Script");
            
            // The two branch strings take the form "scripts -> action", which the handler parses.
            RegisterCommand("BranchOnCondition", 
                            RunDirectorCommand_BranchOnCondition,
                            false, 
                            "Condition", "ScriptsIfTrue", "ScriptsIfFalse");
            
            RegisterCommand("BranchOnCondition_WaitForFinish", 
                            RunDirectorCommand_BranchOnCondition,
                            true, 
                            "Condition", "ScriptsIfTrue", "ScriptsIfFalse");
            
            // Time is given in seconds and parsed as a float.
            RegisterCommand("Delay", 
                            RunDirectorCommand_Delay,
                            true, 
                            "Time");
            
            // The touch commands take no parameters, so they are registered with an empty
            // parameter array.
            RegisterCommand("BlockUserTouch", 
                            RunDirectorCommand_BlockUserTouch,
                            true);
            
            RegisterCommand("UnblockUserTouch", 
                            RunDirectorCommand_UnblockUserTouch,
                            true);
            
            RegisterCommand("WaitForUserTouch", 
                            RunDirectorCommand_WaitForUserTouch,
                            true);
            
            RegisterCommand("WaitForUserTouchOrSkipFlag", 
                            RunDirectorCommand_WaitForUserTouchOrSkipFlag,
                            true);
            
            RegisterCommand("CreateText", 
                            RunDirectorCommand_CreateText,
                            false, 
                            "ID", "Context", "Text");
            
            RegisterCommand("DestroyText", 
                            RunDirectorCommand_DestroyText,
                            false, 
                            "ID");
            
            RegisterCommand("WaitForManualNotify", 
                            RunDirectorCommand_WaitForManualNotify,
                            true);
                            
            // AmountsAreCosts is required and is parsed with Boolean.Parse.
            RegisterCommand("ApplyResources", 
                            RunDirectorCommand_ApplyResources,
                            false, 
                            "Resources", "AmountsAreCosts");
                            
            RegisterCommand("WaitForCondition", 
                            RunDirectorCommand_WaitForCondition,
                            true, 
                            "Condition");
                            
            RegisterCommand("WaitForResourceDoobers", 
                            RunDirectorCommand_WaitForResourceDoobers,
                            true, 
                            "Resources");
           
            #region Scripted Menu Commands
            
            // ScaleID and ParentVisualID must be present. The value "none", in any letter case,
            // stands for no value.
            RegisterCommand("CreateAsset", 
                            RunDirectorCommand_ScriptedMenu_CreateAsset,
                            false, 
                            "MenuHandleID", "VisualHandleID", "AssetID", "PositionID", "Depth", 
                            "Animated", "ScaleID", "ParentVisualID");
                            
            RegisterCommand("ShowAssets", 
                            RunDirectorCommand_ScriptedMenu_ShowAsset,
                            false, 
                            "MenuHandleID", "VisualHandleIDs");
            
            RegisterCommand("HideAssets", 
                            RunDirectorCommand_ScriptedMenu_HideAsset,
                            false, 
                            "MenuHandleID", "VisualHandleIDs");
            
            RegisterCommand("MoveAsset", 
                            RunDirectorCommand_ScriptedMenu_MoveAsset,
                            false, 
                            "MenuHandleID", "VisualHandleID", "DestinationPositionID", "TimeID", "MoveExponent", "SinusoidShape");
            
            RegisterCommand("MoveAsset_WaitForFinish", 
                            RunDirectorCommand_ScriptedMenu_MoveAsset,
                            true, 
                            "MenuHandleID", "VisualHandleID", "DestinationPositionID", "TimeID", "MoveExponent", "SinusoidShape");
            
            RegisterCommand("MoveAssetUsingSpeed", 
                            RunDirectorCommand_ScriptedMenu_MoveAssetUsingSpeed,
                            false, 
                            "MenuHandleID", "VisualHandleID", "DestinationPositionID", "SpeedID");
            
            RegisterCommand("MoveAssetUsingSpeed_WaitForFinish", 
                            RunDirectorCommand_ScriptedMenu_MoveAssetUsingSpeed,
                            true, 
                            "MenuHandleID", "VisualHandleID", "DestinationPositionID", "SpeedID");
            
            // DestinationPositionIDs and Conditions are parallel lists. The first condition that
            // is true selects the destination at the same position.
            RegisterCommand("MoveAssetUsingSpeedWithConditions", 
                            RunDirectorCommand_ScriptedMenu_MoveAssetUsingSpeedWithConditions,
                            false, 
                            "MenuHandleID", "VisualHandleID", "SpeedID", "DestinationPositionIDs", "Conditions");
            
            RegisterCommand("MoveAssetUsingSpeedWithConditions_WaitForFinish", 
                            RunDirectorCommand_ScriptedMenu_MoveAssetUsingSpeedWithConditions,
                            true, 
                            "MenuHandleID", "VisualHandleID", "SpeedID", "DestinationPositionIDs", "Conditions");
            
            RegisterCommand("ChangeDepth", 
                            RunDirectorCommand_ScriptedMenu_ChangeDepth,
                            false, 
                            "MenuHandleID", "VisualHandleID", "Depth");
            
            RegisterCommand("ChangeAsset", 
                            RunDirectorCommand_ScriptedMenu_ChangeAsset,
                            false, 
                            "MenuHandleID", "VisualHandleID", "AssetID", "Flipped");
            
            RegisterCommand("PlayAnimation", 
                            RunDirectorCommand_ScriptedMenu_PlayAnimation,
                            false, 
                            "MenuHandleID", "VisualHandleID", "AnimationID", "Looping");
            
            RegisterCommand("StopAnimation", 
                            RunDirectorCommand_ScriptedMenu_StopAnimation,
                            false, 
                            "MenuHandleID", "VisualHandleID");
            
            RegisterCommand("ChangeAssetScale", 
                            RunDirectorCommand_ScriptedMenu_ChangeAssetScale,
                            false, 
                            "MenuHandleID", "VisualHandleID", "ScaleID");
            
            RegisterCommand("ChangeAssetParent", 
                            RunDirectorCommand_ScriptedMenu_ChangeAssetParent,
                            false, 
                            "MenuHandleID", "VisualHandleID", "ParentVisualID", "PositionID");
            
            RegisterCommand("WaitForTime", 
                            RunDirectorCommand_ScriptedMenu_WaitForTime,
                            true, 
                            "MenuHandleID", "TimeID");
            
            RegisterCommand("ChangeAssetRotation", 
                            RunDirectorCommand_ScriptedMenu_ChangeAssetRotation,
                            false, 
                            "MenuHandleID", "VisualHandleID", "Rotation");
            
            // Color must hold at least four integer entries.
            RegisterCommand("SetAssetColor", 
                            RunDirectorCommand_ScriptedMenu_SetAssetColor,
                            false, 
                            "MenuHandleID", "VisualHandleID", "Color");
            
            RegisterCommand("ChangeAssetScaleforSize", 
                            RunDirectorCommand_ScriptedMenu_ChangeAssetScaleforSize,
                            false, 
                            "MenuHandleID", "VisualHandleID", "SizeID");
            
            RegisterCommand("ScaleAssetOverTimeForSize", 
                            RunDirectorCommand_ScriptedMenu_ScaleAssetOverTimeForSize,
                            false, 
                            "MenuHandleID", "VisualHandleID", "EndSizeID", "TimeID");
            
            RegisterCommand("ScaleAssetOverTimeForSize_WaitForFinish", 
                            RunDirectorCommand_ScriptedMenu_ScaleAssetOverTimeForSize,
                            true, 
                            "MenuHandleID", "VisualHandleID", "EndSizeID", "TimeID");
            
            #endregion
            
            // CloseMenus defaults to true, ShowTapToContinueText defaults to false, and an empty
            // RenderLayer keeps the dialog's default layer.
            RegisterCommand("Show", 
                            RunDirectorCommand_Show,
                            true, 
                            "Char", "Mood", "Location", "TransitionInType", "CloseMenus", 
                            "RenderLayer", "ShowTapToContinueText", "OverrideLocation");
            
            RegisterCommand("Show_NoYield", 
                            RunDirectorCommand_Show,
                            false, 
                            "Char", "Mood", "Location", "TransitionInType", "CloseMenus", 
                            "RenderLayer", "ShowTapToContinueText", "OverrideLocation");
            
            RegisterCommand("Hide", 
                            RunDirectorCommand_Hide,
                            true, 
                            "Char", "TransitionOutType");
            
            RegisterCommand("Hide_NoYield", 
                            RunDirectorCommand_Hide,
                            false, 
                            "Char", "TransitionOutType");
            
            // Delay is required and parsed as a float. IgnoreHurry is optional and defaults to
            // false.
            RegisterCommand("Dialog", 
                            RunDirectorCommand_Dialog,
                            true, 
                            "Char", "Text", "Delay", "IgnoreHurry");
            
            RegisterCommand("Dialog_NoYield", 
                            RunDirectorCommand_Dialog,
                            false, 
                            "Char", "Text", "Delay", "IgnoreHurry");
            
            RegisterCommand("WaitForDialog", 
                            RunDirectorCommand_WaitForDialog,
                            true, 
                            "Location");
            
            RegisterCommand("MoodChange", 
                            RunDirectorCommand_MoodChange,
                            true, 
                            "Char", "Mood");
            
            // Value must parse as an Int32.
            RegisterCommand("SetVariable", 
                            RunDirectorCommand_SetVariable, 
                            false, 
                            "Name", "Value");
            
            RegisterCommand("TerminateScript", 
                            RunDirectorCommand_TerminateScript, 
                            false, 
                            "Script");
            
            // Yields, because acquiring a lock can wait until another holder releases the name.
            RegisterCommand("AcquireLock", 
                            RunDirectorCommand_AcquireLock, 
                            true, 
                            "Name");
            
            RegisterCommand("ReleaseLock", 
                            RunDirectorCommand_ReleaseLock, 
                            false, 
                            "Name");
            
            // ConditionContexts is a comma-separated list, and every entry receives the same
            // Value.
            RegisterCommand("SetTutorialCondition", 
                            RunDirectorCommand_TutorialCondition,
                            false, 
                            "ConditionContexts", "Value");

            RegisterCommand("DebugLog", 
                            RunDirectorCommand_DebugLog, 
                            false, 
                            "Text");
        }
        
        //
        // Protected
        //
        protected string GetParameter(Dictionary<byte, string> parameters, string strParameterName, string strFileAndScript = null)
        {
            // Returns null when the dictionary is null or the name has no entry. If the value
            // contains "__var" anywhere, the text between the parentheses is looked up as a
            // subscript parameter of the calling script. For example, "__var(Target)" resolves
            // "Target". That lookup needs strFileAndScript to be the key of a running script.
            string strParameterValue = null;
            if ( parameters != null )
            {
                strParameterValue = parameters.TryGetValueOrReturnDefault(Get.GetIndexForParameter(strParameterName));
            }

            if (strParameterValue != null && strParameterValue.Contains("__var"))
            {
                string varName = strParameterValue.GetTextBetweenCharacters('(', ')');
                DirectorScript script = m_dct_strFileAndScript_pDirectorScript[strFileAndScript];
                return script.GetSubscriptParameter(varName);
            }

            return strParameterValue;
        }
        
        /// <summary>
        /// Each pass evaluates every leaf, propagates the results up the tree, then waits one
        /// frame, so the loop test sees the new value on the next pass. The loop ends on the first
        /// pass whose test finds the tree true.
        /// </summary>
        protected IEnumerator Handle_WaitForCondition(ConditionTree pConditionTree)
        {
            while (!pConditionTree.TruthValue)
            {
                foreach ( ConditionNode pNode in pConditionTree.LeafNodes)
                {
                    pConditionTree.SetTruthValueAndPropagateToAncestors(pNode, 
                                                                        RequirementsChecker.Get.IsRequirementMet(pNode.Condition));
                }
                
                yield return CoroutineCaches.NextFrame;
            }
        }
        
        /// <summary>
        /// Returns null for an unknown handle instead of throwing.
        /// </summary>
        protected Menu_ScriptedPresentation GetMenu(string strHandleID)
        {
            Menu_ScriptedPresentation pMenu;
            if ( m_dct_strHandleID_to_pMenu.TryGetValue(strHandleID, out pMenu) )
            {
                return pMenu;
            }
            
            return null;
        }
        
        /// <summary>
        /// Virtual factory that every new dialog in Show is created through.
        /// </summary>
        protected virtual CharacterDialog CreateDialog()
        {
            return new CharacterDialog(9);
        }
        
        /// <summary>
        /// Virtual factory for the input objects that the touch, block and hurry handlers create.
        /// </summary>
        protected virtual DirectorUserInput CreateDirectorUserInput(DirectorUserInput.InputType eInputType)
        {
            return new DirectorUserInput(eInputType, 9);
        }
        
        /// <summary>
        /// Creates the Blocking input only if there is none, so repeated calls leave a single
        /// blocker. It stays until UnblockUserTouch, WaitForManualNotify or ClearDialogs removes
        /// it, and the command itself finishes at once.
        /// </summary>
        protected virtual IEnumerator RunDirectorCommand_BlockUserTouch(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            if ( m_dct_eType_to_pInput.ContainsKey(DirectorUserInput.InputType.Blocking) == false )
            {
                m_dct_eType_to_pInput[DirectorUserInput.InputType.Blocking] = CreateDirectorUserInput(DirectorUserInput.InputType.Blocking);
            }
            
            yield break;
        }
        
        /// <summary>
        /// Empty hook, called by Show when CloseMenus is true.
        /// </summary>
        protected virtual void CloseMenusForCharacterShow()
        {
        }
        
        /// <summary>
        /// Identity hook, applied to the localized dialog text before it is shown.
        /// </summary>
        protected virtual string CustomizeText(string strText)
        {
            return strText;
        }
        
        //
        // Private
        //
        private IEnumerator RunDirectorCommand_RunSubscript(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            // Runs the named "file/script" and waits for it. Every parameter except Script is
            // forwarded to the subscript.
            string strDirectorScript = GetParameter(parameters, "Script", strFileAndScript);
            Dictionary<byte, string> dct_OtherParameters = null;
            if ( parameters != null )
            {
                // Works on a copy, so removing Script does not change the caller's dictionary.
                dct_OtherParameters = new Dictionary<byte, string>(parameters);
                dct_OtherParameters.Remove(Get.GetIndexForParameter("Script"));
            }
            
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunDirectorScript(strDirectorScript, dct_OtherParameters), string.Empty));
        }
        
        /// <summary>
        /// Ends the script named by the Script parameter, given as a "file/script" key. A name that
        /// is not running is ignored.
        /// </summary>
        private IEnumerator RunDirectorCommand_TerminateScript(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strDirectorScript = GetParameter(parameters, "Script", strFileAndScript);
            TerminateScript(strDirectorScript);
            
            yield break;
        }

        /// <summary>
        /// Each branch string has the form "scripts -&gt; action". For "A/x, A/y -&gt; end", the
        /// split on "-&gt;" gives "A/x, A/y " and " end". The action becomes "end", and A/x then
        /// A/y run in turn before the calling script is terminated. A string with no "-&gt;", such
        /// as "A/x", yields a single token, so no scripts run, and its action "a/x" is not "end".
        /// </summary>
        private IEnumerator RunDirectorCommand_BranchOnCondition(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strCondition = GetParameter(parameters, "Condition", strFileAndScript);
            string strScriptsIfTrue = GetParameter(parameters, "ScriptsIfTrue", strFileAndScript);
            string strScriptsIfFalse = GetParameter(parameters, "ScriptsIfFalse", strFileAndScript);
            
            string[] aryTokens_True = strScriptsIfTrue.Split(new string[]{"->"}, StringSplitOptions.None);
            string strAfterAction_True = aryTokens_True[aryTokens_True.Length -1].Trim().ToLower();
            if ( aryTokens_True.Length > 1 )
            {
                aryTokens_True = aryTokens_True[0].Split(',');
            }
            else
            {
                aryTokens_True = null;
            }
            
            string[] aryTokens_False = strScriptsIfFalse.Split(new string[]{"->"}, StringSplitOptions.None);
            string strAfterAction_False = aryTokens_False[aryTokens_False.Length -1].Trim().ToLower();
            if ( aryTokens_False.Length > 1 )
            {
                aryTokens_False = aryTokens_False[0].Split(',');
            }
            else
            {
                aryTokens_False = null;
            }
            
            // The condition is evaluated once, at the moment the command runs, with no waiting for
            // it to become true.
            ConditionTree pConditionTree = new ConditionTree(strCondition);
            foreach ( ConditionNode pNode in pConditionTree.LeafNodes)
            {
                pConditionTree.SetTruthValueAndPropagateToAncestors(pNode, 
                                                                    RequirementsChecker.Get.IsRequirementMet(pNode.Condition));
            }
            
            if ( pConditionTree.TruthValue )
            {
                if ( aryTokens_True != null )
                {
                    foreach ( string strDirectorScript in aryTokens_True )
                    {
                        // Each subscript is awaited before the next one starts.
                        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunDirectorScript(strDirectorScript.Trim()), string.Empty));
                    }
                }
                
                // Only the exact text "end", after trimming and lowering the case, terminates the
                // calling script, and only after the branch's subscripts have finished.
                if ( strAfterAction_True == "end" )
                {
                    TerminateScript(strFileAndScript);
                }
            }
            else
            {
                if ( aryTokens_False != null )
                {
                    foreach ( string strDirectorScript in aryTokens_False )
                    {
                        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunDirectorScript(strDirectorScript.Trim()), string.Empty));
                    }
                }
                
                if ( strAfterAction_False == "end" )
                {
                    TerminateScript(strFileAndScript);
                }
            }
        }
        
        /// <summary>
        /// Waits the parsed number of seconds. When the QuickDirectorScript debug option is on, the
        /// wait is 0.1 seconds and Time is not parsed.
        /// </summary>
        private IEnumerator RunDirectorCommand_Delay(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strTime = GetParameter(parameters, "Time", strFileAndScript);
            
            float fTime = (DebugOptions.Get.QuickDirectorScript == false) ? float.Parse(strTime) : 0.1f;
            
            yield return new WaitForSeconds(fTime);
        }
        
        /// <summary>
        /// Does nothing when no Blocking input exists.
        /// </summary>
        private IEnumerator RunDirectorCommand_UnblockUserTouch(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            if ( m_dct_eType_to_pInput.ContainsKey(DirectorUserInput.InputType.Blocking) )
            {
                m_dct_eType_to_pInput[DirectorUserInput.InputType.Blocking].Destroy();
                
                m_dct_eType_to_pInput.Remove(DirectorUserInput.InputType.Blocking);
            }
            
            yield break;
        }
        
        /// <summary>
        /// The flag is reset first, so a touch received before this command does not count. The
        /// wait ends on a new touch, or when ClearDialogs removes the flag entry. Afterwards, the
        /// Waiting input is destroyed if it still exists.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForUserTouch(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Waiting] = false;
            
            if ( m_dct_eType_to_pInput.ContainsKey(DirectorUserInput.InputType.Waiting) == false )
            {
                m_dct_eType_to_pInput[DirectorUserInput.InputType.Waiting] = CreateDirectorUserInput(DirectorUserInput.InputType.Waiting);
            }
            
            while ( m_dct_eType_to_bInputReceived.ContainsKey(DirectorUserInput.InputType.Waiting) && m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Waiting] == false )
            {
                yield return CoroutineCaches.NextFrame;
            }

            DirectorUserInput pInput;
            if ( m_dct_eType_to_pInput.TryGetValue(DirectorUserInput.InputType.Waiting, out pInput) )
            {
                pInput.Destroy();
                m_dct_eType_to_pInput.Remove(DirectorUserInput.InputType.Waiting);
            }
        }
        
        /// <summary>
        /// Same as WaitForUserTouch, but the wait also ends while SkipFlag is true. This handler
        /// leaves SkipFlag unchanged.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForUserTouchOrSkipFlag(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Waiting] = false;
            
            if ( m_dct_eType_to_pInput.ContainsKey(DirectorUserInput.InputType.Waiting) == false )
            {
                m_dct_eType_to_pInput[DirectorUserInput.InputType.Waiting] = CreateDirectorUserInput(DirectorUserInput.InputType.Waiting);
            }
            
            while ( m_dct_eType_to_bInputReceived.ContainsKey(DirectorUserInput.InputType.Waiting) && !(m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Waiting] || m_bSkipFlag) )
            {
                yield return CoroutineCaches.NextFrame;
            }

            DirectorUserInput pInput;
            if ( m_dct_eType_to_pInput.TryGetValue(DirectorUserInput.InputType.Waiting, out pInput) )
            {
                pInput.Destroy();
                m_dct_eType_to_pInput.Remove(DirectorUserInput.InputType.Waiting);
            }
        }
        
        /// <summary>
        /// Text is a localization key, resolved before it is set on the floating text fetched by ID
        /// and Context.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateText(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strID = GetParameter(parameters, "ID", strFileAndScript);
            string strContext = GetParameter(parameters, "Context", strFileAndScript);
            string strTextKey = GetParameter(parameters, "Text", strFileAndScript);
            
            FloatingText pText = FloatingTextManager.Get.GetText(strID, strContext);
            pText.SetText(strTextKey.LocalizeKey());
            
            yield break;
        }
        
        private IEnumerator RunDirectorCommand_DestroyText(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strID = GetParameter(parameters, "ID", strFileAndScript);
            FloatingTextManager.Get.DestroyText(strID);
            
            yield break;
        }
        
        /// <summary>
        /// First destroys every input object of any type. The do-while then waits at least one
        /// frame before checking the flag. The flag is reset afterwards, so the next wait needs a
        /// new notify.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForManualNotify(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            RALREVANEngine.SafeDestroyAndClear(m_dct_eType_to_pInput);
            
            m_bManualNotify = false;
            
            do 
            {
                yield return CoroutineCaches.NextFrame;
            } while ( m_bManualNotify == false );
            
            m_bManualNotify = false;
        }
        
        /// <summary>
        /// Resources is parsed into a map from resource code to amount, and that map is applied as
        /// a single transaction.
        /// </summary>
        private IEnumerator RunDirectorCommand_ApplyResources(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strResources = GetParameter(parameters, "Resources", strFileAndScript);
            bool bAmountsAreCosts = Boolean.Parse(GetParameter(parameters, "AmountsAreCosts", strFileAndScript));
            
            Dictionary<string, long> dct_strResourceCode_to_lAmount = Text.GetLongCountMapFromString(strResources, false);
            ResourceCollection pTransaction = new ResourceCollection(dct_strResourceCode_to_lAmount, bAmountsAreCosts);
            ResourceManager.Get.ApplyTransaction(pTransaction, false);
            
            yield break;
        }
        
        /// <summary>
        /// Builds the condition tree once, then waits on it through Handle_WaitForCondition.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForCondition(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strCondition = GetParameter(parameters, "Condition", strFileAndScript);
            ConditionTree pConditionTree = new ConditionTree(strCondition);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_WaitForCondition(pConditionTree), string.Empty));
        }
        
        /// <summary>
        /// Only the resource codes in the parameter matter, not their amounts. Each frame, the wait
        /// continues while any award-on-spawn doober carries one of those codes, and it ends on the
        /// first check that finds none.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForResourceDoobers(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strResources = GetParameter(parameters, "Resources", strFileAndScript);
            Dictionary<string, int> dct_strResources = Text.GetIntCountMapFromString(strResources, false);
            
            while (true)
            {
                ResourceCollection pDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();
                
                bool bAnyDoobers = false;
                foreach ( string strResourceCode in pDoobers.GetResourceCodes() )
                {
                    if ( dct_strResources.ContainsKey(strResourceCode) )
                    {
                        bAnyDoobers = true;
                        break;
                    }
                }

                if ( !bAnyDoobers )
                {
                    break;
                }

                yield return CoroutineCaches.NextFrame;
            }
        }
        
        /// <summary>
        /// Every parameter is read before the menu check. A missing Animated, ScaleID or
        /// ParentVisualID value therefore throws even when the menu handle is unknown.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_CreateAsset(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strAssetID = GetParameter(parameters, "AssetID", strFileAndScript);
            string strPositionID = GetParameter(parameters, "PositionID", strFileAndScript);
            string strDepth = GetParameter(parameters, "Depth", strFileAndScript);
            bool bAnimated = Boolean.Parse(GetParameter(parameters, "Animated", strFileAndScript));
            string strScaleID = GetParameter(parameters, "ScaleID", strFileAndScript);
            string strParentVisualID = GetParameter(parameters, "ParentVisualID", strFileAndScript);	

            string strParamCheck = strScaleID.ToLower();
            if ( strParamCheck == "none" )
            {
                strScaleID = null;
            }

            strParamCheck = strParentVisualID.ToLower();
            if ( strParamCheck == "none" )
            {
                strParentVisualID = null;
            }
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ShowAsset(strVisualHandleID, strAssetID, strPositionID, strDepth, bAnimated, strScaleID, strParentVisualID, false);
            }

            yield break;
        }
        
        private IEnumerator RunDirectorCommand_ScriptedMenu_ShowAsset(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualIDs = GetParameter(parameters, "VisualHandleIDs", strFileAndScript);
			// The list is split on commas, and each ID is trimmed when it is used.
			string[] ary_strVisualIDs = strVisualIDs.Split(',');

            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
				for ( int iter = 0; iter < ary_strVisualIDs.Length; iter++ )
				{
                	// Passes only the visual ID, with every other argument null or false.
                	pMenu.ShowAsset(ary_strVisualIDs[iter].Trim(), null, null, null, false, null, null, false);
				}
            }
            
            yield break;
        }
        
        private IEnumerator RunDirectorCommand_ScriptedMenu_HideAsset(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualIDs = GetParameter(parameters, "VisualHandleIDs", strFileAndScript);
			string[] ary_strVisualIDs = strVisualIDs.Split(',');

            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
				for ( int iter = 0; iter < ary_strVisualIDs.Length; iter++ )
				{
                	pMenu.HideAsset(ary_strVisualIDs[iter].Trim());
				}
            }
            
            yield break;
        }
        
        /// <summary>
        /// MoveExponent and SinusoidShape are parsed before the menu check, so invalid values throw
        /// even for an unknown menu. The move is tracked under the calling script's key, whereas
        /// script runs are tracked under the empty key.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_MoveAsset(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strDestinationPositionID = GetParameter(parameters, "DestinationPositionID", strFileAndScript);
            string strTimeID = GetParameter(parameters, "TimeID", strFileAndScript);
            float fExponent = float.Parse(GetParameter(parameters, "MoveExponent", strFileAndScript));
            SinusoidShape eSinusoidShape = GetParameter(parameters, "SinusoidShape", strFileAndScript).ToEnum<SinusoidShape>();
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMenu.Handle_MoveAsset(strVisualHandleID, strDestinationPositionID, strTimeID, fExponent, eSinusoidShape), strFileAndScript));
            }
        }
        
        /// <summary>
        /// Waits for the menu's speed-based move to finish. Nothing happens when the menu handle is
        /// unknown.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_MoveAssetUsingSpeed(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strDestinationPositionID = GetParameter(parameters, "DestinationPositionID", strFileAndScript);
            string strSpeedID = GetParameter(parameters, "SpeedID", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMenu.Handle_MoveAssetUsingSpeed(strVisualHandleID, strDestinationPositionID, strSpeedID), strFileAndScript));
            }
        }
        
        /// <summary>
        /// With conditions [A, B] and destinations [X, Y], if A is false and B is true then the
        /// asset moves to Y. If no condition is true, the destination passed on is null. A winning
        /// condition at a position past the end of the destination list throws.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_MoveAssetUsingSpeedWithConditions(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strSpeedID = GetParameter(parameters, "SpeedID", strFileAndScript);
            string strDestinationPositionIDs = GetParameter(parameters, "DestinationPositionIDs", strFileAndScript);
            string strConditions = GetParameter(parameters, "Conditions", strFileAndScript);

            string[] ary_strDestinationIDs = strDestinationPositionIDs.GetStringArray();
            string[] ary_strConditions = strConditions.GetStringArray();

            string strResolvedDestinationID = null;
            
            for ( int iter = 0; iter < ary_strConditions.Length; iter++ )
            {
                string strCurrentCondition = ary_strConditions[iter];

                ConditionTree pConditionTree = new ConditionTree(strCurrentCondition);
                foreach ( ConditionNode pNode in pConditionTree.LeafNodes)
                {
                    pConditionTree.SetTruthValueAndPropagateToAncestors(pNode, 
                                                                        RequirementsChecker.Get.IsRequirementMet(pNode.Condition));
                }

                if ( pConditionTree.TruthValue )
                {
                    strResolvedDestinationID = ary_strDestinationIDs[iter];
                    break;
                }
            }
                                                 
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMenu.Handle_MoveAssetUsingSpeed(strVisualHandleID, strResolvedDestinationID, strSpeedID), strFileAndScript));
            }
        }
        
        /// <summary>
        /// Depth is passed to the menu as a string, without parsing.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_ChangeDepth(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strDepth = GetParameter(parameters, "Depth", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ChangeDepth(strVisualHandleID, strDepth);
            }
            
            yield break;
        }
        
        private IEnumerator RunDirectorCommand_ScriptedMenu_ChangeAsset(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strAssetID = GetParameter(parameters, "AssetID", strFileAndScript);
            string strFlipped = GetParameter(parameters, "Flipped", strFileAndScript);
            // Flipped is optional and defaults to false when empty.
            bool bFlipped = (!string.IsNullOrEmpty(strFlipped) && bool.Parse(strFlipped));
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ChangeAsset(strVisualHandleID, strAssetID, bFlipped);
            }
            
            yield break;
        }
        
        private IEnumerator RunDirectorCommand_ScriptedMenu_PlayAnimation(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strAnimationID = GetParameter(parameters, "AnimationID", strFileAndScript);
            // Looping is required, and Boolean.Parse throws when it is missing or invalid.
            bool bLooping = Boolean.Parse(GetParameter(parameters, "Looping", strFileAndScript));
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.PlayAnimation(strVisualHandleID, strAnimationID, bLooping);
            }
            
            yield break;
        }
        
        private IEnumerator RunDirectorCommand_ScriptedMenu_StopAnimation(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.StopAnimation(strVisualHandleID);
            }
            
            yield break;
        }
		
        private IEnumerator RunDirectorCommand_ScriptedMenu_ChangeAssetScale(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strScaleID = GetParameter(parameters, "ScaleID", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ChangeAssetScale(strVisualHandleID, strScaleID);
            }
            
            yield break;
        }
        
        /// <summary>
        /// ParentVisualID and PositionID must both be present. The value "none", in any letter
        /// case, turns either one into null.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_ChangeAssetParent(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strParentVisualID = GetParameter(parameters, "ParentVisualID", strFileAndScript);
            string strPositionID = GetParameter(parameters, "PositionID", strFileAndScript);	

            string strParamCheck = strParentVisualID.ToLower();
            if ( strParamCheck == "none" )
            {
                strParentVisualID = null;
            }

            strParamCheck = strPositionID.ToLower();
            if ( strParamCheck == "none" )
            {
                strPositionID = null;
            }
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ChangeAssetParent(strVisualHandleID, strParentVisualID, strPositionID);
            }

            yield break;
        }
		
        /// <summary>
        /// Delegates the wait to the menu's time handler and awaits it. Nothing happens when the
        /// menu handle is unknown.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_WaitForTime(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strTimeID = GetParameter(parameters, "TimeID", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMenu.Handle_WaitForTime(strTimeID), strFileAndScript));
            }
        }

        private IEnumerator RunDirectorCommand_ScriptedMenu_ChangeAssetRotation(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            // Rotation is required and parsed as a float before the menu check.
            float fRotation = float.Parse(GetParameter(parameters, "Rotation", strFileAndScript));
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ChangeAssetRotation(strVisualHandleID, fRotation);
            }
            
            yield break;
        }

        private IEnumerator RunDirectorCommand_ScriptedMenu_SetAssetColor(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strColor = GetParameter(parameters, "Color", strFileAndScript);

            string[] ary_Color = strColor.GetStringArray();
            // Only the first four entries are used. Each is trimmed and parsed as an int, and the
            // four are passed to ToColor in order.
            int[] ary_iColor = { int.Parse(ary_Color[0].Trim()),
                            int.Parse(ary_Color[1].Trim()),
                            int.Parse(ary_Color[2].Trim()),
                            int.Parse(ary_Color[3].Trim()) };

            Color pColor = ary_iColor.ToColor();

            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.SetAssetColor(strVisualHandleID, pColor);
            }
            
            yield break;
        }

        private IEnumerator RunDirectorCommand_ScriptedMenu_ChangeAssetScaleforSize(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strSizeID = GetParameter(parameters, "SizeID", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                pMenu.ChangeAssetScaleForSize(strVisualHandleID, strSizeID);
            }

            yield break;
        }

        /// <summary>
        /// Awaits the menu's scaling coroutine. The non-yield variant of the command shares this
        /// handler.
        /// </summary>
        private IEnumerator RunDirectorCommand_ScriptedMenu_ScaleAssetOverTimeForSize(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenuHandleID = GetParameter(parameters, "MenuHandleID", strFileAndScript);
            string strVisualHandleID = GetParameter(parameters, "VisualHandleID", strFileAndScript);
            string strEndSizeID = GetParameter(parameters, "EndSizeID", strFileAndScript);
            string strTimeID = GetParameter(parameters, "TimeID", strFileAndScript);
            
            if ( ScriptedMenu_CheckMenuHandleID(strMenuHandleID) )
            {
                Menu_ScriptedPresentation pMenu = m_dct_strHandleID_to_pMenu[strMenuHandleID];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pMenu.Handle_ScaleAssetOverTimeForSize(strVisualHandleID, strEndSizeID, strTimeID), strFileAndScript));
            }
        }
        
        /// <summary>
        /// If the location already has a dialog, nothing is shown and no character mapping is
        /// added. Otherwise a new dialog is created, given its render layer and registered in both
        /// maps before its Show transition is awaited. The character map uses Add, so showing a
        /// character that is already mapped to another location throws.
        /// </summary>
        private IEnumerator RunDirectorCommand_Show(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strChar = GetParameter(parameters, "Char", strFileAndScript);
            string strMood = GetParameter(parameters, "Mood", strFileAndScript);
            string strLocation = GetParameter(parameters, "Location", strFileAndScript);
            string strTransitionInType = GetParameter(parameters, "TransitionInType", strFileAndScript);
            string strCloseMenus = GetParameter(parameters, "CloseMenus", strFileAndScript);
            // A missing or empty CloseMenus counts as true, so menus close unless the script
            // passes "false".
            bool bCloseMenus = (!string.IsNullOrEmpty(strCloseMenus)) ? Boolean.Parse(strCloseMenus) : true;
            
            string strOptional_RenderLayer = GetParameter(parameters, "RenderLayer", strFileAndScript);
            
            string strOptional_ShowTapToContinueText = GetParameter(parameters, "ShowTapToContinueText", strFileAndScript);
            bool bShowTapToContinueText = (!string.IsNullOrEmpty(strOptional_ShowTapToContinueText)) ? Boolean.Parse(strOptional_ShowTapToContinueText) : false;
            
            string strOverrideLocation = GetParameter(parameters, "OverrideLocation", strFileAndScript);
            
            if ( bCloseMenus )
            {
                CloseMenusForCharacterShow();
            }
            
            CharacterDialog pDialog;
            if ( m_dct_strLocation_to_pDialog.TryGetValue(strLocation, out pDialog) )
            {
            }
            else
            {
                pDialog = CreateDialog();
                if ( !string.IsNullOrEmpty(strOptional_RenderLayer) )
                {
                    pDialog.RenderLayer = (int)strOptional_RenderLayer.ToEnum<RenderLayer>();
                }
            
                m_dct_strLocation_to_pDialog.Add(strLocation, pDialog);
                m_dct_strCharacter_to_strLocation.Add(strChar, strLocation);
                // Everything needed to display the dialog is passed to the dialog's own Show
                // coroutine, which is awaited.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pDialog.Show(strChar, strMood, strLocation, strTransitionInType, bShowTapToContinueText, strOverrideLocation), string.Empty));
            }
        }
        
        /// <summary>
        /// Waits for the hide transition, then removes the dialog from both maps, so WaitForDialog
        /// on that location ends once the transition has finished. An unknown character does
        /// nothing.
        /// </summary>
        private IEnumerator RunDirectorCommand_Hide(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strChar = GetParameter(parameters, "Char", strFileAndScript);
            string strTransitionOutType = GetParameter(parameters, "TransitionOutType", strFileAndScript);
            
            string strLocation;
            if ( m_dct_strCharacter_to_strLocation.TryGetValue(strChar, out strLocation) )
            {
                CharacterDialog pDialog = m_dct_strLocation_to_pDialog[strLocation];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pDialog.Hide(strTransitionOutType), string.Empty));
                
                m_dct_strLocation_to_pDialog.Remove(strLocation);
                m_dct_strCharacter_to_strLocation.Remove(strChar);
            }
        }
        
        private IEnumerator RunDirectorCommand_Dialog(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strChar = GetParameter(parameters, "Char", strFileAndScript);
            // The text key is localized first, and CustomizeText is applied to the result.
            string strText = CustomizeText(GetParameter(parameters, "Text", strFileAndScript).LocalizeKey());
            float fDelay = float.Parse(GetParameter(parameters, "Delay", strFileAndScript));
            string strIgnoreHurry = GetParameter(parameters, "IgnoreHurry", strFileAndScript);
            bool bIgnoreHurry = false;
            if ( !string.IsNullOrEmpty(strIgnoreHurry) )
            {
                bIgnoreHurry = Boolean.Parse(strIgnoreHurry);
            }
            
            string strLocation;
            if ( m_dct_strCharacter_to_strLocation.TryGetValue(strChar, out strLocation) )
            {
                CharacterDialog pDialog = m_dct_strLocation_to_pDialog[strLocation];
                
                // Unless IgnoreHurry is set, the Hurrying flag is reset and a Hurrying input is
                // ensured, so only a touch received during this line can hurry it.
                if ( bIgnoreHurry == false )
                {
                    m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Hurrying] = false;
                    
                    if ( m_dct_eType_to_pInput.ContainsKey(DirectorUserInput.InputType.Hurrying) == false )
                    {
                        m_dct_eType_to_pInput[DirectorUserInput.InputType.Hurrying] = CreateDirectorUserInput(DirectorUserInput.InputType.Hurrying);
                    }
                }
                
                // The previous text is cleared before the optional delay, so the box stays empty
                // during that wait.
                pDialog.ClearDialog();
                
                if ( fDelay > 0f )
                {
                    yield return new WaitForSeconds(fDelay);
                }
                
                // strFileAndScript must be the key of a running script. A new CoroutineRunner
                // replaces any earlier one stored on that script.
                DirectorScript pDirectorScript = m_dct_strFileAndScript_pDirectorScript[strFileAndScript];
                pDirectorScript.m_pCoroutineRunner = new CoroutineRunner();
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pDirectorScript.m_pCoroutineRunner.StartCoroutine(pDialog.Dialog(strText)), string.Empty));

                // Polls the runner each frame. Once the Hurrying flag is true it stays true, so
                // HurryDialog is called on every later frame until the text finishes.
                while ( pDirectorScript.m_pCoroutineRunner.Done == false )
                {
                    if ( bIgnoreHurry == false && m_dct_eType_to_bInputReceived.ContainsKey(DirectorUserInput.InputType.Hurrying) && m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Hurrying] )
                    {
                        pDialog.HurryDialog();
                    }
                
                    yield return CoroutineCaches.NextFrame;
                }
                
                // Destroys the Hurrying input only if this handler asked for it, which is when
                // IgnoreHurry is false.
                DirectorUserInput pHurry;
                if ( bIgnoreHurry == false && m_dct_eType_to_pInput.TryGetValue(DirectorUserInput.InputType.Hurrying, out pHurry) )
                {
                    pHurry.Destroy();
                    
                    m_dct_eType_to_pInput.Remove(DirectorUserInput.InputType.Hurrying);
                }
            }
        }
        
        /// <summary>
        /// Waits until the location has no dialog, which happens after Hide or ClearDialogs.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForDialog(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strLocation = GetParameter(parameters, "Location", strFileAndScript);

            while ( m_dct_strLocation_to_pDialog.ContainsKey(strLocation) )
            {
                yield return CoroutineCaches.NextFrame;
            }
        }
        
        /// <summary>
        /// An unknown character makes this command end immediately.
        /// </summary>
        private IEnumerator RunDirectorCommand_MoodChange(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strChar = GetParameter(parameters, "Char", strFileAndScript);
            string strMood = GetParameter(parameters, "Mood", strFileAndScript);

            string strLocation;
            if ( m_dct_strCharacter_to_strLocation.TryGetValue(strChar, out strLocation) )
            {
                CharacterDialog pDialog = m_dct_strLocation_to_pDialog[strLocation];
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pDialog.MoodChange(strMood), string.Empty));
            }
        }
        
        /// <summary>
        /// Sets a global integer variable. Int32.Parse throws on a non-integer Value.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetVariable(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strName = GetParameter(parameters, "Name", strFileAndScript);
            string strValue = GetParameter(parameters, "Value", strFileAndScript);
            
            GlobalVariableManager.Get.SetVariable(strName, Int32.Parse(strValue));
            
            yield break;
        }
        
        /// <summary>
        /// HashSet.Add returns false while the name is held, so the loop retries every frame until
        /// the holder releases it. A free name is taken at once. A second acquire of a held name
        /// waits, even when it comes from the same script.
        /// </summary>
        private IEnumerator RunDirectorCommand_AcquireLock(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strName = GetParameter(parameters, "Name", strFileAndScript);
            
            while ( m_set_strLocks.Add(strName) == false )
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// Only reports whether the name is free. It does not reserve the name.
        /// </summary>
        public bool CanAcquireLock(string strLock)
        {
            return m_set_strLocks.Contains(strLock) == false;
        }
        
        /// <summary>
        /// Releasing a name that is not held does nothing.
        /// </summary>
        private IEnumerator RunDirectorCommand_ReleaseLock(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strName = GetParameter(parameters, "Name", strFileAndScript);
            
            bool bRemoved = m_set_strLocks.Remove(strName);
            
            yield break;
        }
        
        /// <summary>
        /// Every comma-separated context is trimmed and set to the same parsed value.
        /// </summary>
        private IEnumerator RunDirectorCommand_TutorialCondition(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strAllConditionContexts = GetParameter(parameters, "ConditionContexts", strFileAndScript);
            bool bValue = bool.Parse(GetParameter(parameters, "Value", strFileAndScript));

            string[] ary_strConditionContext = strAllConditionContexts.Split(',');
            for ( int iter = 0; iter < ary_strConditionContext.Length; iter++ )
            {
                TutorialManager.Get.SetTutorialCondition(ary_strConditionContext[iter].Trim(), bValue);
            }
            
            yield break;
        }

        private IEnumerator RunDirectorCommand_DebugLog(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strText = GetParameter(parameters, "Text", strFileAndScript);
            
            yield break;
        }
        
        /// <summary>
        /// Menu handlers check a handle here before indexing the menu map, so an unknown handle is
        /// skipped instead of throwing.
        /// </summary>
        private bool ScriptedMenu_CheckMenuHandleID(string strMenuHandleID)
        {
            if ( m_dct_strHandleID_to_pMenu.ContainsKey(strMenuHandleID) )
            {
                return true;
            }
            
            return false;
        }
    }
}
