/*
 * Loads and saves JSON data for a Unity app, using the JsonFx reader and writer for typed objects
 * and SimpleJSON for parsing a downloaded envelope and for a hand-driven read path. The coroutine
 * DeserializeFromSources downloads an online document and compares its "Version" with the caller's
 * cached version number. It then picks online, cached (under persistentDataPath) or bundled
 * default data, stores the result in the config object, and writes it to the cache when flagged.
 * File helpers build absolute paths from Application.dataPath or persistentDataPath, and every
 * write reads one static PrettyPrint flag. The list and dictionary helpers convert between
 * Serializable runtime objects and their JSON_Base counterparts; the nested list overloads recurse
 * one level at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

using SimpleJSON;
using ThirdParty.JsonFx.Json;

namespace RALREVAN.Util
{
  public class JSON
  {
    /// <summary>
    /// Holds the inputs and outputs of DeserializeFromSources. The caller fills the default
    /// TextAsset and the two paths, and the coroutine fills Data, the online version number and the
    /// update flag.
    /// </summary>
    public class DeserializeFromSources_Config<T>
    {
      /// <summary>
      /// Stays -1 if the download fails; otherwise it holds the parsed "Version" value.
      /// </summary>
      public int iVersionNumber_OnlineVersion = -1;
      public TextAsset txtFile_DefaultVersion;
      public string strPath_OnlineVersion;
      public string strPath_CachedVersionInDocuments;
      public T Data;
      
      /// <summary>
      /// When DeserializeFromSources sets this to true, it writes Data to the cached file before
      /// finishing. This happens when Data came from the online or default source, so the caller
      /// can check it afterwards.
      /// </summary>
      public bool bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = false;
    }
    public class DeserializeFromSources_VersionModified
    {
      public bool bAtLeastOneVersionModified = false;
    }

    /// <summary>
    /// Serialize and SerializeToString read this on every call, so changing it affects all later
    /// writes.
    /// </summary>
    static bool s_bPrettyPrint = false;
    public static bool PrettyPrint
    {
      get { return s_bPrettyPrint; }
      set { s_bPrettyPrint = value; }
    }

    //////////////////////
    ///

    public static IEnumerator DeserializeFromSources<T>(DeserializeFromSources_Config<T> config, int VersionNumber_CachedVersion) where T : JSON_Base
    {
      // The yield suspends the coroutine until the download finishes, so this method must be
      // driven as a Unity coroutine and Data is only valid after it completes.
      WWW request = new WWW( config.strPath_OnlineVersion );
      yield return request;

      int VersionNumber_OnlineVersion = -1;
      JSONNode node = null;

      if (request.error == null)
      {
        Debug.Log( "Successfully Downloaded " + config.strPath_OnlineVersion );

        // The online document is expected to wrap the payload as {"Version": ..., "Data": ...}.
        // Only the "Data" node is kept, for re-parsing into T later.
        SimpleJSON.JSONNode response = SimpleJSON.JSON.Parse( request.text );
        string strVersion = response[ "Version" ].Value;
        node = response[ "Data" ];

        // If the version text does not parse as an integer, TryParse writes 0. The online branch
        // is then taken with version 0 instead of the fallback for a failed download.
        int.TryParse( strVersion, out VersionNumber_OnlineVersion );
        config.iVersionNumber_OnlineVersion = VersionNumber_OnlineVersion;
      }
      else
      {
        Debug.LogWarning( "Error Downloading " + config.strPath_OnlineVersion );
      }

      // -1 here means no usable online version, because the download failed.
      if (VersionNumber_OnlineVersion == -1)
      {
        // A cached version of -1 means the caller has no cached copy. The bundled default is used
        // and flagged so it gets written to the cache.
        if (VersionNumber_CachedVersion == -1)
        {
          T configDefaultValue = ThirdParty.JsonFx.Json.JsonReader.Deserialize<T>( config.txtFile_DefaultVersion.text );
          config.Data = configDefaultValue;
          config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = true;

          Debug.LogWarning( "Online version not found. Using default and setting stored version to 0." );
        }
        else
        {
          // A cached version number can exist while its file is gone, so the file is checked
          // before reading it.
          if (File.Exists( Application.persistentDataPath + "/" + config.strPath_CachedVersionInDocuments ))
          {
            config.Data = JSON.DeserializeFromDocuments<T>( config.strPath_CachedVersionInDocuments );
            config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = false;

            Debug.LogWarning( "Online version not found. Using cached value." );
          }
          else
          {
            T configDefaultValue = ThirdParty.JsonFx.Json.JsonReader.Deserialize<T>( config.txtFile_DefaultVersion.text );
            config.Data = configDefaultValue;
            config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = true;

            Debug.LogWarning( "Online version not found. Cached missing, using default." );
          }
        }
      }
      else
      {
        // Only a strictly newer online version replaces the cache. For example, cached 3 and
        // online 5 uses the online data, while cached 5 and online 5 keeps the cached file if it
        // exists.
        bool bVersionHasBeenUpdated = (VersionNumber_CachedVersion < VersionNumber_OnlineVersion);
        if (bVersionHasBeenUpdated)
        {
          // The SimpleJSON node is turned back into JSON text so that JsonFx can build the typed T
          // from it.
          config.Data = JSON.DeserializeString<T>( node.ToString() );
          config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = true;
        }
        else
        {
          if (File.Exists( Application.persistentDataPath + "/" + config.strPath_CachedVersionInDocuments ))
          {
            config.Data = JSON.DeserializeFromDocuments<T>( config.strPath_CachedVersionInDocuments );
            config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = false;
          }
          else
          {
            // The version number says the cache is current, but the file is missing, so the online
            // data rebuilds it.
            config.Data = JSON.DeserializeString<T>( node.ToString() );
            config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber = true;
          }
        }
      }

      //-------------------------------

      //Save Online to Cached
      if (config.bNeedToUpdateCachedVersionNumberToOnlineVersionNumber)
      {
        // Overwrites the cached file under persistentDataPath with whichever data was chosen
        // above.
        JSON.SerializeToDocuments( config.strPath_CachedVersionInDocuments, config.Data );
      }
    }

    public static T DeserializeFromAssets<T>(string strRelativeFilePath)
    {
      // The relative path is joined with "/" and no separator check, so it should not start with a
      // slash.
      return Deserialize<T>( Application.dataPath + "/" + strRelativeFilePath );
    }

    public static T DeserializeFromDocuments<T>(string strRelativeFilePath)
    {
      return Deserialize<T>( Application.persistentDataPath + "/" + strRelativeFilePath );
    }

    /// <summary>
    /// Reads a JsonFx object from a file. On a parse error it re-reads the whole file so
    /// DisplayDeserializeError gets the text and the error index, then rethrows. The finally block
    /// closes the stream on both success and failure.
    /// </summary>
    public static T Deserialize<T>(string strAbsoluteFilePath)
    {
      JsonReaderSettings settings = new JsonReaderSettings();

      // FileMode.Open throws if the file does not exist. That happens before the try block, so it
      // propagates straight to the caller.
      FileStream fs = new FileStream( strAbsoluteFilePath, FileMode.Open, FileAccess.Read );
      JsonReader reader = new JsonReader( fs, settings );

      T value;
      try
      {
        value = reader.Deserialize<T>();
      }
      catch (JsonDeserializationException e)
      {
        StreamReader json_file = new StreamReader( strAbsoluteFilePath );
        DisplayDeserializeError( json_file.ReadToEnd(), e.Index );
        json_file.Close();

        throw e;
      }
      finally
      {
        fs.Close();
      }
      return value;
    }

    /// <summary>
    /// Same as Deserialize but from in-memory text: parse errors are reported against strData and
    /// then rethrown.
    /// </summary>
    public static T DeserializeString<T>(string strData)
    {
      JsonReaderSettings settings = new JsonReaderSettings();

      JsonReader reader = new JsonReader( strData, settings );

      T value;
      try
      {
        value = reader.Deserialize<T>();
      }
      catch (JsonDeserializationException e)
      {
        DisplayDeserializeError( strData, e.Index );
        
        throw e;
      }
      return value;
    }

    /// <summary>
    /// Bypasses JsonFx. T reads its own fields from the parsed SimpleJSON node, so T needs a
    /// parameterless constructor and its own Deserialize logic.
    /// </summary>
    public static T DeserializeStringSimple<T>(string strData) where T : JSON_BaseSimple, new()
    {
      JSONNode json = SimpleJSON.JSON.Parse( strData );

      T value = new T();
      value.Deserialize( json );
      return value;
    }

    ///
    ////////////////////

    public static void SerializeToDocuments<T>(string strRelativeFilePath, T value)
    {
      Serialize( Application.persistentDataPath + "/" + strRelativeFilePath, value );
    }
    public static void SerializeToAssets<T>(string strRelativeFilePath, T value)
    {
      Serialize( Application.dataPath + "/" + strRelativeFilePath, value );
    }

    /// <summary>
    /// Writes value to the file with the current PrettyPrint setting and closes the writer before
    /// returning.
    /// </summary>
    public static void Serialize<T>(string strAbsoluteFilePath, T value)
    {
      JsonWriterSettings settings = new JsonWriterSettings();
      settings.PrettyPrint = s_bPrettyPrint;

      JsonWriter writer = new JsonWriter( strAbsoluteFilePath, settings );
      writer.Write( value );
      writer.CloseWriter();
    }

    /// <summary>
    /// Same as Serialize but collects the output in a StringBuilder and returns it as a string.
    /// </summary>
    public static string SerializeToString<T>(T value)
    {
      JsonWriterSettings settings = new JsonWriterSettings();
      settings.PrettyPrint = s_bPrettyPrint;

      StringBuilder sb = new StringBuilder();
      JsonWriter writer = new JsonWriter( sb, settings );
      writer.Write( value );
      writer.CloseWriter();

      return sb.ToString();
    }

    /// <summary>
    /// Clears list_j and appends one new JSON_T per element, in the same order, each filled by the
    /// element's SerializeTo. An empty source gives an empty target.
    /// </summary>
    public static void SerializeList<T, JSON_T>(List<T> list_t, List<JSON_T> list_j) where T : class, Serializable where JSON_T : JSON_Base, new()
    {
      list_j.Clear();

      foreach (T data in list_t)
      {
        JSON_T json_data = new JSON_T();
        data.SerializeTo( json_data );

        list_j.Add( json_data );
      }
    }
    /// <summary>
    /// With create set to true, list_t is cleared and rebuilt with one new T per JSON entry. With
    /// create false, the existing list_t[idx] objects are updated in place, so list_t needs at
    /// least as many items as list_j. For example, 3 objects and 2 entries updates the first two
    /// and leaves the third unchanged, while fewer objects than entries throws an index exception.
    /// </summary>
    public static void DeserializeList<T, JSON_T>(List<T> list_t, List<JSON_T> list_j, bool create) where T : class, Serializable, new() where JSON_T : JSON_Base
    {
      int idx = 0;
      if (create)
      {
        list_t.Clear();
      }

      foreach (JSON_T json_data in list_j)
      {
        T data = (create == false) ? list_t[ idx ] : new T();
        data.DeserializeFrom( json_data );

        if (create)
        {
          list_t.Add( data );
        }

        idx++;
      }
    }

    //---------


    public static void SerializeList<T, JSON_T>(List<List<T>> list_list_t, List<List<JSON_T>> list_list_j) where T : class, Serializable where JSON_T : JSON_Base, new()
    {
      // Each inner list is added to the outer list first and then filled through the one-level
      // overload.
      list_list_j.Clear();

      foreach (List<T> list_t in list_list_t)
      {
        List<JSON_T> list_j = new List<JSON_T>();
        list_list_j.Add( list_j );

        JSON.SerializeList<T, JSON_T>( list_t, list_j );
      }
    }
    /// <summary>
    /// The create flag is passed down, so create false reuses the existing inner lists and objects
    /// at every depth, and the same length rules apply at each level.
    /// </summary>
    public static void DeserializeList<T, JSON_T>(List<List<T>> list_list_t, List<List<JSON_T>> list_list_j, bool create) where T : class, Serializable, new() where JSON_T : JSON_Base
    {
      int idx = 0;
      if (create)
      {
        list_list_t.Clear();
      }

      foreach (List<JSON_T> list_j in list_list_j)
      {
        List<T> list_t = (create == false) ? list_list_t[ idx ] : new List<T>();

        if (create)
        {
          list_list_t.Add( list_t );
        }

        JSON.DeserializeList<T, JSON_T>( list_t, list_j, create );

        idx++;
      }
    }

    //----------

    public static void SerializeList<T, JSON_T>(List<List<List<T>>> list_list_list_t, List<List<List<JSON_T>>> list_list_list_j) where T : class, Serializable where JSON_T : JSON_Base, new()
    {
      // Three-level version: one new two-level list per entry, filled recursively.
      list_list_list_j.Clear();

      foreach (List<List<T>> list_list_t in list_list_list_t)
      {
        List<List<JSON_T>> list_list_j = new List<List<JSON_T>>();
        list_list_list_j.Add( list_list_j );

        JSON.SerializeList<T, JSON_T>( list_list_t, list_list_j );
      }
    }
    /// <summary>
    /// Three-level version of the in-place or rebuild rule, recursing into the two-level overload.
    /// </summary>
    public static void DeserializeList<T, JSON_T>(List<List<List<T>>> list_list_list_t, List<List<List<JSON_T>>> list_list_list_j, bool create) where T : class, Serializable, new() where JSON_T : JSON_Base
    {
      int idx = 0;
      if (create)
      {
        list_list_list_t.Clear();
      }

      foreach (List<List<JSON_T>> list_list_j in list_list_list_j)
      {
        List<List<T>> list_list_t = (create == false) ? list_list_list_t[ idx ] : new List<List<T>>();

        if (create)
        {
          list_list_list_t.Add( list_list_t );
        }

        JSON.DeserializeList<T, JSON_T>( list_list_t, list_list_j, create );

        idx++;
      }
    }
    //----------

    public static void SerializeList<T, JSON_T>(List<List<List<List<T>>>> list_list_list_list_t, List<List<List<List<JSON_T>>>> list_list_list_list_j) where T : class, Serializable where JSON_T : JSON_Base, new()
    {
      // Four-level version, recursing into the three-level overload.
      list_list_list_list_j.Clear();

      foreach (List<List<List<T>>> list_list_list_t in list_list_list_list_t)
      {
        List<List<List<JSON_T>>> list_list_list_j = new List<List<List<JSON_T>>>();
        list_list_list_list_j.Add( list_list_list_j );

        JSON.SerializeList<T, JSON_T>( list_list_list_t, list_list_list_j );
      }
    }
    /// <summary>
    /// Four-level version, recursing into the three-level overload with the same create behaviour.
    /// </summary>
    public static void DeserializeList<T, JSON_T>(List<List<List<List<T>>>> list_list_list_list_t, List<List<List<List<JSON_T>>>> list_list_list_list_j, bool create) where T : class, Serializable, new() where JSON_T : JSON_Base
    {
      int idx = 0;
      if (create)
      {
        list_list_list_list_t.Clear();
      }

      foreach (List<List<List<JSON_T>>> list_list_list_j in list_list_list_list_j)
      {
        List<List<List<T>>> list_list_list_t = (create == false) ? list_list_list_list_t[ idx ] : new List<List<List<T>>>();

        if (create)
        {
          list_list_list_list_t.Add( list_list_list_t );
        }

        JSON.DeserializeList<T, JSON_T>( list_list_list_t, list_list_list_j, create );

        idx++;
      }
    }

    /// <summary>
    /// Keys become strings through ToString. Two keys with the same string form would make Add
    /// throw an ArgumentException.
    /// </summary>
    public static void SerializeDict<K, T, JSON_T>(Dictionary<K, T> dict_t, Dictionary<string, JSON_T> dict_j) where T : class, Serializable where JSON_T : JSON_Base, new()
    {
      dict_j.Clear();

      foreach (var kvp in dict_t)
      {
        JSON_T json_data = new JSON_T();

        T data = kvp.Value;
        data.SerializeTo( json_data );
        dict_j.Add( kvp.Key.ToString(), json_data );
      }
    }
    /// <summary>
    /// Always clears dict_t and creates a new T per entry. Each string key is turned back into K
    /// with K's TypeDescriptor converter. The round trip works when that converter parses what
    /// ToString produced, for example int 7 becomes "7" and then 7 again.
    /// </summary>
    public static void DeserializeDict<K, T, JSON_T>(Dictionary<K, T> dict_t, Dictionary<string, JSON_T> dict_j) where T : class, Serializable, new() where JSON_T : JSON_Base
    {
      dict_t.Clear();

      foreach (var pair_j in dict_j)
      {
        T data = new T();
        data.DeserializeFrom( pair_j.Value );

        dict_t.Add( (K)System.ComponentModel.TypeDescriptor.GetConverter( typeof( K ) ).ConvertFromString( pair_j.Key ), data );
      }
    }

    /// <summary>
    /// Dictionary version whose values are lists: each value list is converted with SerializeList
    /// under its ToString key.
    /// </summary>
    public static void SerializeDict<K, T, JSON_T>(Dictionary<K, List<T>> dict_t, Dictionary<string, List<JSON_T>> dict_j) where T : class, Serializable where JSON_T : JSON_Base, new()
    {
      dict_j.Clear();
      foreach (var kvp in dict_t)
      {
        List<JSON_T> list_j = new List<JSON_T>();

        JSON.SerializeList<T, JSON_T>( kvp.Value, list_j );
        dict_j.Add( kvp.Key.ToString(), list_j );
      }
    }
    /// <summary>
    /// Rebuilds each value list with create set to true, so no existing lists are reused, and
    /// converts the keys as in the single-value version.
    /// </summary>
    public static void DeserializeDict<K, T, JSON_T>(Dictionary<K, List<T>> dict_t, Dictionary<string, List<JSON_T>> dict_j) where T : class, Serializable, new() where JSON_T : JSON_Base
    {
      dict_t.Clear();

      foreach (var pair_j in dict_j)
      {
        List<T> list_t = new List<T>();

        JSON.DeserializeList<T, JSON_T>( list_t, pair_j.Value, true );

        dict_t.Add( (K)System.ComponentModel.TypeDescriptor.GetConverter( typeof( K ) ).ConvertFromString( pair_j.Key ), list_t );
      }
    }

    ///
    /////////////

    static void DisplayDeserializeError(string strData, int iIndex)
    {
      int iLine = 0;

      for (int cur = 0; cur < iIndex; cur++)
      {
        if (strData[ cur ] == '\n')
        {
          iLine++;
        }
      }
    }
  }
}
