/*
 * Draws an in-game text console while it is shown, with Up and Down browsing a persisted command
 * history, and sends entered lines to debug commands. OnGUI handles the key event before drawing
 * the text field. Return runs the line and appends it to the history list held in
 * PersistentDataManager data, while the arrow keys move m_iHistoryIndex through that list.
 * ExecuteCommand splits a line on spaces and passes the tokens to a virtual overload that
 * subclasses can extend. Commands run script files, set global variables, adjust and sample
 * economy data, grant resources and hide the console.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RALREVAN
{
    public class CommandLine : GameComponent
    {
        //
        // Static Member Variables
        //
        
        private static CommandLine       s_instance;

        static CommandLine()
        {
        }

        public static CommandLine Get
        {
            get { return s_instance; }
        }

        //
        // Member Variables
        //
        
        private bool                     m_bShow = false;
        private string                   m_strCommand = string.Empty;
        /// <summary>
        /// -1 means the user is not browsing history; any other value indexes the persisted history
        /// list.
        /// </summary>
        private int                      m_iHistoryIndex = -1;
        /// <summary>
        /// Holds the text that was typed before browsing began, and restores it when Down moves
        /// past the newest entry.
        /// </summary>
        private string                   m_strCanceledCommand = string.Empty;

        //
        // Initialization and Cleanup
        //

        public CommandLine()
        {
            s_instance = this;
        }

        ~CommandLine()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        
        //
        // Public Methods
        //

        public void Show()
        {
            m_bShow = true;
        }

        public void Hide()
        {
            m_bShow = false;
        }

        public void Toggle()
        {
            m_bShow = !m_bShow;
        }

        public void OnGUI()
        {
            // Nothing is drawn or handled until tuning data and persistent data are loaded, since
            // both the layout and the history come from them.
            if( m_bShow && JSONData.Get != null && JSONData.Get.Tuning_Base != null && PersistentDataManager.Get.Data != null )
            {
                List< string > lst_strCommandHistory = PersistentDataManager.Get.Data.CommandLineHistory;

                bool bMovedInHistory = false;

                // Keys are handled before TextField is called, so a recalled or cleared command is
                // drawn in the same call.
                if( Event.current.type == EventType.KeyDown ) 
                {
                    if( Event.current.keyCode == KeyCode.Return )
                    {
                        if( m_strCommand != string.Empty )
                        {
                            ExecuteCommand( m_strCommand );

                            // Consecutive duplicates are not stored: entering "hide" twice adds
                            // one entry. A save is requested only when the list actually changes.
                            if( lst_strCommandHistory.Count == 0 || 
                                lst_strCommandHistory[lst_strCommandHistory.Count - 1] != m_strCommand )
                            {
                                lst_strCommandHistory.Add( m_strCommand );

                                // The history holds at most 100 entries; adding the 101st drops
                                // the oldest, at index 0.
                                if( lst_strCommandHistory.Count > 100 )
                                {
                                    lst_strCommandHistory.RemoveAt( 0 );
                                }

                                PersistentDataManager.Get.RequestSave();
                            }

                            // Ending browsing here makes the next Up start again from the newest
                            // entry.
                            m_iHistoryIndex = -1;
                            m_strCommand = string.Empty;
                        }
                    }
                    else if( Event.current.keyCode == KeyCode.UpArrow )
                    {
                        if( lst_strCommandHistory.Count > 0 )
                        {
                            // The first Up saves the typed text and jumps to the newest entry, and
                            // later presses step older, stopping at index 0. With history a, b, c
                            // the presses give c, b, a, a.
                            if( m_iHistoryIndex == -1 )
                            {
                                m_strCanceledCommand = m_strCommand;
                                m_iHistoryIndex = lst_strCommandHistory.Count - 1;
                            }
                            else
                            {
                                m_iHistoryIndex = Math.Max( 0, m_iHistoryIndex - 1 );
                            }

                            m_strCommand        = lst_strCommandHistory[ m_iHistoryIndex ];
                            bMovedInHistory     = true;
                        }
                    }
                    else if( Event.current.keyCode == KeyCode.DownArrow )
                    {
                        // Down acts only while browsing. With three entries and the index at 2,
                        // Down makes it 3, which is at least Count, so the saved text comes back
                        // and browsing ends.
                        if( m_iHistoryIndex != -1 )
                        {
                            m_iHistoryIndex++;
                            if( m_iHistoryIndex >= lst_strCommandHistory.Count )
                            {
                                m_iHistoryIndex = -1;
                                m_strCommand    = m_strCanceledCommand;
                            }
                            else
                            {
                                m_strCommand = lst_strCommandHistory[ m_iHistoryIndex ];
                            }

                            bMovedInHistory = true;
                        }
                    }
                }

                // Naming the field and focusing it on every call keeps keyboard input in the
                // console while it is shown.
                GUI.SetNextControlName( "TextBox" );
                m_strCommand = GUI.TextField( new Rect( JSONData.Get.Tuning_Base.CommandLine.Pos.V2.x,
                                                       JSONData.Get.Tuning_Base.CommandLine.Pos.V2.y,
                                                       JSONData.Get.Tuning_Base.CommandLine.Size.V2.x, 
                                                       JSONData.Get.Tuning_Base.CommandLine.Size.V2.y ), m_strCommand );
                GUI.FocusControl( "TextBox" );

                if( bMovedInHistory )
                {
                    // After moving through history, caret and selection index are both set at the
                    // end of the recalled text, so nothing is selected and typing continues after
                    // it.
                    TextEditor editor = (TextEditor) GUIUtility.GetStateObject( typeof( TextEditor ), GUIUtility.keyboardControl );
                    editor.selectIndex = m_strCommand.Length + 1;
                    editor.cursorIndex = m_strCommand.Length + 1;
                }
            }
        }

        //
        // Protected Methods
        //

        protected void ExecuteCommand( string strCommand )
        {
            // The line splits on single spaces, so two spaces in a row yield an empty token;
            // "setvar  x 5" gives four tokens, with the name in the third.
            string[] ary_strTokens = strCommand.Split( ' ' );
            if( ary_strTokens.Length > 0 )
            {
                ExecuteCommand( ary_strTokens );
            }
        }

        protected virtual bool ExecuteCommand( string[] ary_strTokens )
        {
            if( ary_strTokens.Length > 0 )
            {
                // The command word is matched case-insensitively, while arguments keep their case.
                string strCommand = ary_strTokens[ 0 ].ToLower();
                if( strCommand == "run" )
                {
                    if( ary_strTokens.Length == 2 )
                    {
                        string strScriptFileName = ary_strTokens[ 1 ];
                        // The path runs two folders above the streaming assets folder. Example:
                        // "run setup" reads CommandLineScripts/setup.txt there. StreamReader
                        // throws if the file is missing.
                        strScriptFileName = Application.streamingAssetsPath + "/../../CommandLineScripts/" + strScriptFileName + ".txt";
                        StreamReader scriptFile = new StreamReader( strScriptFileName );
                        List< string > lst_lines = Util.Text.GetLines( scriptFile.ReadToEnd() );
                        scriptFile.Close();
                        foreach( string line in lst_lines )
                        {
                            if( !string.IsNullOrEmpty( line ) )
                            {
                                // Each non-empty line goes through the singleton's string
                                // overload, so a subclass override applies and a script may itself
                                // contain run lines. Script lines are not added to history.
                                CommandLine.Get.ExecuteCommand( line );
                            }
                        }
                    }
                }
                else if( strCommand == "setvar" )
                {
                    if( ary_strTokens.Length >= 3 )
                    {
                        // Form: setvar <name> <integer>; tokens after the third are ignored.
                        GlobalVariableManager.Get.SetVariable( ary_strTokens[ 1 ], int.Parse( ary_strTokens[ 2 ] ) );
                    }
                }
                else if( strCommand == "printvar" )
                {
                    if( ary_strTokens.Length >= 2 )
                    {

                    }
                }
                else if( strCommand == "econ" )
                {
                    // Forms: "econ set int <name> <number>" passes an integer, any other type word
                    // passes the value as a string, and "econ clear <name>" removes a parameter.
                    if( ary_strTokens[ 1 ] == "set" )
                    {
                        if( ary_strTokens[ 2 ] == "int" )
                        {
                            EconomyManager.Get.Debug_SetParameter( ary_strTokens[ 3 ], int.Parse( ary_strTokens[ 4 ] ) );
                        }
                        else
                        {
                            EconomyManager.Get.Debug_SetParameter( ary_strTokens[ 3 ], ary_strTokens[ 4 ] );
                        }
                    }
                    else if( ary_strTokens[ 1 ] == "clear" )
                    {
                        EconomyManager.Get.Debug_ClearParameter( ary_strTokens[ 2 ]);
                    }
                    else if( ary_strTokens[ 1 ] == "query" )
                    {
                        // The collection is built again for each iteration so that repeated
                        // random results can be counted.
                        ResourceCollection resourceCollection = EconomyManager.Get.GetResourceCollection( ary_strTokens[ 2 ] );
                        if( resourceCollection != null )
                        {
                            // Form: econ query <collection> [iterations] [summary]; iterations
                            // defaults to 1.
                            int iIterations = ary_strTokens.Length > 3 ? int.Parse( ary_strTokens[ 3 ] ) : 1;
                            Dictionary< string, int > dct_ResultCounts = new Dictionary< string, int >();
                            Dictionary< string, List< ResourceCollection > > dct_rcResults = new Dictionary<string, List<ResourceCollection>>();

                            for( int i = 0; i < iIterations; ++i )
                            {
                                string strResult = resourceCollection.ToString( true );
                                // Counts how many iterations produced exactly this text.
                                int iResultCount = dct_ResultCounts.TryGetValueOrInsertAndReturnNew(strResult);
                                ++iResultCount;
                                dct_ResultCounts[ strResult ] = iResultCount;

                                List< string > lst_strResourceCodes = resourceCollection.GetResourceCodes().ToList();
                                lst_strResourceCodes.Sort();
                                // Sorting the codes makes collections with the same set of
                                // resource codes share one key whatever their order, so summary
                                // mode can group them.
                                string strResourceCodeAlphabetized = lst_strResourceCodes.ToString_CommaSeparated( true );
                                dct_rcResults.TryGetValueOrInsertAndReturnNew( strResourceCodeAlphabetized ).Add( resourceCollection );

                                // Refetching everywhere except the last pass means N iterations
                                // request exactly N collections.
                                if( i != iIterations - 1 )
                                {
                                    resourceCollection = EconomyManager.Get.GetResourceCollection( ary_strTokens[ 2 ] );
                                }
                            }

                            // Summary mode groups results by their set of resource codes and
                            // reports count ranges; otherwise the exact text results are ranked by
                            // frequency.
                            if( ary_strTokens.Length > 4 && ary_strTokens[ 4 ] == "summary" )
                            {
                                int iMaxResultCount = 0;
                                // Keys are how many iterations fell into a group; iterating the
                                // reversed map prints the most frequent groups first.
                                SortedDictionary< int, List< List< ResourceCollection > > > dct_sorted = new SortedDictionary< int, List< List< ResourceCollection > > >();
                                foreach( KeyValuePair< string, List< ResourceCollection > > kvp in dct_rcResults )
                                {
                                    dct_sorted.TryGetValueOrInsertAndReturnNew( kvp.Value.Count ).Add( kvp.Value );
                                    iMaxResultCount = Math.Max( iMaxResultCount, kvp.Value.Count );
                                }

                                int iMaxResultCount_ByteCount = iMaxResultCount.ToString().Length;
                                // Builds a width so counts right-align: a largest count of 250 has
                                // 3 digits, so the format is "{0,3}".
                                string strResultCountFormat = "{0," + iMaxResultCount_ByteCount.ToString() + "}";

                                foreach( KeyValuePair< int, List< List< ResourceCollection > > > kvp_int_lst__lst_rc in dct_sorted.Reverse() )
                                {
                                    foreach( List < ResourceCollection > lst_rc in kvp_int_lst__lst_rc.Value )
                                    {
                                        Dictionary< string, long > dct_minCount = new Dictionary<string, long>();
                                        Dictionary< string, long > dct_maxCount = new Dictionary<string, long>();
                                        Dictionary< string, long > dct_meanSum  = new Dictionary<string, long>();
                                        foreach( ResourceCollection cur_rc in lst_rc )
                                        {
                                            foreach( string cur_code in cur_rc.GetResourceCodes() )
                                            {
                                                // A code seen for the first time is seeded with
                                                // int.MaxValue and int.MinValue, so its first count
                                                // becomes both min and max.
                                                if( !dct_minCount.TryGetValue( cur_code, out long minResult ) ) { minResult = int.MaxValue; }
                                                if( !dct_maxCount.TryGetValue( cur_code, out long maxResult ) ) { maxResult = int.MinValue; }
                                                long sumResult = dct_meanSum.TryGetValueOrReturnDefault( cur_code );

                                                long resultCount = cur_rc.GetResourceCount( cur_code );
                                                minResult = Math.Min( minResult, resultCount );
                                                maxResult = Math.Max( maxResult, resultCount );
                                                sumResult += resultCount;

                                                dct_minCount[ cur_code ] = minResult;
                                                dct_maxCount[ cur_code ] = maxResult;
                                                dct_meanSum[ cur_code ]  = sumResult;
                                            }
                                        }

                                        // Codes are ordered by their total count across the group,
                                        // largest first after Reverse.
                                        SortedDictionary< long, List< string > > dct_sortedResourcesByResultCount = new SortedDictionary< long, List< string > >();
                                        foreach( KeyValuePair< string, long > kvp_str_i in dct_meanSum )
                                        {
                                            dct_sortedResourcesByResultCount.TryGetValueOrInsertAndReturnNew( kvp_str_i.Value ).Add( kvp_str_i.Key );
                                        }

                                        StringBuilder sharedSB = Util.Text.GetSharedStringBuilder();
                                        foreach( KeyValuePair< long, List< string > > kvp_i_lst__str in dct_sortedResourcesByResultCount.Reverse() )
                                        {
                                            int iCurListCount = kvp_i_lst__str.Value.Count;
                                            for( int j = 0; j < iCurListCount; ++j )
                                            {
                                                string cur_code = kvp_i_lst__str.Value[ j ];
                                                // A fixed count prints as "5 code". A varying count
                                                // prints as "(min-max:mean) code", where the mean is
                                                // integer division: counts 2, 8 and 6 give
                                                // "(2-8:5)", since 16/3 is 5.
                                                if( dct_minCount[ cur_code ] == dct_maxCount[ cur_code ] )
                                                {
                                                    sharedSB.Append( dct_minCount[ cur_code ].ToString() ).Append( " " ).Append( cur_code );
                                                }
                                                else
                                                {
                                                    sharedSB.Append( "(" ).Append( dct_minCount[ cur_code ] ).Append( "-" )
                                                            .Append( dct_maxCount[ cur_code ] ).Append( ":" )
                                                            .Append( dct_meanSum[ cur_code ] / lst_rc.Count ).Append( ") " ).Append( cur_code );
                                                }

                                                sharedSB.Append( ", " );
                                            }
                                        }

                                        string strResult = sharedSB.ToString();
                                        // Removes the trailing ", " left by the last code.
                                        if( strResult.Length >= 2 ) { strResult = strResult.Substring( 0, strResult.Length - 2 ); }

                                        // Example: a group seen 25 times out of 200 gives 12.5,
                                        // printed "25x (12.5%) : ". The "00.0" format pads 5 to
                                        // "05.0".
                                        float fPercent = 100f * kvp_int_lst__lst_rc.Key / iIterations;
                                        string strOutput = string.Format( strResultCountFormat, kvp_int_lst__lst_rc.Key ) + "x (" + fPercent.ToString( "00.0" ) + "%) : ";
                                        UnityEngine.Debug.Log( strOutput + strResult );
                                    }
                                }
                            }
                            else
                            {
                                // Ranks each distinct text result by how many iterations produced
                                // it, using the same width and percent layout as summary mode.
                                int iMaxResultCount = 0;
                                SortedDictionary< int, List< string > > dct_sorted = new SortedDictionary<int, List<string>>();
                                foreach( KeyValuePair<string, int> kvp in dct_ResultCounts )
                                {
                                    dct_sorted.TryGetValueOrInsertAndReturnNew( kvp.Value ).Add( kvp.Key );
                                    iMaxResultCount = Math.Max( iMaxResultCount, kvp.Value );
                                }

                                int iMaxResultCount_ByteCount = iMaxResultCount.ToString().Length;
                                string strResultCountFormat = "{0," + iMaxResultCount_ByteCount.ToString() + "}";

                                foreach( KeyValuePair< int, List<string> > kvp_int_lst__str in dct_sorted.Reverse() )
                                {
                                    foreach( string strResult in kvp_int_lst__str.Value )
                                    {
                                        float fPercent = 100f * kvp_int_lst__str.Key / iIterations;
                                        string strOutput = string.Format( strResultCountFormat, kvp_int_lst__str.Key ) + "x (" + fPercent.ToString( "00.0" ) + "%) : ";
                                        UnityEngine.Debug.Log( strOutput + strResult );
                                    }
                                }
                            }
                        }
                    }
                }
                else if( strCommand == "giveresources" )
                {
                    // Form: giveresources <count map> <true|false>. The map is parsed by
                    // Util.Text.GetLongCountMapFromString, and bool.Parse throws on any word other
                    // than true or false.
                    ResourceCollection rc = new ResourceCollection( Util.Text.GetLongCountMapFromString( ary_strTokens[ 1 ], false ), bool.Parse( ary_strTokens[ 2 ] ) );
                    ResourceManager.Get.ApplyTransaction( rc, true );
                }
                else if( strCommand == "hide" )
                {
                    Hide();
                }
            }

            // Every branch shown here falls through to false.
            return false;
        }
    }
}
