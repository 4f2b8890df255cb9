/*
 * Loads director scripts from text files into a lookup from file name to script code to an ordered
 * command list, and hands those lists out by name. LoadScripts clears the lookup, reads an index
 * file that lists file codes one per line, loads each file, and passes its text to the parser
 * under the last segment of its path. The parser is a line-by-line state machine. A script code in
 * angle brackets opens a script, a bare word is a command, and a following line indented two
 * spaces in "name : value" form is one of that command's parameters. Comments, blank lines and
 * lines that match no rule are skipped. DirectorScriptRunner turns command and parameter names
 * into byte indices, so it must exist before loading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace RALREVAN.TK2D
{
    public class DirectorScriptManager : GameComponent
    {
        #region Public_Member_Functions - STANDARD HEADER

        public DirectorScriptManager()
        {
            s_instance = this;
        }
        ~DirectorScriptManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion //Public_Member_Functions


        #region Public_Member_Properties - STANDARD HEADER

        public static DirectorScriptManager Get
        {
            get { return s_instance; }
        }
        #endregion //Public_Member_Properties



        #region Public_Methods

        /// <summary>
        /// Load the queue of commands so that they will sequentially execute
        /// </summary>
        public void LoadScripts()
        {
            // Clearing first makes a reload replace all scripts rather than merge with them.
            m_dct_strFileCode_to_strScriptCode_to_lst_Commands.Clear();


            //############  LOAD ALL THE FILE-CODES ##########
            List<String> lst_strFileCodes_InDirectory = RALREVAN.Util.Text.GetLines(InputFileManager.Get.GetFileText("DirectorScripts/_AllScripts.txt"));

            // Each line of the index is a file code, which may include folders.
            foreach (String strFileCode in lst_strFileCodes_InDirectory)
            {
                // For example, "Chapter1/Intro" becomes "DirectorScripts/Chapter1/Intro.txt".
                String strDirectorScriptFilePath = "DirectorScripts/" + strFileCode + ".txt";

                String strFileContents = InputFileManager.Get.GetFileText(strDirectorScriptFilePath);

                // Only the last path segment becomes the key: "Chapter1/Intro" is stored as
                // "Intro". Two files with the same final name in different folders share a key,
                // and the parser ignores the later one.
                String[] arr_strFileName = strFileCode.Split('/');
                String strFileName = arr_strFileName[arr_strFileName.Length - 1];

                AddScriptsInFileToDictionary(strFileName, strFileContents, m_dct_strFileCode_to_strScriptCode_to_lst_Commands);
            }
        }

        /// <param name="strFileCode">Example: "Globals"</param>
        /// <param name="strScriptCode">Example: "Intro"</param>
        public List<DirectorCommand> GetCommands(String strFileCode, String strScriptCode)
        {
            // Returns null if either the file or the script is unknown. Otherwise it returns the
            // stored list itself, so changes made by the caller change the loaded script.
            Dictionary<String, List<DirectorCommand>> dct_strScriptCode_to_List_DirectorCommand;
            if (m_dct_strFileCode_to_strScriptCode_to_lst_Commands.TryGetValue(strFileCode, out dct_strScriptCode_to_List_DirectorCommand))
            {
                List<DirectorCommand> lst_pDirectorCommand;
                if (dct_strScriptCode_to_List_DirectorCommand.TryGetValue(strScriptCode, out lst_pDirectorCommand))
                    return lst_pDirectorCommand;
                else
                    return null;
            }
            else
                return null;
        }

        #endregion //Public_Methods


        #region Script_Loading

        #region Types

        /// <summary>
        /// A parsed command. CommandIndex is DirectorScriptRunner's index for the command name.
        /// Parameters maps parameter indices to raw value text, and stays null for a command with
        /// no parameters.
        /// </summary>
        public class DirectorCommand
        {
            public Byte CommandIndex;
            public Dictionary<Byte, String> Parameters;
        }
        #endregion //Types

        /// <summary>
        /// file input = "Globals"
        /// </summary>
        private static void AddScriptsInFileToDictionary(String strFileCode, String strFileContents, Dictionary<String, Dictionary<String, List<DirectorCommand>>> dct_strFileCode_to_strScriptCode_to_lst_Commands)
        {
            // The open and close markers must sit alone at the very start of a line, with only
            // trailing whitespace allowed.
            String strPattern_MultiLineComment_Open = @"^\/\*\s*$";
            String strPattern_MultiLineComment_Close = @"^\*\/\s*$";
            // Needs at least one character after "//". A bare "//" line fails this pattern but is
            // still skipped by the fallback branch.
            String strPattern_SingleLineComment = @"^\/{2}.+";
            // For example, "<Intro>" captures "Intro".
            String strPattern_ScriptCode = @"^<(\w+)>\s*$";
            // One word with no leading whitespace, for example "ShowText".
            String strPattern_Command = @"^(\w+)\s*$";
            // Requires exactly two leading whitespace characters, then an identifier, then
            // whitespace on both sides of the colon. "  Text : Hello there" gives "Text" and
            // "Hello there". A four-space indent or "Text: x" does not match. The greedy ".+"
            // keeps any trailing spaces in the value.
            String strPattern_Parameter = @"^\s{2}(\w+)\s+:\s+(.+)\s*";

            // Carriage returns are removed before splitting on "\n", so files with CRLF and LF
            // line endings produce the same lines.
            String strPattern_CarriageReturn_Init = @"\n";
            String strPattern_CarriageReturn_ToRemove = @"\r";

            //Ignore comments beginning with a space followed by '//', anywhere in the file
            String strPattern_SingleLineComment_Padded = @"^\s+\/\/*.+";

            //Incorrect format
            String strPattern_InvalidPattern_ScriptCode = @"^\s+<\w+>\s*$"; //script codes shouldn't have spaces before them
            // Matches script codes with spaces inside, such as "<Intro Scene>". Valid codes would
            // also match, but they are tested first.
            String strPattern_InvalidPattern_LazyPeople = @"^<[\w|\s]+>\s*$";
            // Matches several words such as "Show Text". It is only tried after the single-word
            // command pattern has failed.
            String strPattern_InvalidPattern_Commands = @"^\w[\w|\s]+\s*$"; //commands shouldn't have spaces in them
            // Matches an indented command such as "  ShowText".
            String strPattern_InvalidPattern_Commands_Padded = @"^\s+\w+\s*$"; //commands shouldn't have spaces before them

            //Attempted multi-line comment
            String strPattern_InvalidPattern_MultiLineComment_Open = @"^\s+\/\*\s*$"; //multiline comments have to be placed at the beginning of the line
            String strPattern_InvalidPattern_MultiLineComment_Close = @"^\s+\*\/\s*$"; //multiline comments have to be placed at the beginning of the line

            //DUPLICATE FILE SECTION
            if (dct_strFileCode_to_strScriptCode_to_lst_Commands.ContainsKey(strFileCode))
            {
                //Duplicate files are ignored
            }
            else
            {
                // Scripts for this file only; added to the shared lookup once the whole file is
                // parsed.
                Dictionary<String, List<DirectorCommand>> dct_strScriptCode_to_List_DirectorCommand = new Dictionary<string, List<DirectorCommand>>();

                Match pMatch = null;

                // Stored commands are filed under whichever script code was read last.
                String strCurrentScriptCode = String.Empty;
                DirectorCommand pCurrentDirectorCommand = null; //These are actions and parameters of actions

                // Removing "\r" before the split means no line keeps a trailing carriage return.
                strFileContents = Regex.Replace(strFileContents, strPattern_CarriageReturn_ToRemove, String.Empty); //Get rid of carriage returns immediately, as they are incompatible
                String[] arr_strLines = Regex.Split(strFileContents, strPattern_CarriageReturn_Init);
                
                // Parsing starts by looking for a script code, so lines before the first code are
                // skipped.
                State eState = State.Accepting_ScriptCodes;

                //Loop through the lines and add command-chains to the dictionary
                Index_0or1 iLine = new Index_0(0);
                // Each pass either advances iLine, or changes state and leaves the line where it
                // is so that the next pass reads the same line under the new state. iLine.Index_0
                // is the array position.
                while (iLine.Index_0 < arr_strLines.Length)
                {
                    String strLine = arr_strLines[iLine.Index_0];

                    //################ SINGLE LINE COMMENTS ################

                    if (strLine.Contains("//") && !Regex.IsMatch(strLine, strPattern_Parameter))
                    {
                        // A line that contains "//" but matches neither comment pattern is skipped
                        // as well.
                        if (Regex.IsMatch(strLine, strPattern_SingleLineComment))
                        {
                            //Gobble it
                            iLine++;
                        }
                        else if( Regex.IsMatch(strLine, strPattern_SingleLineComment_Padded) )
                        {
                            //Gobble it
                            iLine++;
                        }
                        else
                        {
                            //Gobble it
                            iLine++;
                        }
                    }


                    //################ MULTI-LINE COMMENTS ################

                    else if (strLine.Contains("/*") && !Regex.IsMatch(strLine, strPattern_Parameter))
                    {
                        if (Regex.IsMatch(strLine, strPattern_MultiLineComment_Open))
                        {
                            // Returns with iLine on the closing line, or at the end of the array
                            // if there is none.
                            SkipOverMultilineComments(arr_strLines, strPattern_MultiLineComment_Close, strPattern_InvalidPattern_MultiLineComment_Close, ref iLine, ref strLine);
                            iLine++; //Left pointing to "*/", stepping on leaves us pointing past it
                        }
                        else if (Regex.IsMatch(strLine, strPattern_InvalidPattern_MultiLineComment_Open))
                        {
                            //Gobble it
                            iLine++;
                        }
                        else
                        {
                            //Gobble it
                            iLine++;
                        }
                    }

                    //################ COMMANDS IN SCRIPT MODE ################

                    else if (eState == State.Accepting_Commands)
                    {
                        if (IsMatch(strPattern_Command, strLine, out pMatch))
                        {
                            // The new command is not stored yet. It stays pending until a blank
                            // line, the next command, a script code or the end of the file.
                            pCurrentDirectorCommand = new DirectorCommand();
                            String strCommand = String.Empty;
                            ExtractCommand(pMatch, out strCommand);
                            // The command is not added to the script until a blank line, the next
                            // command or script code, or the end of the file, closes it.
                            pCurrentDirectorCommand.CommandIndex = DirectorScriptRunner.Get.GetIndexForCommand(strCommand);

                            eState = State.Accepting_Parameters; //A command must be a new-line and can be followed by params

                            // Parameters are read from the following lines in
                            // Accepting_Parameters.
                            iLine++;
                        }

                        else
                        {
                            // A multi-word line such as "Show Text" is dropped, along with any
                            // parameters under it, because the state stays Accepting_Commands and
                            // parameter lines are not accepted there.
                            if (Regex.IsMatch(strLine, strPattern_InvalidPattern_Commands))
                            {
                                //Gobble it
                                iLine++;
                            }
                            else if (Regex.IsMatch(strLine, strPattern_InvalidPattern_Commands_Padded))
                            {
                                //Gobble it
                                iLine++;
                            }
                            else
                            {
                                // A line that matches no branch here is skipped.
                                if (IsEmptyLineOrSpaces(strLine))
                                {
                                    // Leaves iLine on the next non-blank line without changing
                                    // state.
                                    SkipOverRepeatedEmptyLines(arr_strLines, ref iLine, ref strLine);
                                }
                                else if (IsMatch(strPattern_ScriptCode, strLine, out pMatch))
                                {
                                    //We're in command mode and we reach a new script code... let it pass
                                    eState = State.Accepting_ScriptCodes;
                                    // iLine is not advanced, so the next pass reads this same line
                                    // under Accepting_ScriptCodes and opens the new script there.
                                    continue;
                                    //Leave this unconsumed
                                }
                                else
                                {
                                    //Gobble it
                                    iLine++;
                                }
                            }
                        }
                    }

                    //################ PARAMETERS IN SCRIPT MODE ################

                    else if (eState == State.Accepting_Parameters)
                    {
                        // For example, "  Delay : 2" adds the index for "Delay" mapped to "2" to
                        // the pending command.
                        if (IsMatch(strPattern_Parameter, strLine, out pMatch))
                        {
                            String strLHS_Identifier = String.Empty;
                            String strRHS_Value = String.Empty;
                            ExtractCommandParameter(pMatch, out strLHS_Identifier, out strRHS_Value);

                            if (pCurrentDirectorCommand.Parameters == null)
                                pCurrentDirectorCommand.Parameters = new Dictionary<Byte, String>();

                            // A parameter name repeated within one command, or two names with the
                            // same index, makes Dictionary.Add throw ArgumentException.
                            pCurrentDirectorCommand.Parameters.Add(DirectorScriptRunner.Get.GetIndexForParameter(strLHS_Identifier), strRHS_Value);

                            iLine++;
                        }

                        else if (IsEmptyLineOrSpaces(strLine))
                        {
                            //Check if there are parameters that should be stored anyway
                            if (pCurrentDirectorCommand != null)
                            {
                                // A blank line closes the pending command. The state stays
                                // Accepting_Parameters, and the next command or script-code line
                                // switches state through the branches below.
                                dct_strScriptCode_to_List_DirectorCommand[strCurrentScriptCode].Add(pCurrentDirectorCommand);
                                pCurrentDirectorCommand = null;
                            }

                            // Leaves iLine on the first non-blank line, or at the end of the
                            // array.
                            SkipOverRepeatedEmptyLines(arr_strLines, ref iLine, ref strLine);
                        }

                        else if (IsMatch(strPattern_Command, strLine, out pMatch))
                        {
                            // Moving straight to a new command stores the current one first.
                            if (pCurrentDirectorCommand != null)
                            {
                                // A command line directly after parameters ends the pending
                                // command without needing a blank line between them.
                                dct_strScriptCode_to_List_DirectorCommand[strCurrentScriptCode].Add(pCurrentDirectorCommand);
                                pCurrentDirectorCommand = null;
                            }
                            // The next pass reads the same line in Accepting_Commands and creates
                            // the new command from it.
                            eState = State.Accepting_Commands;
                            //Leave unconsumed
                        }

                        else if (IsMatch(strPattern_ScriptCode, strLine, out pMatch))
                        {
                            // A script code directly after parameters stores the pending command
                            // under the old script before the code switches scripts.
                            if (pCurrentDirectorCommand != null)
                            {
                                dct_strScriptCode_to_List_DirectorCommand[strCurrentScriptCode].Add(pCurrentDirectorCommand);
                                pCurrentDirectorCommand = null;
                            }
                            // The next pass reads the same line in Accepting_ScriptCodes and opens
                            // the new script.
                            eState = State.Accepting_ScriptCodes;
                            //Leave unconsumed
                        }

                        else
                        {
                            //Gobble it
                            iLine++;
                        }
                    }

                    //################ SCRIPT CODES ################

                    else if (eState == State.Accepting_ScriptCodes)
                    {
                        // In this state, only a valid script code starts a script.
                        if (IsMatch(strPattern_ScriptCode, strLine, out pMatch))
                        {
                            //Always take the script code!
                            ExtractScriptCode(pMatch, out strCurrentScriptCode);
                            // The list is created here so that later stores under
                            // strCurrentScriptCode find it. A script code repeated within one file
                            // makes Dictionary.Add throw ArgumentException.
                            dct_strScriptCode_to_List_DirectorCommand.Add(strCurrentScriptCode, new List<DirectorCommand>());

                            //**Begin a new script
                            iLine++;
                            // A script code on the last line ends the file here.
                            if (iLine.Index_0 >= arr_strLines.Length)
                                continue;
                            // Looks ahead at the line after the code.
                            strLine = arr_strLines[iLine.Index_0];

                            //There has to be some whitespace between the script code and the commands 
                            if (IsEmptyLineOrSpaces(strLine))
                            {
                                // Skips the blank lines after the code. If the next line is not
                                // blank, nothing is skipped and that line is read as a command on
                                // the next pass.
                                SkipOverRepeatedEmptyLines(arr_strLines, ref iLine, ref strLine);
                            }

                            // The next pass reads the line iLine now points at, which is the
                            // script's first command.
                            eState = State.Accepting_Commands; //A command must be a new-line and can be followed by params

                            //Consumed
                        }

                        else if (IsEmptyLineOrSpaces(strLine))
                        {
                            // Leaves iLine on the next non-blank line.
                            SkipOverRepeatedEmptyLines(arr_strLines, ref iLine, ref strLine);
                        }

                        else
                        {
                            // Everything else is skipped while waiting for a script code,
                            // including command and parameter lines that appear before any code.
                            // An indented code such as "  <Intro>" is one of them.
                            if (IsMatch(strPattern_InvalidPattern_ScriptCode, strLine, out pMatch))
                            {
                                //Just ignore this line... it's a formatting error
                                iLine++;
                                continue;
                            }
                            else if (IsMatch(strPattern_InvalidPattern_LazyPeople, strLine, out pMatch))
                            {
                                //Just ignore this line... it's a formatting error
                                iLine++;
                                // A code with spaces, such as "<Intro Scene>", is skipped, so the
                                // commands under it are skipped too until the next valid code.
                                continue;
                            }
                            else if ((strLine.Contains("<") && !strLine.Contains(">")) || (!strLine.Contains("<") && strLine.Contains(">")))
                            {
                                //Just ignore this line... it's a formatting error
                                iLine++;
                            }
                            else
                            {
                                //Gobble it
                                iLine++;
                            }
                        }
                    }
                }

                //Need to catch any uncaught commands at the last line
                if (pCurrentDirectorCommand != null)
                {
                    // Stores a command that is still pending when the file ends without a blank
                    // line after it.
                    dct_strScriptCode_to_List_DirectorCommand[strCurrentScriptCode].Add(pCurrentDirectorCommand);
                    pCurrentDirectorCommand = null;
                }

                // The file is stored even if it contains no scripts, which also makes a later file
                // with the same name count as a duplicate.
                dct_strFileCode_to_strScriptCode_to_lst_Commands.Add(strFileCode, dct_strScriptCode_to_List_DirectorCommand);
            }
        }
        /// <summary>
        /// Steps past the current line and then past any further blank lines. It leaves iLine on
        /// the first non-blank line, or at the array length, and strLine holds the last line read.
        /// For lines ["", "", "X"] starting at 0, it ends at 2 with strLine "X".
        /// </summary>
        private static void SkipOverRepeatedEmptyLines(String[] arr_strTokens, ref Index_0or1 iLine, ref String strLine)
        {
            iLine++;

            if (iLine.Index_0 < arr_strTokens.Length)
            {
                strLine = arr_strTokens[iLine.Index_0];

                while (IsEmptyLineOrSpaces(strLine))
                {
                    iLine++;
                    if (iLine.Index_0 >= arr_strTokens.Length)
                        //If we've reached the end - break to avoid overlimit exception
                        break;
                    else
                        strLine = arr_strTokens[iLine.Index_0];
                }
            }
        }
        private static void SkipOverMultilineComments(String[] arr_strTokens, String strPattern_MultiLineComment_Close, String strPattern_MultiLineComment_Error, ref Index_0or1 iLine, ref String strLine)
        {
            do
            {
                iLine++;
                if (iLine.Index_0 >= arr_strTokens.Length)
                    break;
                strLine = arr_strTokens[iLine.Index_0];

                if (strLine.Contains("*/"))
                {
                    if (Regex.IsMatch(strLine, strPattern_MultiLineComment_Close) || Regex.IsMatch(strLine, strPattern_MultiLineComment_Error))
                        break;
                }
            }
            while (true);
        }
        /// <summary>
        /// Hands back the Match so that callers can read its capture groups.
        /// </summary>
        private static Boolean IsMatch(String strPattern, String strToken, out Match pMatch)
        {
            pMatch = Regex.Match(strToken, strPattern);
            return pMatch.Success;
        }
        /// <summary>
        /// True for an empty line or one made only of whitespace.
        /// </summary>
        private static Boolean IsEmptyLineOrSpaces(String strToken)
        {
            if (strToken == String.Empty)
                return true;

            String strPattern = @"^\s*$";
            return Regex.IsMatch(strToken, strPattern);
        }

        /// <summary>
        /// Group 1 of the script-code pattern is the name inside the brackets.
        /// </summary>
        private static void ExtractScriptCode(Match pMatch, out String strScriptCode)
        {
            strScriptCode = pMatch.Groups[1].Captures[0].Value;
        }
        private static void ExtractCommand(Match pMatch, out String strCommand)
        {
            strCommand = pMatch.Groups[1].Captures[0].Value;
        }
        /// <summary>
        /// Group 1 is the parameter name and group 2 the value text after " : ".
        /// </summary>
        private static void ExtractCommandParameter(Match pMatch, out String strLHS, out String strRHS)
        {
            strLHS = pMatch.Groups[1].Captures[0].Value;
            strRHS = pMatch.Groups[2].Captures[0].Value;
        }
        /// <summary>
        /// Calls to this method are removed at compile time unless MTLDEBUG is defined. When
        /// bPrintSingleString is true, it builds a listing of each script, its command names and
        /// parameter names using DirectorScriptRunner's reverse lookups. When it is false, nothing
        /// is appended.
        /// </summary>
        [Conditional("MTLDEBUG")]
        private static void PrettyPrint_ScriptCodeAndCommands(Dictionary<String, List<DirectorCommand>> dct_strScriptCode_to_lst_Commands, Boolean bPrintSingleString)
        {
            String strSuper = "\n";

            foreach (KeyValuePair<String, List<DirectorCommand>> Scripts in dct_strScriptCode_to_lst_Commands)
            {
                if (bPrintSingleString)
                    strSuper += String.Format("Script Code : {0}\n", Scripts.Key);

                foreach (DirectorCommand pCommand in Scripts.Value)
                {
                    if (bPrintSingleString)
                        strSuper += String.Format("  Command : {0}\n", DirectorScriptRunner.Get.GetCommandForIndex(pCommand.CommandIndex));

                    if (pCommand.Parameters != null)
                    {
                        foreach (KeyValuePair<Byte, String> Parameters in pCommand.Parameters)
                        {
                            if (bPrintSingleString)
                                strSuper += String.Format("    LHS : {0}  RHS : {1}\n", DirectorScriptRunner.Get.GetParameterForIndex(Parameters.Key), Parameters.Value);
                        }
                    }
                }
            }
        }
        #endregion //Script_Loading




        /// <summary>
        /// The parser's states: waiting for a script code, for a command within a script, or for
        /// parameters of the command just read.
        /// </summary>
        public enum State
        {
            NONE,
            Accepting_Parameters,
            Accepting_Commands,
            Accepting_ScriptCodes
        }


        //************************ SINGLETON ***************************
        #region Singleton
        private static DirectorScriptManager s_instance;
        #endregion //Singleton

        /// <summary>
        /// The outer key is the file name without folders, the inner key is the script code, and
        /// each list holds commands in file order.
        /// </summary>
        private Dictionary<String, Dictionary<String, List<DirectorCommand>>> m_dct_strFileCode_to_strScriptCode_to_lst_Commands = new Dictionary<string, Dictionary<string, List<DirectorCommand>>>();
    }
}
