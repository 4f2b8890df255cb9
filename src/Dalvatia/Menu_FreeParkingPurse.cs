/*
 * Shows an animated reward popup that grows a resource amount into view, pulses it, turns it into
 * a doober when tapped, then counts a running total up and closes. Create builds every sprite and
 * resets the state machine. Update then advances that machine one tick at a time, while
 * HandleFreeParkingIcon slides an icon on its own clock alongside it. Taps reach the machine
 * through ProcessInput, and the end of the doober arrives through Notify_DooberDestroyed. A row of
 * day calendars shifts by one slot and gains a checkmark in coroutines, which start on open or
 * later through ContinuePresentation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using Util = RALREVAN.Util;
namespace Dalvatia
{
public class Menu_FreeParkingPurse : Menu_ComplexRays_Base
{
	#region fields and properties

	#region statics
	/// <summary>
	/// Set by the constructor and cleared by the finalizer only if it still points at the instance
	/// being collected, so an older menu being collected does not unset a newer one.
	/// </summary>
	private static Menu_FreeParkingPurse		s_instance;
	public static Menu_FreeParkingPurse Get
	{
		get { return s_instance; }
	}
	#endregion // statics

	#region data members
	/// <summary>
	/// Reward shown in the streak list and handed to the doober. Create replaces a zeroed
	/// collection with a one-count collection of a fixed resource before anything reads it.
	/// </summary>
	private RALREVAN.ResourceCollection		m_pAmount;

	/// <summary>
	/// Main presentation state, changed only by Update and by the input path. m_fTimeInState is
	/// reset to zero on each transition, so each state times itself from its own start.
	/// </summary>
	private State						m_eState						= State.CountUp;
	private float						m_fTimeInState					= 0.0f;
	/// <summary>
	/// Separate clock for the icon slide, reset whenever the icon's state changes. It keeps running
	/// while the presentation is paused.
	/// </summary>
	private float						m_fFreeParkingIconElapsedTime	= 0.0f;

	/// <summary>
	/// Calendar roots ordered from earliest day to latest, as CreateFullCalendar adds them. The
	/// move coroutine pairs them by index with its own data list.
	/// </summary>
	protected List<GameObject>					m_lst_pCalendars		= new List<GameObject>();

	private tk2dSlicedSprite					m_pSprite_TitleBackground;

	private tk2dSprite							m_pSprite_FreeParkingIcon;
	private tk2dSprite							m_pSprite_SCStack01;
	private tk2dSprite							m_pSprite_SCStack02;
	private tk2dSprite							m_pSprite_FreeParkingAmount;
	private tk2dSprite							m_pSprite_BackgroundDetail;

	/// <summary>
	/// Parent of the streak list and, during CountUp, of the rays. Scaling it grows and pulses them
	/// together.
	/// </summary>
	private GameObject							m_pScaleRoot_CountUpAndPulse;
	private tk2dSprite							m_pSprite_CoinIcon;
	private RALREVANText								m_pText_Amount;

	/// <summary>
	/// Created in StartFormDoober and moved during FormDoober, carrying the streak list from its
	/// pulse spot toward the coin icon.
	/// </summary>
	private GameObject							m_pScaleRoot_FormDoober;
	private float								m_fScaleAtStartOfDooberForm;
	private Vector2								m_vPos_Text_StartDooberForm;

	private ResourceDoober						m_pDoober;
	private UIResourceCostList					m_pStreakAmount;

	private Mode											m_eMode;
	private JSON_Menus.JSON_FreeParkingPurse				m_pConfig;

	/// <summary>
	/// True when the total text was too wide for the small config and was rebuilt with the large
	/// one. Orientation changes use it to pick a position.
	/// </summary>
	private bool							m_bLargeAmount					= false;

	/// <summary>
	/// Starts true. Create sets it from bPostponePresentation, and ContinuePresentation clears it.
	/// While it is true, Update stops right after the icon slide.
	/// </summary>
	private bool							m_bPausePresentation			= true;

	/// <summary>
	/// Single handle shared by both calendar coroutines. Starting either one first stops whatever
	/// the handle held.
	/// </summary>
	private IEnumerator						m_corCalendarModifications;

	private tk2dUIMask						m_pMask_Min;
	private tk2dUIMask						m_pMask_Max;

	private FreeParkingIconState			m_eFreeParkingState				= FreeParkingIconState.NA;

	/// <summary>
	/// Index in m_lst_pCalendars of the calendar that ends up in the main slot after the move. It
	/// is also the calendar that receives the animated checkmark.
	/// </summary>
	protected int							m_iCurrentDayIndex;
	private int								m_iNumConsecutiveDays;

	/// <summary>
	/// Running total before this reward. The post-doober count goes from this value to this value
	/// plus m_iAddedAmount.
	/// </summary>
	private long							m_iCurrentTotal;
	private long							m_iAddedAmount;
	#endregion // data members

	#region properties
	protected JSON_Menus.JSON_FreeParkingPurse		Config
	{
		get { return m_pConfig; }
	}
	protected bool									ShouldPausePresentation
	{
		get { return m_bPausePresentation; }
	}
	protected int									NumConsecutiveDays
	{
		get { return m_iNumConsecutiveDays; }
	}
	#endregion // properties
	#endregion // fields and properties

	public enum CalendarIndex
	{
		TwoDaysAgo	= -2,
		Previous	= -1,
		Current		= 0,
		Next		= 1
	}

	/// <summary>
	/// Each construction overwrites the static, so Get returns the most recently constructed menu.
	/// </summary>
	public Menu_FreeParkingPurse()
	{
		s_instance = this;
	}

	~Menu_FreeParkingPurse()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// Translates the base menu's depth slots to this menu's values by matching names, and slots
	/// with no match return 0. For example, Text resolves to 18 and Background to 31 under the
	/// numbering of LocalSpriteDepth below.
	/// </summary>
	public override int		ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
	{
		switch (eLocalSpriteDepth)
		{
			case Menu_Base.LocalSpriteDepth.Scroller_Max:		return (int) LocalSpriteDepth.Scroller_Max;
			case Menu_Base.LocalSpriteDepth.ButtonDecal:		return (int) LocalSpriteDepth.ButtonDecal;
			case Menu_Base.LocalSpriteDepth.Button:				return (int) LocalSpriteDepth.Button;
			case Menu_Base.LocalSpriteDepth.Text:				return (int) LocalSpriteDepth.Text;
			case Menu_Base.LocalSpriteDepth.Text_Outline:		return (int) LocalSpriteDepth.Text_Outline;
			case Menu_Base.LocalSpriteDepth.Rectangle_Front:	return (int) LocalSpriteDepth.Rectangle_Front;
			case Menu_Base.LocalSpriteDepth.Rectangle_Mid:		return (int) LocalSpriteDepth.Rectangle_Mid;
			case Menu_Base.LocalSpriteDepth.Rectangle_Back:		return (int) LocalSpriteDepth.Rectangle_Back;
			case Menu_Base.LocalSpriteDepth.Background:			return (int) LocalSpriteDepth.Background;
		}
		return 0;
	}

	/// <summary>
	/// Sets up the whole menu from scratch: mode, streak, reward and cumulative total, then every
	/// sprite inside one render layer push so they share a layer. It must run before Update, which
	/// dereferences the config and the sprites built here.
	/// </summary>
	public virtual void		Create(ResourceCollection pAmount, Mode eMode, int iNumConsecutiveDays, bool bPostponePresentation = false)
	{
		m_eMode						= eMode;
		m_iNumConsecutiveDays		= iNumConsecutiveDays;

		m_fFreeParkingIconElapsedTime		= 0.0f;

		m_pAmount					= pAmount;
		m_eState					= State.CountUp;
		m_fTimeInState				= 0.0f;

		if (m_pAmount.IsZeroed())
		{
			m_pAmount = new ResourceCollection("mc", 1L);
		}

		m_iAddedAmount				= m_pAmount.GetResourceCountOfOnlyResource();
		// Total before this reward, read from the cumulative manager. The post-doober states count
		// up from it.
		m_iCurrentTotal				= CumulativeFreeParkingManager.Get.GetCumulativeAmount().GetResourceCountOfOnlyResource();

		m_pConfig					= JSONData.Get.Menus.FreeParkingPurse;

		// Everything built before the matching PopRenderLayer lands on this layer.
		// CreateFreeParkingIcon and ResetDisplay push the same layer again for their own sprites.
		MTLTK2D.Get.PushRenderLayer(10);
			
		// Daily donations use the daily menu config, and Donation_Board and Collection share the
		// other one.
		Create("Menu Free Parking Purse", SpriteDepths.Get.Menu_FreeParkingPurse_MinDepth, SpriteDepths.Get.Menu_FreeParkingPurse_TouchInterceptor, m_eMode != Mode.Donation_Daily ? m_pConfig.MenuConfig : m_pConfig.MenuConfig_Daily);

		if (m_pConfig.Asset_TitleBackground != null)
		{
			m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_TitleBackground, null, (float) Menu_FreeParkingPurse.LocalSpriteDepth.TitleBackground, PositionParent.transform);
			m_pSprite_TitleBackground.SetPositionXY(m_pConfig.Pos_TitleBackground.V2);
			m_pSprite_TitleBackground.SetDimensions(m_pConfig.Size_TitleBackground.V2);
			m_pSprite_TitleBackground.anchor = m_pConfig.Anchor_TitleBackground;
		}

		if (m_pConfig.Asset_SCStack01 != null)
		{
			m_pSprite_SCStack01 = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_SCStack01, (float) Menu_FreeParkingPurse.LocalSpriteDepth.Icon_SCStack, PositionParent.transform);
			m_pSprite_SCStack01.SetPositionXY(m_pConfig.Pos_SCStack01.V2);
		}

		if (m_pConfig.Asset_SCStack02 != null)
		{
			m_pSprite_SCStack02 = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_SCStack02, (float) Menu_FreeParkingPurse.LocalSpriteDepth.Icon_SCStack, PositionParent.transform);
			m_pSprite_SCStack02.SetPositionXY(m_pConfig.Pos_SCStack02.V2);
			m_pSprite_SCStack02.SetScaleX(m_pConfig.Scale_X_SCStack02);
		}

		if (m_pConfig.BackgroundDetail_Appears.Bool)
		{
			CreateBackgroundDetail();
		}

		// Only the daily mode gets a title and messages. The message text starts hidden; its name
		// is later passed to PerformScale_StreakAndDescription once the calendars have moved.
		if (m_eMode == Mode.Donation_Daily)
		{
			SetText("Text_Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title_Daily.LocalizeKey());

			if (!string.IsNullOrEmpty(m_pConfig.TextKey_Message_Top))
			{
				SetText("Text_MessageTop", m_pConfig.TextConfig_MenuDetail1, m_pConfig.TextKey_Message_Top.LocalizeKey());
			}

			SetText("Text_Message", m_pConfig.TextConfig_MenuDetail2, GetMessageTextForDay());
			GetText("Text_Message").Hide();
		}

		// Built hidden. It is passed to PerformScale_StreakAndDescription after the calendar move,
		// and hidden again once the doober appears.
		m_pStreakAmount = new UIResourceCostList(m_pAmount, m_pConfig.ResourceGrid_StreakResource, (int) Menu_FreeParkingPurse.LocalSpriteDepth.StreakAmount, "Free Parking Car Daily Reward Icon", PositionParent.transform);
		m_pStreakAmount.Hide();

		CreateComplexRays(m_pConfig.Rays, (int) LocalSpriteDepth.Icon_Ray_Layer_Min, (int) LocalSpriteDepth.Icon_Ray_Layer_Max);

		// The root sits at the first resource slot of the streak grid, so the list and rays scale
		// around that point.
		m_pScaleRoot_CountUpAndPulse = MTLTK2D.Get.CreateEmptyGameObject("Coin And Amount Root", PositionParent);
		m_pScaleRoot_CountUpAndPulse.transform.SetPositionXY(m_pConfig.ResourceGrid_StreakResource.Pos_FirstResource.V2);
		m_pStreakAmount.SetParent(m_pScaleRoot_CountUpAndPulse.transform);
		// Rays ride on the scale root only during CountUp. Update reparents them to PositionParent
		// at scale 1 once the count finishes, so the pulse does not scale them.
		for (int i = 0; i < m_lst_pComplexRays.Count; ++i)
		{
			m_lst_pComplexRays[i].Ray.transform.SetParent(m_pScaleRoot_CountUpAndPulse.transform);
		}
		// Starts near zero rather than at zero, matching the 0.001 floor that Update applies
		// during CountUp.
		m_pScaleRoot_CountUpAndPulse.transform.SetScaleXY(0.001f);

		// The literals 20 and 26 equal LocalSpriteDepth.MinMaskDepth and MaxMaskDepth as numbered
		// below.
		m_pMask_Min = TK2DFactory.Get.CreateMask(20.0f, 26.0f, false, PositionParent.transform);
		m_pMask_Min.SetPositionXY(m_pConfig.Pos_MinMask.V2);
		m_pMask_Min.SetSize(m_pConfig.Size_MinMask.V2);
		m_pMask_Min.anchor = m_pConfig.Anchor_MinMask;

		m_pMask_Max = TK2DFactory.Get.CreateMask(20.0f, 26.0f, false, PositionParent.transform);
		m_pMask_Max.SetPositionXY(m_pConfig.Pos_MaxMask.V2);
		m_pMask_Max.SetSize(m_pConfig.Size_MaxMask.V2);
		m_pMask_Max.anchor = m_pConfig.Anchor_MaxMask;

		// Order matters here: SetTotalAmountDisplay parents its text and coin to the icon sprite,
		// which CreateFreeParkingIcon must create first.
		CreateFullCalendar();
		CreateFreeParkingIcon();
		SetTotalAmountDisplay();

		MTLTK2D.Get.PopRenderLayer();

		// A zero-length tick applies first-frame positions. The pause flag is assigned only
		// afterwards, so this tick sees its earlier value; on a fresh instance that value is true,
		// which stops Update right after the icon slide.
		Update(0.0f);
		if (bPostponePresentation)
		{
			m_bPausePresentation = true;
		}
		else
		{
			m_bPausePresentation = false;
		}
	}
	/// <summary>
	/// Tracked coroutines are stopped before the calendars and sprites they animate are destroyed.
	/// </summary>
	public override void	Destroy()
	{
		StopAllTrackedCoroutines();

		RALREVANEngine.SafeDestroyAndClear(m_lst_pCalendars);

		RALREVANEngine.SafeDestroy(ref m_pStreakAmount);
		MTLTK2D.SafeDestroy(ref m_pSprite_BackgroundDetail);

		RALREVANEngine.Get.SafeStopCoroutine(ref m_corCalendarModifications);

		MTLTK2D.SafeDestroy(ref m_pMask_Min);
		MTLTK2D.SafeDestroy(ref m_pMask_Max);

		MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);

		MTLTK2D.SafeDestroy(ref m_pSprite_FreeParkingAmount);

		MTLTK2D.SafeDestroy(ref m_pSprite_SCStack01);
		MTLTK2D.SafeDestroy(ref m_pSprite_SCStack02);

		MTLTK2D.SafeDestroy(ref m_pSprite_CoinIcon);
		RALREVANEngine.SafeDestroy(ref m_pText_Amount);

		MTLTK2D.SafeDestroy(ref m_pScaleRoot_CountUpAndPulse);
		MTLTK2D.SafeDestroy(ref m_pScaleRoot_FormDoober);

		MTLTK2D.SafeDestroy(ref m_pSprite_FreeParkingIcon);

		base.Destroy();
	}

	/// <summary>
	/// Moves the root to the amount text config position for the size chosen in
	/// SetTotalAmountDisplay, replacing the streak grid position that Create set.
	/// </summary>
	public override void 	Notify_DeviceOrientationChanged()
	{
		base.Notify_DeviceOrientationChanged();

		if (Showing && m_pScaleRoot_CountUpAndPulse != null)
		{
			if (m_bLargeAmount)
			{
				m_pScaleRoot_CountUpAndPulse.transform.SetPositionXY(m_pConfig.TextConfig_Amount_Large.Pos.V2);
			}
			else
			{
				m_pScaleRoot_CountUpAndPulse.transform.SetPositionXY(m_pConfig.TextConfig_Amount_Small.Pos.V2);
			}
		}
	}

	#region update cycle
	/// <summary>
	/// Runs one tick: the icon slide first, then one branch of the presentation state machine. The
	/// normal order is CountUp, Pulse, FormDoober, DooberTravel, one PostDooberDelay state chosen
	/// by mode, TransitionOut, then Close. Nothing runs while the menu is closing.
	/// </summary>
	public override void	Update(float fDeltaTime)
	{
		base.Update(fDeltaTime);

		if (Showing)
		{
			if (IsClosing)
			{
				return;
			}

			// The icon slide is driven in every mode. Note that the icon still animates while the
			// presentation is paused.
			HandleFreeParkingIcon(fDeltaTime);

			if (ShouldPausePresentation)
			{
				return;
			}

			m_fTimeInState += fDeltaTime;

			// CountUp scales the root over Time_ScaleUp but leaves the state on Time_CountUp. If
			// the scale time is the longer of the two, the pulse takes over from a partial scale.
			// A tap sets the elapsed time to float.MaxValue, so both completions clamp to 1 on the
			// next tick.
			if (m_eState == State.CountUp)
			{
				float fCountTime = m_pConfig.Time_CountUp;
				float fScaleTime = m_pConfig.Time_ScaleUp;

				float fCountCompletion = Mathf.Clamp01(m_fTimeInState / fCountTime);
				float fScaleCompletion = Mathf.Clamp01(m_fTimeInState / fScaleTime);

				m_pScaleRoot_CountUpAndPulse.transform.SetScaleXY(Mathf.Max(0.001f, fScaleCompletion));

				// The exact comparison can succeed because Clamp01 returns exactly 1 once the
				// elapsed time reaches Time_CountUp.
				if (fCountCompletion == 1.0f)
				{
					m_eState			= State.Pulse;
					m_fTimeInState		= 0.0f;

					for (int i = 0; i < m_lst_pComplexRays.Count; ++i)
					{
						ComplexRayData pRayData	= m_lst_pComplexRays[i];
						pRayData.Ray.transform.SetParent(PositionParent.transform);
						m_lst_pComplexRays[i].Ray.SetScaleXY(1.0f);
					}
				}
			}
			else if (m_eState == State.Pulse)
			{
				// The phase starts a quarter turn back, so sin gives -1 at time zero. Adding 1 and
				// halving maps the value to 0..1, and scaling by MaxScale minus 1 then adding 1
				// gives 1..MaxScale. With MaxScale 1.2 and a period of 2, the scale is 1 at t=0,
				// 1.2 at t=1 and 1 again at t=2. This matches the end of CountUp only when
				// Time_ScaleUp is not longer than Time_CountUp.
				float fSinAngle	= Mathf.Sin((2.0f * Mathf.PI) * (-0.25f + m_fTimeInState / m_pConfig.Period_ScalePulse));
				++fSinAngle;
				fSinAngle		*= 0.5f;
				fSinAngle		*= (m_pConfig.MaxScale_ScalePulse - 1.0f);
				++fSinAngle;

				m_pScaleRoot_CountUpAndPulse.transform.SetScaleXY(fSinAngle);
			}
			else if (m_eState == State.FormDoober)
			{
				// Eases from the scale captured at the tap back to 1 over
				// Time_ReturnToNormalScale.
				float fScaleDownTime			= m_pConfig.Time_ReturnToNormalScale;
				float fScaleDownProgress		= Mathf.Clamp01(m_fTimeInState / fScaleDownTime);

				float fScale					= Util.Math.GetInterpolatedValue(m_fScaleAtStartOfDooberForm, 1.0f, fScaleDownProgress, true);

				m_pScaleRoot_CountUpAndPulse.transform.SetScaleXY(fScale);

				// Target for the carried list: the coin icon's position plus the scale root's
				// local position, offset by the default doober text position from the shared
				// tuning data.
				Vector2 vInitialPosition		= m_pSprite_CoinIcon.GetPositionXY() + m_pScaleRoot_CountUpAndPulse.transform.GetLocalPositionXY();
				vInitialPosition				+= RALREVAN.TK2D.JSONData.Get.Tuning_TK2D.Doobers.TextConfigs["Default"].Pos.V2;
				Vector2 vFinalPosition			= m_pConfig.Pos_Doober.V2;
				// The scale-down progress doubles as the interpolation factor. As the pulse scale
				// eases back to 1, the streak amount slides from where it was picked up to the coin
				// icon. It arrives exactly when the progress reaches 1, which is the trigger for the
				// doober below.
				Vector2 vTextPosition			= Util.Math.GetInterpolatedVectorPosition(m_vPos_Text_StartDooberForm, vInitialPosition, fScaleDownProgress, true);

				m_pScaleRoot_FormDoober.transform.SetPositionXY(vTextPosition);

				// Only reached once Time_ReturnToNormalScale has elapsed, because the progress
				// ends at 1.0. At that point the scale has eased back to exactly 1.
				if (fScaleDownProgress >= 1.0f)
				{
					// Translate_PrepareOut has no case in HandleFreeParkingIcon, so the icon holds
					// its place until a PostDooberDelay state switches it to TranslateOut.
					m_eFreeParkingState		= FreeParkingIconState.Translate_PrepareOut;
					m_fFreeParkingIconElapsedTime = 0.0f;

					m_eState			= State.DooberTravel;
					m_fTimeInState		= 0.0f;

					// Both donation modes tag the doober as a tax donation, and Collection tags it
					// as a free-parking collection.
					string				strTextID = m_eMode == Mode.Donation_Board || m_eMode == Mode.Donation_Daily ? ResourceDooberContext.Board_TaxDonation : ResourceDooberContext.Board_FreeParkingCollection;

					List<ResourceDoober>	lstDoobers	= ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(m_pConfig.Pos_Doober.V2, m_pAmount, strTextID);

					// Only the first doober returned is tracked. Its destruction, reported through
					// Notify_DooberDestroyed, is what ends DooberTravel.
					m_pDoober			= lstDoobers[0];
					m_pStreakAmount.Hide();
					m_pDoober.Text.SetScaleXY(0.001f);
				}
			}
			else if (m_eState == State.DooberTravel)
			{
				// While the doober lives, its number grows from near zero to full size over
				// Time_DooberNumberScaleUp. Once the notification clears the field, the mode picks
				// the delay state.
				if (m_pDoober != null)
				{
					float				fScaleTime		= m_pConfig.Time_DooberNumberScaleUp;
					float				fScaleCompletion = Mathf.Clamp01(m_fTimeInState / fScaleTime);
					m_pDoober.Text.SetScaleXY(fScaleCompletion);
				}
				else
				{
					m_eState				= m_eMode == Mode.Donation_Board || m_eMode == Mode.Donation_Daily ? State.PostDooberDelay_Donation : State.PostDooberDelay_Collection;
					m_fTimeInState			= 0.0f;
				}
			}
			else if (m_eState == State.PostDooberDelay_Donation)
			{
				// Counts the shown total from the pre-reward value to that value plus the reward
				// over Time_CountUp. For example, a total of 1000 with a reward of 250 ends at
				// 1250 on the icon's text. The icon then slides out.
				float fCountTime				= m_pConfig.Time_CountUp;

				float fCountCompletion			= Mathf.Clamp01(m_fTimeInState / fCountTime);
				
				long iCurrentTotal				= (long) Util.Math.GetInterpolatedValue(m_iCurrentTotal, m_iCurrentTotal + m_iAddedAmount, fCountCompletion, true);
				m_pText_Amount.SetText(Util.Text.ConvertToStringWithDecimalSeparators(iCurrentTotal));

				if (fCountCompletion >= 1.0f)
				{
					m_eState						= State.TransitionOut;
					m_fTimeInState					= 0.0f;

					m_eFreeParkingState				= FreeParkingIconState.TranslateOut;
					m_fFreeParkingIconElapsedTime	= 0.0f;
				}
			}
			else if (m_eState == State.PostDooberDelay_Collection)
			{
				// Same count and exit as the donation branch; the two states differ only in name.
				float fCountTime				= m_pConfig.Time_CountUp;

				float fCountCompletion			= Mathf.Clamp01(m_fTimeInState / fCountTime);
				
				long iCurrentTotal				= (long) Util.Math.GetInterpolatedValue(m_iCurrentTotal, m_iCurrentTotal + m_iAddedAmount, fCountCompletion, true);
				m_pText_Amount.SetText(Util.Text.ConvertToStringWithDecimalSeparators(iCurrentTotal));

				if (fCountCompletion >= 1.0f)
				{
					m_eState						= State.TransitionOut;
					m_fTimeInState					= 0.0f;

					m_eFreeParkingState				= FreeParkingIconState.TranslateOut;
					m_fFreeParkingIconElapsedTime	= 0.0f;
				}
			}
			else if (m_eState == State.TransitionOut)
			{
				// Uses the same delay and duration as the icon's TranslateOut, whose clock was
				// reset on entry here, so Close comes on the tick the icon finishes. With a 0.3
				// delay and a 0.5 slide, that is 0.8 seconds after entering.
				float	fTranslateTimeElapsed	= m_fFreeParkingIconElapsedTime - m_pConfig.Time_FreeParkingIconTranslateOutDelay;
				if (fTranslateTimeElapsed >= m_pConfig.Time_FreeParkingIconTranslateOut)
				{
					Close();
				}
			}
		}
	}
	#endregion // update cycle

	/// <summary>
	/// Ignores doobers other than the tracked one, so unrelated doobers ending do not advance
	/// DooberTravel.
	/// </summary>
	public void					Notify_DooberDestroyed(ResourceDoober pDoober)
	{
		if (m_pDoober == pDoober)
		{
			m_pDoober				= null;
		}
	}

	/// <summary>
	/// Counterpart to bPostponePresentation: unpauses the state machine and starts the calendar
	/// move that PostOpenPresentation skipped while paused.
	/// </summary>
	public void					ContinuePresentation()
	{
		m_bPausePresentation	= false;
		CalendarModification_CalendarMoveAndScale();
	}

	/// <summary>
	/// Swaps in a new reward and streak, then rebuilds the streak list and calendars on the same
	/// render layer that Create uses. The state machine, timers, running total and icon are left as
	/// they are.
	/// </summary>
	public virtual void					ResetDisplay(ResourceCollection pAmount, int iNumConsecutiveDays)
	{
		m_pAmount			= pAmount;
		m_iNumConsecutiveDays = iNumConsecutiveDays;

		m_iAddedAmount		= m_pAmount.GetResourceCountOfOnlyResource();
		SetText("Text_Message", m_pConfig.TextConfig_MenuDetail2, GetMessageTextForDay());

		MTLTK2D.Get.PushRenderLayer(10);
		RALREVANEngine.SafeDestroy(ref m_pStreakAmount);
		m_pStreakAmount = new UIResourceCostList(m_pAmount, m_pConfig.ResourceGrid_StreakResource, (int) Menu_FreeParkingPurse.LocalSpriteDepth.StreakAmount, "Free Parking Car Daily Reward Icon", PositionParent.transform);
		m_pStreakAmount.Hide();

		RALREVANEngine.SafeDestroyAndClear(m_lst_pCalendars);
		CreateFullCalendar();
		MTLTK2D.Get.PopRenderLayer();
	}

	#region ui callbacks
	protected override void OnClick_Background(tk2dUIItem pItem)
	{
		ProcessInput();
	}

	protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
	{
		ProcessInput();
	}
	#endregion // ui callbacks

	/// <summary>
	/// Starts the calendar move on open unless paused; while paused, ContinuePresentation starts it
	/// instead.
	/// </summary>
	protected override void	PostOpenPresentation()
	{
		base.PostOpenPresentation();

		if (!ShouldPausePresentation)
		{
			CalendarModification_CalendarMoveAndScale();
		}
	}

	#region derived class overloads
	/// <summary>
	/// Hook called at the end of the checkmark coroutine; it is empty here.
	/// </summary>
	protected virtual void		PerformBounce_MainCalendar()
	{
	}

	/// <summary>
	/// Hook called after the calendar move, with the streak list and the message text name; it is
	/// empty here.
	/// </summary>
	protected virtual void		PerformScale_StreakAndDescription(UIResourceCostList pStreak, string strTextID)
	{
	}

	protected virtual void		CreateBackgroundDetail()
	{
		m_pSprite_BackgroundDetail = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_BackgroundDetail, (float) LocalSpriteDepth.BackgroundDetail, PositionParent.transform);
		m_pSprite_BackgroundDetail.SetPositionXY(m_pConfig.Pos_BackgroundDetail.V2);
		m_pSprite_BackgroundDetail.SetScaleForSize(m_pConfig.Size_BackgroundDetail.V2);
	}
	#endregion // derived class overloads

	#region event handlers
	/// <summary>
	/// Both starters first stop the coroutine on the shared handle, so a restart replays from the
	/// beginning instead of running two animations at once.
	/// </summary>
	private void				CalendarModification_CalendarMoveAndScale()
	{
		RALREVANEngine.Get.SafeStopCoroutine(ref m_corCalendarModifications);
		RALREVANEngine.Get.StartCoroutine(m_corCalendarModifications = TrackCoroutine(CalendarModification_CalendarMoveAndScaleImpl()));
	}
	private void				CalendarModification_CheckmarkDisplay()
	{
		RALREVANEngine.Get.SafeStopCoroutine(ref m_corCalendarModifications);
		RALREVANEngine.Get.StartCoroutine(m_corCalendarModifications = TrackCoroutine(CalendarModification_CheckmarkDisplayImpl()));
	}
	#endregion // event handlers

	/// <summary>
	/// A tap during CountUp forces it to finish on the next tick, and a tap during Pulse begins
	/// FormDoober. Taps in any other state are ignored.
	/// </summary>
	private void				ProcessInput()
	{
		if (m_eState == State.CountUp)
		{
			m_fTimeInState			= float.MaxValue;
		}
		else if (m_eState == State.Pulse)
		{
			StartFormDoober();
		}
	}
	/// <summary>
	/// Captures the pulse scale and the list's root offset before reparenting, so FormDoober eases
	/// from where the list currently sits.
	/// </summary>
	private void				StartFormDoober()
	{
		m_fScaleAtStartOfDooberForm		= m_pScaleRoot_CountUpAndPulse.transform.GetScaleX();
		m_pScaleRoot_FormDoober			= new GameObject();
		m_pScaleRoot_FormDoober.transform.SetParent(PositionParent.transform);
		m_vPos_Text_StartDooberForm		= m_pStreakAmount.GetRootOffset();
		m_pScaleRoot_FormDoober.transform.SetPositionXY(m_vPos_Text_StartDooberForm);
		m_pStreakAmount.SetParent(m_pScaleRoot_FormDoober.transform);
		m_eState						= State.FormDoober;
		m_fTimeInState					= 0.0f;
	}

	/// <summary>
	/// Icon slide state machine. TranslatePause, Translate_PrepareOut and NA have no case, so in
	/// those states the icon stays where the last case left it while the clock keeps running.
	/// </summary>
	private void				HandleFreeParkingIcon(float fDeltaTime)
	{
		m_fFreeParkingIconElapsedTime	+= fDeltaTime;

		switch (m_eFreeParkingState)
		{
			case FreeParkingIconState.TranslateIn:
			{
				// Slides from the final position minus Offset_InitialFreeParkingIcon to the final
				// position. CreateFreeParkingIcon places the sprite at that start point.
				float fTranslateCompletion		= Mathf.Clamp01(m_fFreeParkingIconElapsedTime / m_pConfig.Time_FreeParkingIconTranslateIn);

				Vector2 vInitialOffset			= m_pConfig.Offset_InitialFreeParkingIcon.V2;
				Vector2 vCurrentPosition		= Util.Math.GetInterpolatedVectorPosition(m_pConfig.Pos_FinalFreeParkingIcon.V2 - vInitialOffset, m_pConfig.Pos_FinalFreeParkingIcon.V2, fTranslateCompletion, true);
				m_pSprite_FreeParkingIcon.SetPositionXY(vCurrentPosition);

				if (fTranslateCompletion >= 1.0f)
				{
					m_fFreeParkingIconElapsedTime		= 0.0f;
					m_eFreeParkingState					= FreeParkingIconState.TranslatePause;
				}
				break;
			}
			case FreeParkingIconState.TranslateOut:
			{
				// Waits out Time_FreeParkingIconTranslateOutDelay, during which the negative
				// elapsed time clamps to 0. It then slides back along the entry path and hides the
				// icon.
				float fTranslateTimeElapsed	= m_fFreeParkingIconElapsedTime - m_pConfig.Time_FreeParkingIconTranslateOutDelay;

				float fTranslateCompletion		= Mathf.Clamp01(fTranslateTimeElapsed / m_pConfig.Time_FreeParkingIconTranslateOut);

				Vector2 vInitialOffset			= m_pConfig.Offset_InitialFreeParkingIcon.V2;
				Vector2 vCurrentPosition		= Vector2.Lerp(m_pConfig.Pos_FinalFreeParkingIcon.V2, m_pConfig.Pos_FinalFreeParkingIcon.V2 - vInitialOffset, fTranslateCompletion);
				m_pSprite_FreeParkingIcon.SetPositionXY(vCurrentPosition);

				if (fTranslateCompletion >= 1.0f)
				{
					m_eFreeParkingState					= FreeParkingIconState.NA;
					m_pSprite_FreeParkingIcon.Hide();
				}
				break;
			}
		}
	}

	private void				CreateFreeParkingIcon()
	{
		MTLTK2D.Get.PushRenderLayer(10);

		// Parented to the engine's parent object rather than PositionParent; the amount text and
		// coin later hang from this sprite.
		m_pSprite_FreeParkingIcon = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_FreeParkingIcon, (float) SpriteDepths.Get.Menu_FreeParkingPurse_MinDepth, MTLTK2D.Get.ParentObject.transform);
		m_pSprite_FreeParkingIcon.SetPositionXY(m_pConfig.Pos_FinalFreeParkingIcon.V2 - m_pConfig.Offset_InitialFreeParkingIcon.V2);

		m_fFreeParkingIconElapsedTime	= 0.0f;
		m_eFreeParkingState				= FreeParkingIconState.TranslateIn;

		MTLTK2D.Get.PopRenderLayer();
	}

	/// <summary>
	/// Builds the total text with the small config; if its width reaches the x of
	/// Amount_Small_Limit, it is rebuilt with the large config. The text and coin are children of
	/// the icon sprite, so they move with its slide.
	/// </summary>
	private void				SetTotalAmountDisplay()
	{
		string				token	= Util.Text.ConvertToStringWithDecimalSeparators(m_iCurrentTotal);

		m_pText_Amount		= new RALREVANText(m_pConfig.TextConfig_Amount_Small, (float) LocalSpriteDepth.Text, m_pSprite_FreeParkingIcon.transform, MTLTK2D.Get.CurrentRenderLayer, token);

		if (m_pText_Amount.GetWidth() >= m_pConfig.Amount_Small_Limit.V2.x)
		{
			RALREVANEngine.SafeDestroy(ref m_pText_Amount);
			m_pText_Amount		= new RALREVANText(m_pConfig.TextConfig_Amount_Large, (float) LocalSpriteDepth.Text, m_pSprite_FreeParkingIcon.transform, MTLTK2D.Get.CurrentRenderLayer, token);

			m_bLargeAmount = true;
		}
		else
		{
			m_bLargeAmount = false;
		}

		m_pSprite_CoinIcon		= TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_CoinIcon, (float) Menu_FreeParkingPurse.LocalSpriteDepth.Rectangle_Front, m_pSprite_FreeParkingIcon.transform);

		Vector2				vPosCoin;

		// With small text, the coin sits half the text width left of the text's x; for example, a
		// text at x 100 and width 60 gives x 70 before Offset_Coin. With large text, the coin sits
		// at the text's own position.
		if (!m_bLargeAmount)
		{
			vPosCoin			= new Vector2(m_pText_Amount.GetPositionX() - m_pText_Amount.GetWidth() * 0.5f, m_pText_Amount.GetPositionY());
		}
		else
		{
			vPosCoin			= new Vector2(m_pText_Amount.GetPositionX(), m_pText_Amount.GetPositionY());
		}
		vPosCoin				+= m_pConfig.Offset_Coin.V2;

		m_pSprite_CoinIcon.SetPositionXY(vPosCoin);
		if (m_pConfig.Size_Coin != null)
		{
			m_pSprite_CoinIcon.SetScaleForSize(m_pConfig.Size_Coin.V2);
		}
	}

	/// <summary>
	/// Places calendars relative to the main slot: modifier 0 is the main slot, and each step adds
	/// one Distance_Calendars. The move later adds one more Distance to every calendar, so the day
	/// at m_iCurrentDayIndex lands on 0. With 5 days, the list holds days 3, 4, 5 and 6 at 1, 0, -1
	/// and -2; index 2 picks day 5, which moves from -1 to 0. Already passed days are built with
	/// their checkmark.
	/// </summary>
	private void				CreateFullCalendar()
	{
		if (NumConsecutiveDays == 1)
		{
			m_iCurrentDayIndex						= 0;
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays,		-1, m_pConfig.SubCalendar,		false));
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays + 1,	-2, m_pConfig.SubCalendar,		false));
		}
		else if (NumConsecutiveDays == 2)
		{
			m_iCurrentDayIndex						= 1;
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays - 1,	 0, m_pConfig.MainCalendar,		true));
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays,		-1, m_pConfig.SubCalendar,		false));
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays + 1,	-2, m_pConfig.SubCalendar,		false));
		}
		else
		{
			m_iCurrentDayIndex						= 2;
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays - 2,	 1, m_pConfig.SubCalendar,		true));
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays - 1,	 0, m_pConfig.MainCalendar,		true));
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays,		-1, m_pConfig.SubCalendar,		false));
			m_lst_pCalendars.Add(CreateCalendar(NumConsecutiveDays + 1,	-2, m_pConfig.SubCalendar,		false));
		}
	}

	/// <summary>
	/// Builds one calendar root at its slot, scaled by the given config's parent size, holding a
	/// day number text and a sliced background. Local depths 2 and 4, plus the checkmark's 1, order
	/// these parts inside the root.
	/// </summary>
	private GameObject			CreateCalendar(int iDay, int iDistanceModifier, JSON_Menus.JSON_FreeParkingPurse.JSON_Calendar pJSONCalendar, bool bCreateCheckmark)
	{
		RALREVANText				pText		= new RALREVANText(m_pConfig.TextConfig_CalendarDetail, (float) LocalSpriteDepth.Text, PositionParent.transform, MTLTK2D.Get.CurrentRenderLayer, iDay.ToString());

		GameObject			pCalendar	= MTLTK2D.Get.CreateEmptyGameObject("Calendar_" + iDay.ToString(), PositionParent);
		pCalendar.transform.SetPositionXY(m_pConfig.Pos_MainCalendar.V2 + m_pConfig.Distance_Calendars.V2 * (float)iDistanceModifier);
		pCalendar.transform.SetLocalDepth((float) Menu_FreeParkingPurse.LocalSpriteDepth.Calendar);
		pCalendar.transform.SetScaleXY(pJSONCalendar.Size_CalendarParent.V2);

		pText.transform.SetParent(pCalendar.transform);
		pText.SetPositionXY(m_pConfig.TextConfig_CalendarDetail.Pos.V2);
		pText.SetScaleXY(1.0f, 1.0f);

		pText.SetLocalDepth(2.0f);

		tk2dSlicedSprite	pSprite		= TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_Calendar, null, 4.0f, pCalendar.transform);
		pSprite.SetPositionXY(m_pConfig.Offset_CalendarBackground.V2);

		pSprite.SetDimensions(pJSONCalendar.Size_CalendarBackground.V2);
		pSprite.anchor		= m_pConfig.Anchor_CalendarBackground;

		if (bCreateCheckmark)
		{
			CreateCheckmark(pCalendar);
		}

		return pCalendar;
	}
	private tk2dSprite			CreateCheckmark(GameObject pCalendarParent)
	{
		tk2dSprite pSprite			= TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Checkmark, 1.0f, pCalendarParent.transform);
		pSprite.SetPositionXY(m_pConfig.Offset_Checkmark.V2);

		return pSprite;
	}

	#region coroutines
	/// <summary>
	/// Snapshots each calendar's position and scale and sets its target one Distance_Calendars
	/// further on. The current day targets the main size and the rest the sub size. All calendars
	/// are then lerped by one shared progress each frame over Duration_CalendarMovement.
	/// </summary>
	private IEnumerator			CalendarModification_CalendarMoveAndScaleImpl()
	{
		List<CalendarModificationData>	lst_pCalendarData = new List<CalendarModificationData>(m_lst_pCalendars.Count);
		for (int i = 0; i < m_lst_pCalendars.Count; ++i)
		{
			CalendarModificationData pData;

			pData.InitialPosition		= m_lst_pCalendars[i].transform.GetLocalPositionXY();
			pData.InitialScale			= m_lst_pCalendars[i].transform.GetScaleXY();

			pData.FinalPosition			= m_lst_pCalendars[i].transform.GetLocalPositionXY() + m_pConfig.Distance_Calendars.V2;

			if (i == m_iCurrentDayIndex)
			{
				pData.FinalScale		= m_pConfig.MainCalendar.Size_CalendarParent.V2;
			}
			else
			{
				pData.FinalScale		= m_pConfig.SubCalendar.Size_CalendarParent.V2;
			}

			lst_pCalendarData.Add(pData);
		}

		Progressor_0to1		pProgress = new Progressor_0to1(m_pConfig.Duration_CalendarMovement);
		
		// The do-while applies the lerp at least once before checking Finished.
		do
		{
			pProgress.Update(RALREVANEngine.Get.DeltaTime);

			for (int i = 0; i < lst_pCalendarData.Count; ++i)
			{
				m_lst_pCalendars[i].transform.SetPositionXY(Vector2.Lerp(lst_pCalendarData[i].InitialPosition, lst_pCalendarData[i].FinalPosition, pProgress.Progress));
				m_lst_pCalendars[i].transform.SetScaleXY(Vector2.Lerp(lst_pCalendarData[i].InitialScale, lst_pCalendarData[i].FinalScale, pProgress.Progress));

			}
			yield return CoroutineCaches.NextFrame;
		} while (!pProgress.Finished);

		// Hands off to the checkmark coroutine through the shared handle, then calls the streak
		// hook.
		CalendarModification_CheckmarkDisplay();
		PerformScale_StreakAndDescription(m_pStreakAmount, "Text_Message");
	}
	/// <summary>
	/// Adds a checkmark to the current day's calendar on the layer used elsewhere and grows it from
	/// Scale_InitialCheckmark to Scale_FinalCheckmark over Duration_CheckmarkScale. It then calls
	/// the bounce hook.
	/// </summary>
	private IEnumerator			CalendarModification_CheckmarkDisplayImpl()
	{
		MTLTK2D.Get.PushRenderLayer(10);
		tk2dSprite pCheckmark	= CreateCheckmark(m_lst_pCalendars[m_iCurrentDayIndex]);
		MTLTK2D.Get.PopRenderLayer();
		Vector2	vStartScale		= m_pConfig.Scale_InitialCheckmark.V2;
		Vector2	vEndScale		= m_pConfig.Scale_FinalCheckmark.V2;

		pCheckmark.SetScaleXY(vStartScale);

		Progressor_0to1		pScale = new Progressor_0to1(m_pConfig.Duration_CheckmarkScale);
		
		do
		{
			pScale.Update(RALREVANEngine.Get.DeltaTime);

			pCheckmark.SetScaleXY(Vector2.Lerp(vStartScale, vEndScale, pScale.Progress));

			yield return CoroutineCaches.NextFrame;
		} while (!pScale.Finished);

		PerformBounce_MainCalendar();
	}
	#endregion // coroutines
	/// <summary>
	/// Day one gets its own message, and any streak longer than one day shares the daily message.
	/// </summary>
	private string				GetMessageTextForDay()
	{
		if (m_iNumConsecutiveDays > 1)
		{
			return m_pConfig.TextKey_Message_Daily.LocalizeKey();
		}
		return m_pConfig.TextKey_Message_DayOne.LocalizeKey();
	}

	/// <summary>
	/// Presentation states in the order Update moves through them; each run uses only one
	/// PostDooberDelay state, chosen by mode.
	/// </summary>
	private enum State
	{
		CountUp,
		Pulse,
		FormDoober,
		DooberTravel,
		PostDooberDelay_Donation,
		PostDooberDelay_Collection,
		TransitionOut
	}

	private enum FreeParkingIconState
	{
		NA,
		TranslateIn,
		TranslatePause,
		Translate_PrepareOut,
		TranslateOut
	}

	public enum	Mode
	{
		Donation_Daily,
		Donation_Board,
		Collection
	}

	private enum TextType
	{
		Amount
	}

	/// <summary>
	/// Values count up from 0: Scroller_Max is 12, Text 18, MinMaskDepth 20, MaxMaskDepth 26 and
	/// Background 31. The ray layers span 33 to 37, COUNT is 38 and LAST is 37.
	/// </summary>
	public enum LocalSpriteDepth
	{
		UNSPECIFIED		= -1,

		Scroller_Min,
		Scroller_Max	= Scroller_Min + 12,

		Icon_Glow		= Scroller_Max + 1,
		StreakAmount	= Icon_Glow + 1,
		Icon_SCStack	= StreakAmount + 1,

		ButtonDecal		= Icon_SCStack + 1,
		Button			= ButtonDecal + 1,

		Text			= Button + 1,
		Text_Outline	= Text + 1,

		MinMaskDepth	= Text_Outline + 1,

		Calendar		= MinMaskDepth + 1,

		Checkmark		= Calendar + 1,
		CalendarText	= Checkmark + 1,

		CalendarTextOutline	= CalendarText + 1,
		CalendarBackground	= CalendarTextOutline + 1,

		MaxMaskDepth	= CalendarBackground + 1,

		Rectangle_Front	= MaxMaskDepth + 1,
		Rectangle_Mid	= Rectangle_Front + 1,
		Rectangle_Back	= Rectangle_Mid + 1,

		TitleBackground	= Rectangle_Back + 1,

		Background		= TitleBackground + 1,

		BackgroundDetail= Background + 1,

		Icon_Ray_Layer_Min		= BackgroundDetail + 1,
		Icon_Ray_Layer_Max		= Icon_Ray_Layer_Min + 4,

		COUNT			= Icon_Ray_Layer_Max + 1,

		LAST			= COUNT - 1
	}

	/// <summary>
	/// Start and end of one calendar's move, stored at the same index as that calendar in
	/// m_lst_pCalendars.
	/// </summary>
	private struct CalendarModificationData
	{
		public Vector2		InitialScale;
		public Vector2		FinalScale;

		public Vector2		InitialPosition;
		public Vector2		FinalPosition;
	}
}
}
