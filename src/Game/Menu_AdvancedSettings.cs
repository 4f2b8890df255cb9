/*
 * Builds the game's advanced-settings menu on top of the WB base menu. Create adds a vault section
 * and a notifications section of checkmark rows; each row carries a ButtonType tag and starts from
 * the matching SettingsManager flag. A click comes back through OnClick_Checkmark, which casts the
 * tag to ButtonType and flips that setting. For notification rows, a helper then cancels
 * already-scheduled local notifications of that category when the setting ended up off. Airport
 * rows are added only when the "Airport" feature is enabled, and a static slot holds the most
 * recently constructed instance.
 */
using RALREVAN;
using UnityEngine;

using WB = RALREVAN.WB;
using TK2D = RALREVAN.TK2D;


namespace Game
{
  public class Menu_AdvancedSettings : WB.Menu_AdvancedSettings
  {
    #region Helper Types
    /// <summary>
    /// Values are the integer tags handed to CreateEntry and returned by OnClick_Checkmark. Any tag
    /// without a case in that switch goes to the base handler, so a new row needs both a member
    /// here and a case there.
    /// </summary>
    public enum ButtonType
    {
      VaultDeedDetail = 1,
      NotificationBuildingCompleted = 2,
      NotificationLandmarkRestored = 3,
      NotificationRentReady = 4,
      NotificationAwayAwhile1 = 5,
      NotificationSourceGoodReady = 6,
      NotificationAdvancedSourceGoodReady = 7,
      NotificationTrainArrived = 8,
      NotificationAirportArrived = 9,
      NotificationAirportDeparted = 10
    };
    #endregion

    #region Construction and shared instance
    public Menu_AdvancedSettings()
      : base()
    {
      // Each construction overwrites the shared slot, so Get returns the newest instance.
      s_instance = this;
    }

    /// <summary>
    /// Returns null before any instance is constructed, and after the finalizer of the current
    /// shared instance has cleared the slot.
    /// </summary>
    public static Menu_AdvancedSettings Get
    {
      get { return s_instance; }
    }

    /// <summary>
    /// The finalizer clears the shared slot only when the collected instance is still the shared
    /// one, so a newer instance that has replaced it stays available.
    /// </summary>
    ~Menu_AdvancedSettings()
    {
      if (object.ReferenceEquals(s_instance, this))
      {
        s_instance = null;
      }
    }

    static Menu_AdvancedSettings s_instance;
    #endregion

    #region Public interface
    public override void Create()
    {
      base.Create();

      // The push and pop bracket every CreateEntry call so that all rows are built on the Menu
      // render layer. The pop has to stay after the last entry, including the airport branch.
      TK2D.MTLTK2D.Get.PushRenderLayer((int)TK2D.MTLTK2D.RenderLayer.Menu);

      // Two configs are used: the WB base config supplies the section-title text style, and the
      // game config supplies the text keys.
      var pConfig_Base = JSONData.Get.Menus_WB.AdvancedSettings;
      var pConfig = JSONData.Get.Menus_Game.AdvancedSettings;

      // The two-argument overload adds a section title. The three-argument overload adds a
      // checkmark row from a label, a ButtonType tag and the row's current on/off state.
      CreateEntry(pConfig_Base.TextConfig_EntryTitle, pConfig.TextKey_VaultTitle.LocalizeKey());
      CreateEntry(pConfig.TextKey_VaultDeedDetail.LocalizeKey(), (int)ButtonType.VaultDeedDetail, SettingsManager.Get.VaultDeedDetail);

      CreateEntry(pConfig_Base.TextConfig_EntryTitle, pConfig.TextKey_NotificationTitle.LocalizeKey());
      // All notification rows share one localized detail template. Each row puts its own localized
      // name in place of every "<NAME>" in it, because string.Replace replaces all occurrences.
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationBuildingCompleted.LocalizeKey()), (int)ButtonType.NotificationBuildingCompleted, SettingsManager.Get.NotificationBuildingComplete);
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationLandmarkRestored.LocalizeKey()), (int)ButtonType.NotificationLandmarkRestored, SettingsManager.Get.NotificationLandmarkRestored);
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationRentReady.LocalizeKey()), (int)ButtonType.NotificationRentReady, SettingsManager.Get.NotificationRentReady);
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationAwayAwhile1.LocalizeKey()), (int)ButtonType.NotificationAwayAwhile1, SettingsManager.Get.NotificationAwayAwhile);
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationSourceGoodReady.LocalizeKey()), (int)ButtonType.NotificationSourceGoodReady, SettingsManager.Get.NotificationSourceGoodReady);
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationAdvancedSourceGoodReady.LocalizeKey()), (int)ButtonType.NotificationAdvancedSourceGoodReady, SettingsManager.Get.NotificationAdvancedSourceGoodReady);
      CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationTrainArrived.LocalizeKey()), (int)ButtonType.NotificationTrainArrived, SettingsManager.Get.NotificationTrainArrived);

      // When the feature is off, the two airport rows are never created. Their cases in
      // OnClick_Checkmark remain but are not reached from this menu.
      if (FeaturesManager.Get.IsFeatureEnabled("Airport"))
      {
        CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationAirportArrived.LocalizeKey()), (int)ButtonType.NotificationAirportArrived, SettingsManager.Get.NotificationAirportArrived);
        CreateEntry(pConfig.TextKey_NotificationDetail.LocalizeKey().Replace("<NAME>", pConfig.TextKey_NotificationAirportDeparted.LocalizeKey()), (int)ButtonType.NotificationAirportDeparted, SettingsManager.Get.NotificationAirportDeparted);
      }

      TK2D.MTLTK2D.Get.PopRenderLayer();
    }

    /// <summary>
    /// The vault row only toggles its setting. Every notification row goes through a helper that
    /// may also cancel pending notifications.
    /// </summary>
    public override void OnClick_Checkmark(int iButtonType)
    {
      switch ((ButtonType)iButtonType)
      {
        case ButtonType.VaultDeedDetail: SettingsManager.Get.ToggleVaultDeedDetail(); break;
        case ButtonType.NotificationBuildingCompleted: ToggleNotificationBuildingComplete(); break;
        case ButtonType.NotificationLandmarkRestored: ToggleNotificationLandmarkRestored(); break;
        case ButtonType.NotificationRentReady: ToggleNotificationRentReady(); break;
        case ButtonType.NotificationAwayAwhile1: ToggleNotificationAwayAwhile(); break;
        case ButtonType.NotificationSourceGoodReady: ToggleNotificationSourceGoodReady(); break;
        case ButtonType.NotificationAdvancedSourceGoodReady: ToggleNotificationAdvancedSourceGoodReady(); break;
        case ButtonType.NotificationTrainArrived: ToggleNotificationTrainArrived(); break;
        case ButtonType.NotificationAirportArrived: ToggleNotificationAirportArrived(); break;
        case ButtonType.NotificationAirportDeparted: ToggleNotificationAirportDeparted(); break;

        // Tags this class does not know, including any from the base menu's own rows, are passed
        // on unchanged.
        default: base.OnClick_Checkmark(iButtonType); break;
      }
    }

    /// <summary>
    /// Every notification helper follows the same order: toggle first, then read the new value.
    /// Cancelling happens only when the result is off. Turning a notification back on schedules
    /// nothing here.
    /// </summary>
    private void ToggleNotificationBuildingComplete()
    {
      SettingsManager.Get.ToggleNotificationBuildingComplete();

      // The flag is read after the toggle, so this branch runs only when the user has just
      // switched the notification off.
      if (!SettingsManager.Get.NotificationBuildingComplete)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.BuildingCompleted);
      }
    }

    private void ToggleNotificationLandmarkRestored()
    {
      SettingsManager.Get.ToggleNotificationLandmarkRestored();

      if (!SettingsManager.Get.NotificationLandmarkRestored)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.LandmarkRestored);
      }
    }

    private void ToggleNotificationRentReady()
    {
      SettingsManager.Get.ToggleNotificationRentReady();

      if (!SettingsManager.Get.NotificationRentReady)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.RentReady);
      }
    }

    private void ToggleNotificationAwayAwhile()
    {
      SettingsManager.Get.ToggleNotificationAwayAwhile();

      if (!SettingsManager.Get.NotificationAwayAwhile)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.AwayAwhile);
      }
    }

    private void ToggleNotificationSourceGoodReady()
    {
      SettingsManager.Get.ToggleNotificationSourceGoodReady();

      if (!SettingsManager.Get.NotificationSourceGoodReady)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.SourceGoodReady);
      }
    }

    private void ToggleNotificationAdvancedSourceGoodReady()
    {
      SettingsManager.Get.ToggleNotificationAdvancedSourceGoodReady();

      if (!SettingsManager.Get.NotificationAdvancedSourceGoodReady)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.AdvancedSourceGoodReady);
      }
    }

    private void ToggleNotificationTrainArrived()
    {
      SettingsManager.Get.ToggleNotificationTrainArrived();

      if (!SettingsManager.Get.NotificationTrainArrived)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.TrainArrived);
      }
    }

    /// <summary>
    /// The airport helpers are reachable only through rows that Create adds while the "Airport"
    /// feature is enabled.
    /// </summary>
    private void ToggleNotificationAirportArrived()
    {
      SettingsManager.Get.ToggleNotificationAirportArrived();

      if (!SettingsManager.Get.NotificationAirportArrived)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.AirportArrived);
      }
    }

    private void ToggleNotificationAirportDeparted()
    {
      SettingsManager.Get.ToggleNotificationAirportDeparted();

      if (!SettingsManager.Get.NotificationAirportDeparted)
      {
        RALREVANAppNotificationManager.Get.CancelLocalNotificationsForCategory((int)LocalNotificationCategory.AirportDeparted);
      }
    }
    #endregion
  } // class Menu_AdvancedSettings
} // namespace Game
