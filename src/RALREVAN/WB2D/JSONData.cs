/*
 * Extends the shared JSON data holder with five 2D data sets, which LoadAllJSONs reads from fixed
 * paths under JSON/WB2D after the base class has loaded its own. Get reads a static instance that
 * the constructor sets and the finalizer clears only while it still refers to the same object. The
 * read-only properties return the cached objects, which stay null until LoadAllJSONs has run.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
  /// <summary>
  /// Data that essentially acts as a ScriptableObject
  /// </summary>
  public class JSONData : RALREVAN.WB.JSONData
  {
  #region -- Fields and Properties
    // Singleton
    /***********/
    private static JSONData s_instance;
    
    //2D
    /***********/
    private JSON_Tuning_WB2D                m_Tuning_WB2D;
    private JSON_AssetMap_WB2D              m_AssetMap_WB2D;
    private JSON_ScreenPositions_WB2D       m_ScreenPositions_WB2D;
    private JSON_FlyingObjects_WB2D         m_FlyingObjects_WB2D;
    private JSON_ProductionPresentation_WB2D m_ProductionPresentation_WB2D;
  #endregion

  #region -- Consructors / Deconstructors
    /// <summary>
    /// Each new instance replaces the static one, so Get returns the most recently constructed
    /// object.
    /// </summary>
    public JSONData()
    {
      s_instance = this;
    }
    static JSONData() { }
    public static new JSONData Get
    {
      get { return s_instance; }
    }
    /// <summary>
    /// Clears the static reference only when it still points here, so collecting an older instance
    /// cannot blank out a newer one's Get.
    /// </summary>
    ~JSONData()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }
  #endregion

  #region -- Public Properties
    public JSON_Tuning_WB2D                           Tuning_WB2D { get { return m_Tuning_WB2D; } }
    public JSON_ScreenPositions_WB2D                  ScreenPositions_WB2D { get { return m_ScreenPositions_WB2D; } }
    public JSON_AssetMap_WB2D                         AssetMap_WB2D { get { return m_AssetMap_WB2D; } }
    public JSON_FlyingObjects_WB2D                    FlyingObjects_WB2D { get { return m_FlyingObjects_WB2D; } }
    public JSON_ProductionPresentation_WB2D           ProductionPresentation_WB2D { get { return m_ProductionPresentation_WB2D; } }
  #endregion

  #region -- Public Methods 
    /// <summary>
    /// Loads all objects from the dir - this ASSUMES data has
    /// been loaded and added to the file managers 
    /// </summary>
    public override void LoadAllJSONs()
    {
      // The base call runs first, so the shared data sets are loaded before the 2D ones.
      // InputFileManager must already hold every file requested below.
      base.LoadAllJSONs();

      m_Tuning_WB2D                               = InputFileManager.Get.GetJSONData<JSON_Tuning_WB2D>("JSON/WB2D/Tuning.txt");
      m_ScreenPositions_WB2D                      = InputFileManager.Get.GetJSONData<JSON_ScreenPositions_WB2D>("JSON/WB2D/ScreenPositions.txt");
      m_AssetMap_WB2D                             = InputFileManager.Get.GetJSONData<JSON_AssetMap_WB2D>("JSON/WB2D/AssetMap.txt");
      m_FlyingObjects_WB2D                        = InputFileManager.Get.GetJSONData_Simple<JSON_FlyingObjects_WB2D>("JSON/WB2D/FlyingObjects.txt");
      m_ProductionPresentation_WB2D               = InputFileManager.Get.GetJSONData_Simple<JSON_ProductionPresentation_WB2D>("JSON/WB2D/ProductionPresentation.txt");
    }
  #endregion  
  }
}
