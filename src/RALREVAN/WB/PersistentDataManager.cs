/*
 * Specialises the shared persistence manager so that save data is the WB SaveGameData type, both
 * when it is newly created and when it is read from JSON. Each new instance is initialised before
 * use, and the typed Data property casts the base data back to the WB type.
 */
using SimpleJSON;

namespace RALREVAN.WB
{
  public class PersistentDataManager : RALREVAN.PersistentDataManager
  {
    public class JSONSpec : RALREVAN.PersistentDataManager.JSONSpec
    {
      /// <summary>
      /// Initialize runs before Deserialize, the same order CreateSaveGameData uses, so loaded and
      /// fresh data start from the same state.
      /// </summary>
      protected override void DeserializeSaveData(JSONNode pNode)
      {
        Data = new SaveGameData();
        Data.Initialize();
        Data.Deserialize(pNode);
      }
    }

    private static PersistentDataManager s_instance;

    public PersistentDataManager()
    {
      s_instance = this;
    }

    public static PersistentDataManager Get
    {
      get { return s_instance; }
    }

    ~PersistentDataManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public new SaveGameData Data
    {
      // Because of the as cast, this returns null if the base data is not the WB SaveGameData
      // type.
      get { return base.Data as SaveGameData; }
    }

    protected override RALREVAN.SaveGameData CreateSaveGameData()
    {
      SaveGameData pSaveGameData = new SaveGameData();
      pSaveGameData.Initialize();
      return pSaveGameData;
    }

    protected override RALREVAN.PersistentDataManager.JSONSpec DeserializeJSONSpec(string strText)
    {
      return RALREVAN.Util.JSON.DeserializeStringSimple<JSONSpec>(strText);
    }
  }
}
