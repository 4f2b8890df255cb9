/*
 * Decides which tutorial-style message may appear by keeping one flag or counter per message kind,
 * plus the context string of the message added most recently. Before displaying, callers ask a
 * ShouldShow method, then report with the matching Showing/Add call. While the message is visible
 * they keep asking ShouldContinueShowing, and they report removal with the matching Hiding/Remove
 * call. Kinds rank as dialog, prioritized free indicator, tutorial indicator, new card indicator,
 * free indicator, then tutorial help, and most checks reject while a higher kind is up. Several
 * checks also pass when the caller's context equals the active context, so the message that owns
 * the screen keeps its place.
 */
using RALREVAN;
using UnityEngine;

namespace Game
{
  public class TutorialMessageManager : GameComponent
  {

    private const string c_strDialogMessage = "Dialog";
    public const string c_strNewCardMessage = "PlaceNewCard";
    private const string c_strHelpMessage = "Help";

    /// <summary>
    /// Constructing registers this object as the one Get returns, so the last one built wins.
    /// </summary>
    public TutorialMessageManager()
    {
      s_instance = this;
    }

    public static TutorialMessageManager Get
    {
      get
      {
        return s_instance;
      }
    }

    /// <summary>
    /// The static is cleared only while it still refers to this object, so collecting an older
    /// instance does not unregister a newer one.
    /// </summary>
    ~TutorialMessageManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public bool ShouldShowDialog()
    {
      // Dialogs rank highest, so only another dialog or the Menu_NoPresources menu blocks one, and
      // context ownership plays no part.
      return !Menu_NoPresources.Get.Showing && !m_bShowingDialog;
    }

    public bool ShouldShowPrioritizedFreeIndicator()
    {
      return !m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator;
    }

    public bool ShouldContinueShowingPrioritizedFreeIndicator()
    {
      return !m_bShowingDialog;
    }

    public bool ShouldShowTutorialIndicator(string strMessageContext)
    {
      // The context match alone is enough. For example, after AddTutorialIndicator("A") the count
      // is 1, so a call with "A" passes through the match while a call with "B" fails.
      return (!m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator()) || CanShowMessageWithActiveMessage(strMessageContext);
    }

    public bool ShouldContinueShowingTutorialIndicator()
    {
      return !m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator;
    }

    public bool ShouldShowNewCardIndicator()
    {
      return (!m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator() && !m_bShowingNewCardIndicator) || CanShowMessageWithActiveMessage(c_strNewCardMessage);
    }

    public bool ShouldContinueShowingNewCardIndicator()
    {
      // Unlike the show check, a new card indicator that is already visible does not block itself
      // from continuing.
      return (!m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator()) || CanShowMessageWithActiveMessage(c_strNewCardMessage);
    }

    public bool ShouldShowFreeIndicator(string strMessageContext)
    {
      bool bCanShow = !m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator() && !m_bShowingNewCardIndicator && !IsShowingFreeIndicator();
      return bCanShow || CanShowMessageWithActiveMessage(strMessageContext);
    }

    public bool ShouldContinueShowingFreeIndicator(string strMessageContext)
    {
      // Unlike ShouldShowFreeIndicator, a visible free indicator does not block continuing, and
      // there is no context bypass.
      return !m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator() && !m_bShowingNewCardIndicator;
    }

    public bool ShouldShowTutorialHelp()
    {
      // Help ranks lowest, so every other kind blocks it and there is no context bypass.
      return !m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator() && !m_bShowingNewCardIndicator && !IsShowingFreeIndicator() && !m_bShowingTutorialHelp;
    }

    public bool ShouldContinueShowingTutorialHelp()
    {
      return !m_bShowingDialog && !m_bShowingPrioritizedFreeIndicator && !IsShowingTutorialIndicator() && !m_bShowingNewCardIndicator && !IsShowingFreeIndicator();
    }

    public void ShowingDialog()
    {
      m_bShowingDialog = true;
      // Claiming the active context takes the context bypass away from lower messages while the
      // dialog is up.
      m_strActiveMessageContext = c_strDialogMessage;
    }

    public void HidingDialog()
    {
      m_bShowingDialog = false;
      // The context is cleared only if nothing claimed it after the dialog, so a later message
      // keeps ownership.
      if (m_strActiveMessageContext == c_strDialogMessage)
      {
        m_strActiveMessageContext = null;
      }
    }

    /// <summary>
    /// This sets only the flag and leaves the active context untouched.
    /// </summary>
    public void ShowingPrioritizedFreeIndicator()
    {
      m_bShowingPrioritizedFreeIndicator = true;
    }

    public void HidingPrioritizedFreeIndicator()
    {
      m_bShowingPrioritizedFreeIndicator = false;
    }

    public void AddTutorialIndicator(string strMessageContext)
    {
      // This is a counter, so several tutorial indicators can be up at once, and the newest one
      // becomes the active context.
      ++m_iNumShowingTutorialIndicator;
      m_strActiveMessageContext = strMessageContext;
    }

    public void RemoveTutorialIndicator(string strMessageContext)
    {
      // Example: Add("A"), Add("B"), then Remove("A") leaves the count at 1 with "B" still active.
      --m_iNumShowingTutorialIndicator;
      if (m_strActiveMessageContext == strMessageContext)
      {
        m_strActiveMessageContext = null;
      }
    }

    public void AddNewCardIndicator()
    {
      m_bShowingNewCardIndicator = true;
      m_strActiveMessageContext = c_strNewCardMessage;
    }

    public void RemoveNewCardIndicator()
    {
      m_bShowingNewCardIndicator = false;
      if (m_strActiveMessageContext == c_strNewCardMessage)
      {
        m_strActiveMessageContext = null;
      }
    }

    public void AddFreeIndicator(string strMessageContext)
    {
      // This is a counter like the tutorial indicator one, and the newest free indicator takes the
      // active context.
      ++m_iNumShowingFreeIndicator;
      m_strActiveMessageContext = strMessageContext;
    }

    public void RemoveFreeIndicator(string strMessageContext)
    {
      --m_iNumShowingFreeIndicator;
      if (m_strActiveMessageContext == strMessageContext)
      {
        m_strActiveMessageContext = null;
      }
    }

    public void AddTutorialHelp()
    {
      m_bShowingTutorialHelp = true;
      m_strActiveMessageContext = c_strHelpMessage;
    }

    public void RemoveTutorialHelp()
    {
      m_bShowingTutorialHelp = false;
      if (m_strActiveMessageContext == c_strHelpMessage)
      {
        m_strActiveMessageContext = null;
      }
    }

    /// <summary>
    /// Clears the dialog, tutorial indicator, new card, free indicator and help state and the
    /// active context, leaving the prioritized free indicator flag as it is.
    /// </summary>
    public void Shutdown()
    {
      m_bShowingDialog = false;
      m_iNumShowingTutorialIndicator = 0;
      m_bShowingNewCardIndicator = false;
      m_iNumShowingFreeIndicator = 0;
      m_bShowingTutorialHelp = false;
      m_strActiveMessageContext = null;
    }

    private bool CanShowMessageWithActiveMessage(string strMessageContext)
    {
      // A null context matches when no message is active.
      return m_strActiveMessageContext == strMessageContext;
    }

    private bool IsShowingTutorialIndicator()
    {
      return m_iNumShowingTutorialIndicator > 0;
    }

    private bool IsShowingFreeIndicator()
    {
      return m_iNumShowingFreeIndicator > 0;
    }

    private static TutorialMessageManager s_instance = null;

    private bool m_bShowingDialog = false;
    private bool m_bShowingPrioritizedFreeIndicator = false;
    private int m_iNumShowingTutorialIndicator = 0;
    private bool m_bShowingNewCardIndicator = false;
    private int m_iNumShowingFreeIndicator = 0;
    private bool m_bShowingTutorialHelp = false;
    /// <summary>
    /// Every Add/Showing call except the prioritized free indicator sets this, and the matching
    /// removal clears it only while it still holds that message's context.
    /// </summary>
    private string m_strActiveMessageContext = null;
  }

}
