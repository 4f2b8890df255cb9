/*
 * Runs one director script as a coroutine. It takes the command list for a file and script from
 * DirectorScriptManager and, for each command, waits until DirectorScriptRunner allows a command,
 * looks up its function and starts it tracked under the context string passed to the constructor.
 * That shared context lets Destroy stop every command coroutine at once before it clears the file
 * and parameter stacks. Terminate sets a flag that the loop checks before and after each command.
 */
namespace RALREVAN.TK2D
{
    using System.Collections;
    using System.Collections.Generic;
    using Util;
    using UnityEngine;

    /// <summary>
    /// Similar to DialogScript, but with some important differences
    /// </summary>
    public class DirectorScript : IDestroyable
    {        
        public CoroutineRunner m_pCoroutineRunner;
        private string m_strFileAndScript;
        private bool m_bTerminateCurrentScript;
        private bool m_bFinished;
        /// <summary>
        /// The stacks keep the file and parameters of the innermost active run on top. If
        /// RunDirectorScript runs again while another run is active, its entries sit above the
        /// earlier ones until it ends.
        /// </summary>
        private Stack<string> m_stk_strCurrentFile = new Stack<string>();
        private Stack<Dictionary<byte, string>> m_stk_dct_strCurrentSubScriptParameters = new Stack<Dictionary<byte, string>>();
        
        public DirectorScript(string strFileAndScript)
        {
            m_strFileAndScript = strFileAndScript;
        }
        
        public bool IsTerminated
        {
            get
            {
                return m_bTerminateCurrentScript;
            }
        }
        
        public bool IsFinished
        {
            get
            {
                return m_bFinished;
            }
        }
        
        public void Destroy()
        {
            DirectorScriptRunner.Get.StopAllTrackedCoroutinesForContext(m_strFileAndScript);
            if (m_pCoroutineRunner != null)
            {
                m_pCoroutineRunner.SafeStop();
            }
            Clear();
        }
        
        public IEnumerator RunDirectorScript(string strFile, string strScript, Dictionary<byte, string> dct_strParameterName_to_strParameterValue = null)
        {            
            m_stk_strCurrentFile.Push(strFile);
            // Parameters are pushed only when given, so a run without parameters leaves an
            // enclosing run's dictionary on top for GetSubscriptParameter.
            if (dct_strParameterName_to_strParameterValue != null)
            {
                m_stk_dct_strCurrentSubScriptParameters.Push(dct_strParameterName_to_strParameterValue);
            }
                        
            List<DirectorScriptManager.DirectorCommand> lst_Commands = DirectorScriptManager.Get.GetCommands(strFile, strScript);            
            foreach (DirectorScriptManager.DirectorCommand pCommand in lst_Commands)
            {
                while (!DirectorScriptRunner.Get.CanRunScriptCommand())
                {
                    yield return CoroutineCaches.NextFrame;
                }

                if (m_bTerminateCurrentScript)
                {
                    yield break;
                }           

                DirectorScriptRunner.FunctionAndParameters fap = DirectorScriptRunner.Get.GetCommand(DirectorScriptRunner.Get.GetCommandForIndex(pCommand.CommandIndex));
                IEnumerator func = fap.Function(pCommand.Parameters, m_strFileAndScript);        
                Coroutine cor = RALREVANEngine.Get.StartCoroutine(DirectorScriptRunner.Get.TrackCoroutine(func, m_strFileAndScript));                
                // Only commands flagged YieldOnFunction hold the script until they finish; other
                // commands keep running while the next command starts.
                if (cor != null && fap.YieldOnFunction == true)
                {
                    yield return cor;
                }
                
                if (m_bTerminateCurrentScript)
                {
                    yield break;
                }                           
            }
            
            m_stk_strCurrentFile.Pop();
            if (dct_strParameterName_to_strParameterValue != null)
            {
                m_stk_dct_strCurrentSubScriptParameters.Pop();
            }
            
            // This is set only after every command has run; a terminated run returns early and
            // leaves it false.
            m_bFinished = true;
        }
        
        public void Terminate()
        {
            // The flag is set before Destroy so that the run loop exits at its next check.
            m_bTerminateCurrentScript = true;
            Destroy();
        }
        
        public string GetSubscriptParameter(string strParameterName)
        {
            // The runner maps the name to a byte key, which is looked up in the top dictionary;
            // Stack.Peek throws InvalidOperationException if no dictionary was pushed.
            return m_stk_dct_strCurrentSubScriptParameters.Peek().TryGetValueOrReturnDefault(DirectorScriptRunner.Get.GetIndexForParameter(strParameterName));
        }
        
        public void Clear()
        {
            m_stk_strCurrentFile.Clear();
            m_stk_dct_strCurrentSubScriptParameters.Clear();
        }
    }            
}
