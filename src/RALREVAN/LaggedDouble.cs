/*
 * Keeps a displayed value that trails a target value and moves toward it on each Update by the
 * frame time. In free mode the step rate is the gap divided by CatchupTime, never below MinRate,
 * and clamped so it never passes the target. SetTrueValueAndFixedCatchupTime instead starts a
 * fixed-time move that waits out a delay and then eases from the starting value to the target as
 * progress runs from 0 to 1. Any public property setter leaves fixed mode, while SerializeTo and
 * DeserializeFrom copy every field to and from JSONSpec directly, so a fixed move survives a round
 * trip.
 */
namespace RALREVAN {
  using System;

  // Lagged Double ==========================================================
  public class LaggedDouble : Util.Serializable {
    /// <summary>
    /// Flat copy of every field of LaggedDouble, including the fixed-move state, so it can be
    /// stored and restored.
    /// </summary>
    public class JSONSpec : Util.JSON_Base {
      public double                       TrueValue;
      public double                       LaggedValue;
      public double                       MinRate;
      public double                       CatchupTime;

      public bool                         IsFixedMode;
      public double                       FixedMode_Progress;
      public double                       FixedMode_Speed;
      public double                       FixedMode_InitialValue;
      public double                       FixedMode_Delay;
      public Util.Math.SinusoidShape      FixedMode_SinusoidShape;
      public double                       FixedMode_Exponent;
      public double                       FixedMode_ParabolicBounceX;
      public double                       FixedMode_ParabolicBounceY;

      public JSONSpec() { }
      public JSONSpec(JSONSpec other) { 
        TrueValue     = other.TrueValue;
        LaggedValue   = other.LaggedValue;
        MinRate       = other.MinRate;
        CatchupTime   = other.CatchupTime;

        IsFixedMode                   = other.IsFixedMode;
        FixedMode_Progress            = other.FixedMode_Progress;
        FixedMode_Speed               = other.FixedMode_Speed;
        FixedMode_InitialValue        = other.FixedMode_InitialValue;
        FixedMode_Delay               = other.FixedMode_Delay;
        FixedMode_SinusoidShape       = other.FixedMode_SinusoidShape;
        FixedMode_Exponent            = other.FixedMode_Exponent;
        FixedMode_ParabolicBounceX    = other.FixedMode_ParabolicBounceX;
        FixedMode_ParabolicBounceY    = other.FixedMode_ParabolicBounceY;
      }

      /// <summary>
      /// Both helpers forward to the LaggedDouble, which fills or reads this object.
      /// </summary>
      public void Serialize(LaggedDouble laggedDouble) { laggedDouble.SerializeTo(this); }
      public void Deserialize(LaggedDouble laggedDouble) { laggedDouble.DeserializeFrom(this); }
    }

    #region - Fields -----
    private double                      m_fTrueValue;
    private double                      m_fLaggedValue;
    private double                      m_fMinRate;
    /// <summary>
    /// With the default float.MaxValue the gap term is nearly zero, so MinRate alone sets the
    /// speed; the default MinRate of 0 leaves the value almost still.
    /// </summary>
    private double                      m_fCatchupTime              = float.MaxValue;

    /// <summary>
    /// Set only by the fixed overload and by DeserializeFrom; Update clears it when progress
    /// reaches 1.
    /// </summary>
    private bool                        m_bIsFixedTimeMode;
    private double                      m_fFixedMode_Progress;
    private double                      m_fFixedMode_Speed;
    private double                      m_fFixedMode_InitialValue;
    private double                      m_fFixedMode_Delay;
    private Util.Math.SinusoidShape     m_eFixedMode_SinusoidShape  = Util.Math.SinusoidShape.NONE;
    private double                      m_fFixedMode_Exponent;
    private double                      m_fFixedMode_ParabolicBounceX;
    private double                      m_fFixedMode_ParabolicBounceY;
    #endregion

    #region - Properties -----
    /// <summary>
    /// Every setter clears fixed mode, so setting one of these in the middle of a fixed move hands
    /// the value to free catch-up from where it currently is.
    /// </summary>
    public double CatchupTime     {
      get { return m_fCatchupTime;  }
      set {
        m_fCatchupTime = value;
        m_bIsFixedTimeMode = false;
      }
    }
    public double MinRate         { 
      get { return m_fMinRate;      }
      set {
        m_fMinRate = value;
        m_bIsFixedTimeMode = false;
      }
    }
    public double TrueValue       {
      get { return m_fTrueValue;    }
      set {
        m_fTrueValue = value;
        m_bIsFixedTimeMode = false;
      }
    }
    public double LaggedValue     {
      get { return m_fLaggedValue;  }
      set {
        m_fLaggedValue = value;
        m_bIsFixedTimeMode = false;
      }
    }
    #endregion

    // Ctor.
    public LaggedDouble(double value, double minRate, double catchupTime) {
      // Lagged starts equal to the target, so Update does nothing until TrueValue changes.
      m_fTrueValue = value;
      m_fLaggedValue = value;
      m_fMinRate = minRate;
      m_fCatchupTime = catchupTime;
    }
    /// <summary>
    /// MinRate stays 0 and CatchupTime stays float.MaxValue from the field defaults.
    /// </summary>
    public LaggedDouble(float value) {
      m_fTrueValue = value;
      m_fLaggedValue = value;
      // Set m_fMinRate to Infinity and m_fCatchupTime to Infinity to have the Lagged value match instantly.
    }
    public LaggedDouble() {
      // true and lagged all zero
      // Set m_fMinRate to Infinity and m_fCatchupTime to Infinity to have the Lagged value match instantly.
    }

    /// <summary>
    /// The cast throws InvalidCastException for any JSON_Base that is not a JSONSpec. Fields are
    /// read directly, so the fixed-mode flag is written as it stands.
    /// </summary>
    public void SerializeTo(Util.JSON_Base jBaseValue) {
      JSONSpec jsonS = (JSONSpec)jBaseValue;
      jsonS.TrueValue               = m_fTrueValue;
      jsonS.LaggedValue             = m_fLaggedValue;
      jsonS.MinRate                 = m_fMinRate;
      jsonS.CatchupTime             = m_fCatchupTime;
      
      jsonS.IsFixedMode             = m_bIsFixedTimeMode;
      jsonS.FixedMode_Progress      = m_fFixedMode_Progress;
      jsonS.FixedMode_Speed         = m_fFixedMode_Speed;
      jsonS.FixedMode_InitialValue  = m_fFixedMode_InitialValue;
      jsonS.FixedMode_Delay         = m_fFixedMode_Delay;
      jsonS.FixedMode_SinusoidShape = m_eFixedMode_SinusoidShape;
      jsonS.FixedMode_Exponent      = m_fFixedMode_Exponent;
      jsonS.FixedMode_ParabolicBounceX = m_fFixedMode_ParabolicBounceX;
      jsonS.FixedMode_ParabolicBounceY = m_fFixedMode_ParabolicBounceY;
    }
    /// <summary>
    /// Assigns fields directly instead of through the setters, since the setters would clear the
    /// restored fixed-mode flag.
    /// </summary>
    public void DeserializeFrom(Util.JSON_Base jBaseValue) {
      JSONSpec jsonS = (JSONSpec)jBaseValue;
      m_fTrueValue              = jsonS.TrueValue;
      m_fLaggedValue            = jsonS.LaggedValue;
      m_fMinRate                = jsonS.MinRate;
      m_fCatchupTime            = jsonS.CatchupTime;

      m_bIsFixedTimeMode              = jsonS.IsFixedMode;
      m_fFixedMode_Progress           = jsonS.FixedMode_Progress;
      m_fFixedMode_Speed              = jsonS.FixedMode_Speed;
      m_fFixedMode_InitialValue       = jsonS.FixedMode_InitialValue;
      m_fFixedMode_Delay              = jsonS.FixedMode_Delay;
      m_eFixedMode_SinusoidShape      = jsonS.FixedMode_SinusoidShape;
      m_fFixedMode_Exponent           = jsonS.FixedMode_Exponent;
      m_fFixedMode_ParabolicBounceX   = jsonS.FixedMode_ParabolicBounceX;
      m_fFixedMode_ParabolicBounceY   = jsonS.FixedMode_ParabolicBounceY;
    }

    // Returns true if it was updated.
    public bool Update(float fDeltaTime) {
      // If in fixed-progress mode,
      // Lerp from the initial value to the true value over the fixed time.
      if (m_bIsFixedTimeMode) {
        // While the delay is still above zero after this call, nothing moves and false is
        // returned; the remaining delay carries into the next frame.
        Util.Math.DecrementThisByTo(ref m_fFixedMode_Delay, fDeltaTime, 0.0);
        if (m_fFixedMode_Delay > 0.0) {
          return false;
        }

        // Progress advances by speed times frame time with 1 as its limit; only an exact 1 ends
        // the move, snapping to the target and returning to free mode.
        Util.Math.IncrementThisByTo(ref m_fFixedMode_Progress, (m_fFixedMode_Speed * fDeltaTime), 1d);
        if (m_fFixedMode_Progress == 1d) {
          m_fLaggedValue = m_fTrueValue;
          m_bIsFixedTimeMode = false;
        } else {
          double progress = m_fFixedMode_Progress;
          // Progress is shaped by the sinusoid mapping and, unless bounce X is the default 1, by
          // the parabola. It then interpolates from the value captured at the start of the move,
          // not from the current lagged value.
          progress = Util.Math.MapToSinusoid(m_fFixedMode_Progress, m_fFixedMode_Exponent, m_eFixedMode_SinusoidShape);
          if (m_fFixedMode_ParabolicBounceX != 1d) {
            progress = Util.Math.PositionOnParabola(progress, m_fFixedMode_ParabolicBounceX, m_fFixedMode_ParabolicBounceY);
          }
          m_fLaggedValue = Util.Math.GetInterpolatedValue(m_fFixedMode_InitialValue, m_fTrueValue, progress, false);
        }
        return true;
      }

      // If not in fixed-progress mode,
      // Lerp from the lagged value towards the true value at SOME variable rate.
      if (m_fCatchupTime == 0) {
        // A zero catch-up time means snap, returning true only when the value actually changed.
        if (m_fTrueValue == m_fLaggedValue) {
          return false;
        } else {
          m_fLaggedValue = m_fTrueValue;
          return true;
        }
      }

      // If not using a fixed catchup time,
      // We want to lerp toward the goal at a rate that is
      // proportional to the amount it was from the goal and/or
      // whatever the min rate limit is set to.
      // The amount falls off the same way exponential decay does.
      if (m_fTrueValue > m_fLaggedValue) {
        // Rate is gap / CatchupTime but at least MinRate, then scaled by frame time and clamped at
        // the target. With target 10, lagged 0, CatchupTime 2, MinRate 1 and dt 0.1, the rate is 5
        // and lagged becomes 0.5; at lagged 9.5 the gap term is 0.25, so MinRate 1 gives 9.6. The
        // proportional term alone shrinks with the gap, and MinRate lets the value arrive in
        // finite time.
        double amt = System.Math.Max(System.Math.Abs(m_fTrueValue - m_fLaggedValue) / m_fCatchupTime, m_fMinRate);
        m_fLaggedValue += amt * fDeltaTime;
        m_fLaggedValue = System.Math.Min(m_fLaggedValue, m_fTrueValue);
        return true;
      } else if (m_fTrueValue < m_fLaggedValue) {
        // Mirror of the branch above for a target below the lagged value, clamped with Max instead
        // of Min.
        double amt = System.Math.Max(System.Math.Abs(m_fTrueValue - m_fLaggedValue) / m_fCatchupTime, m_fMinRate);
        m_fLaggedValue -= amt * fDeltaTime;
        m_fLaggedValue = System.Math.Max(m_fLaggedValue, m_fTrueValue);
        return true;
      }
      // Reached only when the two values are equal.
      return false;
    }

    public void SetTrueValueAndFixedCatchupTime(double fTrueValue,
                                                double fTime,
                                                double fDelay                     = 0f,
                                                Util.Math.SinusoidShape eSinusoidShape = Util.Math.SinusoidShape.NONE,
                                                double fExponent                  = 1.0f,
                                                double fParabolicBounceX          = 1.0f,
                                                double fParabolicBounceY          = 1.0f) {
      // A zero time with a positive delay still starts a fixed move, whose speed is then
      // double.MaxValue instead of a division by zero.
      if (fTime > 0 || fDelay > 0) {
        // TrueValue goes through its setter, which clears fixed mode, so the flag must be set
        // after it, and the gap for MinRate is measured to the new target. If a setter later ends
        // fixed mode, free mode keeps this steady rate, which covers the original gap in fTime.
        TrueValue             = fTrueValue;
        m_fMinRate            = (fTime > 0)? System.Math.Abs(m_fLaggedValue - m_fTrueValue) / fTime : float.MaxValue;
        m_fCatchupTime        = float.MaxValue;

        m_bIsFixedTimeMode    = true;
        // Progress runs from 0 to 1, so fTime 0.5 gives speed 2 and the move lasts half a second
        // of frame time after the delay.
        m_fFixedMode_Speed    = (fTime > 0)? 1d / fTime : double.MaxValue;
        // The move starts from the current lagged value, even when a fixed move is already under
        // way.
        m_fFixedMode_InitialValue = m_fLaggedValue;
        m_fFixedMode_Progress = 0;
        m_fFixedMode_Delay    = fDelay;
        m_eFixedMode_SinusoidShape = eSinusoidShape;
        m_fFixedMode_Exponent = fExponent;
        m_fFixedMode_ParabolicBounceX = fParabolicBounceX;
        m_fFixedMode_ParabolicBounceY = fParabolicBounceY;
      } else {
        // With no time and no delay the value snaps, and CatchupTime 0 also makes later free-mode
        // updates snap to any new TrueValue.
        TrueValue             = fTrueValue;
        LaggedValue           = fTrueValue;
        m_fMinRate            = 0;
        m_fCatchupTime        = 0;
        m_bIsFixedTimeMode    = false;
      }
    }
    // This method interpolates from [fMinTime, fMaxTime] in time 
    // for the graph range [0, fMinAmountForMaxTime] on the absolute diff. 
    // For values greater than fMinAmountForMaxTime, duration will be allowed to exceed fMaxTime.
    public void SetTrueValueAndFixedCatchupTime(double fTrueValue, double fMinTime, double fMaxTime, double fMinAmountForMaxTime) {
      // Gaps at or above fMinAmountForMaxTime use fMaxTime. Smaller gaps use the ratio gap /
      // fMinAmountForMaxTime to pick between fMinTime and fMaxTime; for example, gap 5 and
      // threshold 10 give ratio 0.5. A threshold of 0 never divides, since no gap is below it.
      double fAbsDiff = System.Math.Abs(fTrueValue - m_fLaggedValue);
      double fDuration = fMaxTime;
      if (fAbsDiff < fMinAmountForMaxTime) {
        double fAbsDiffRatio = fAbsDiff / fMinAmountForMaxTime;
        fDuration = Util.Math.GetInterpolatedValue(fMinTime, fMaxTime, fAbsDiffRatio, true);
      }
      // Uses the basic overload with no delay, no sinusoid shape and no bounce.
      SetTrueValueAndFixedCatchupTime(fTrueValue, fDuration);
    }

    /// <summary>
    /// Snaps and leaves fixed mode; the stored delay is not reset.
    /// </summary>
    public void CatchUp() { m_fLaggedValue = m_fTrueValue; m_bIsFixedTimeMode = false; }
    /// <summary>
    /// During a fixed move, matching values still count as not caught up while any delay remains.
    /// </summary>
    public bool IsCaughtUp() { return (m_fTrueValue == m_fLaggedValue) && (!m_bIsFixedTimeMode || m_fFixedMode_Delay == 0f); }

    public override string ToString() {
      // Shows the lagged value first, then the target.
      return LaggedValue + " / " + TrueValue;
    }
  }
}
