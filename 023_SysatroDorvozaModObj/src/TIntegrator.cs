using System;
using System.Linq;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;
using Sysatro.Dorvoza.PatLib;

namespace Sysatro.Dorvoza.ModObj
{
    /// <summary>
    /// Tool class for integrating and time averaging a monitored variable.
    /// </summary>
    [Description("Tool class for integrating and time averaging a monitored variable.")]
    public class TIntegrator : TTool
    {
        /// <summary>
        /// Average value.
        /// </summary>
        [Description("Average value.")]
        public TVariable AVE = new TVariable(true);

        /// <summary>
        /// Average value (cumulative).
        /// </summary>
        [Description("Average value (cumulative).")]
        public TVariable AVEC = new TVariable(true);

        /// <summary>
        /// Average value (calculated after interval).
        /// </summary>
        [Description("Average value (calculated after interval).")]
        public TVariable AVEIN = new TVariable(true);

        /// <summary>
        /// Area Under the Curve.
        /// </summary>
        [Description("Area Under the Curve.")]
        public TDifVariable AUC = new TDifVariable();

        /// <summary>
        /// Area Under the Curve (cumulative).
        /// </summary>
        [Description("Area Under the Curve (cumulative).")]
        public TDifVariable AUCC = new TDifVariable(true);

        /// <summary>
        /// Current time of integration.
        /// </summary>
        [Description("Current time of integration.")]
        public TDifVariable Tin = new TDifVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// Time above MIC.
        /// </summary>
        [Description("Time above MIC.")]
        public TDifVariable Tmic = new TDifVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// Cumulative time above MIC.
        /// </summary>
        [Description("Cumulative time above MIC.")]
        public TDifVariable TmicC = new TDifVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// Relative time above MIC.
        /// </summary>
        [Description("Relative time above MIC.")]
        public TVariable TmicR = new TVariable(TQuantity.Fraction.Units["%"], 0, true);

        /// <summary>
        /// Minimal inhibitory concentration.
        /// </summary>
        [Description("Minimal inhibitory concentration.")]
        public TConstant Mic = new TConstant(TQuantity.None.DefUnit, 1, false);

        /// <summary>
        /// Area Under the Curve (calculated after interval).
        /// </summary>
        [Description("Area Under the Curve (calculated after interval).")]
        public TVariable AUCIN = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (normalized to 6 hours).
        /// </summary>
        [Description("Area Under the Curve (normalized to 6 hours).")]
        public TVariable AUC6 = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (normalized to 8 hours).
        /// </summary>
        [Description("Area Under the Curve (normalized to 8 hours).")]
        public TVariable AUC8 = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (normalized to 12 hours).
        /// </summary>
        [Description("Area Under the Curve (normalized to 12 hours).")]
        public TVariable AUC12 = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (normalized to 24 hours).
        /// </summary>
        [Description("Area Under the Curve (normalized to 24 hours).")]
        public TVariable AUC24 = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (normalized to 48 hours).
        /// </summary>
        [Description("Area Under the Curve (normalized to 48 hours).")]
        public TVariable AUC48 = new TVariable(true);

        /// <summary>
        /// AUC6/MIC ratio.
        /// </summary>
        [Description("AUC6/MIC ratio.")]
        public TVariable AUC6MIC = new TVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// AUC8/MIC ratio.
        /// </summary>
        [Description("AUC8/MIC ratio.")]
        public TVariable AUC8MIC = new TVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// AUC12/MIC ratio.
        /// </summary>
        [Description("AUC12/MIC ratio.")]
        public TVariable AUC12MIC = new TVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// AUC24/MIC ratio.
        /// </summary>
        [Description("AUC24/MIC ratio.")]
        public TVariable AUC24MIC = new TVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// AUC48/MIC ratio.
        /// </summary>
        [Description("AUC48/MIC ratio.")]
        public TVariable AUC48MIC = new TVariable(TQuantity.Time.DefUnit, 0, true);

        /// <summary>
        /// Auc time unit.
        /// </summary>
        [Description("Auc time unit.")]
        public TOptConstant Unit = new TOptConstant();

        /// <summary>
        /// Zero dose control.
        /// </summary>
        [Description("Zero dose control.")]
        public TOptConstant Zdos = new TOptConstant();

        /// <summary>
        /// Area Under the Curve (average normalized to 24 hours).
        /// </summary>
        [Description("Area Under the Curve (average normalized to 24 hours).")]
        public TVariable AUC24ave = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (normalized to t hours).
        /// </summary>
        [Description("Area Under the Curve (normalized to t hours).")]
        public TVariable AUCt = new TVariable(true);

        /// <summary>
        /// Area Under the Curve (0 to t hours).
        /// </summary>
        [Description("Area Under the Curve (0 to t hours).")]
        public TVariable AUC0_t = new TVariable(true);

        /// <summary>
        /// AUC end time for AUC0_t 
        /// </summary>
        [Description("AUC end time for AUC0_t")]
        public TConstant Tauc = new TConstant(TQuantity.Time.DefUnit, 24, false);

        /// <summary>
        /// Counts only dose intervals with a positive integration time. It divides auc24_sum to
        /// give the AUC24 average.
        /// </summary>
        private int idos;                                          // dos number during sim
        /// <summary>
        /// Running total of AUC24 over the counted intervals. PreSim resets it together with idos
        /// so the average restarts each simulation.
        /// </summary>
        private double auc24_sum;                                  // sum of AUC24 for ave normalized to 24h
        /// <summary>
        /// Holds the AUC reached while Tin was still within Tauc. It stops growing once Tin passes
        /// Tauc, so it keeps the area from 0 to Tauc.
        /// </summary>
        private double auc0_t;                                     // AUC0_t during sim
        /// <summary>
        /// When set, CalcDiff and CalcNorm skip all integration. It is worked out again at every
        /// pre-dose event, so a later non-zero dose resumes integration.
        /// </summary>
        private bool stop;                                         // stop switch

        /// <summary>
        /// Initializes a new instance of the <see cref="TIntegrator"/> class. 
        /// </summary> 
        public TIntegrator()
        {
            // set the option constants
            Zdos.AddOption(0, "No");
            // With "Yes", a dose event whose Eval is 0 stops integration until the next dose
            // event.
            Zdos.AddOption(1, "Yes");

            // The option values must match the cases in the SetUnits switch, which picks the AUC
            // time unit by this number.
            Unit.AddOption(0, "hours (h)");
            Unit.AddOption(1, "minutes (min)");
            Unit.AddOption(2, "days (day)");
            Unit.AddOption(3, "weeks (week)");

            // variables don't use error messages
            AUC.NoErr = true;
            // Only the two AUC variables have error messages turned off.
            AUCC.NoErr = true;
        }

        /// <summary>
        /// Initialize the object.
        /// </summary>
        public override void Init()
        {
            // if the event object is empty
            if (EventObject == null)
                // set to the system object
                EventObject = Model.Sys;
        }

        /// <summary>
        /// Resolve symbol references.
        /// </summary>
        public override void Connect()
        {
            // call inherited
            base.Connect();

            // Set units
            SetUnits(M);

            // try to find a reference object
            TReference Ref = Model.Objects.Values.FirstOrDefault(obj => (obj is TReference) && (obj as TReference).M.FullName == M.FullName) as TReference;

            // if found
            if (Ref != null)
                // reference the MIC
                Mic.Value = Ref.Mic.Value;
        }

        /// <summary>
        /// Initialize before simulation.
        /// </summary>
        public override void PreSim()
        {
            // reinit
            idos = 0;
            // Both must be reset together, or AUC24ave would mix sums and counts from different
            // runs.
            auc24_sum = 0;
        }

        /// <summary>
        /// Event callback.
        /// </summary>
        /// <param name="pre">True for pre-event, false for post-event.</param>
        /// <param name="evt">Event object.</param>
        public override void Event(bool pre, TEvent evt)
        {
            // if the switch is on and the event is pre-dose or in-dose
            if (pre && (evt.Type == EventType.PRE_DOS || evt.Type == EventType.IN_DOS))
            {
                // if integrating
                if (!stop)
                {
                    // if time > 0
                    if (Tin.Value > 0)
                    {
                        // calc once
                        double tratio = 1.0 / Tin.Value;

                        // calc as a function of elapsed time in hours
                        AUCIN.Value = AUC.Value;
                        // tratio is 1/Tin, so AUC is rescaled from the elapsed interval to a fixed
                        // length. For example, AUC 30 over Tin 10 gives AUC6 = 18 and AUC8 = 24.
                        AUC6.Value = AUC.Value * 6 * tratio;
                        AUC8.Value = AUC.Value * 8 * tratio;
                        // The 12, 24 and 48 values double the 6-unit value step by step, so they
                        // depend on AUC6 being set first. With AUC6 = 18 they are 36, 72 and 144.
                        AUC12.Value = AUC6.Value + AUC6.Value;
                        AUC24.Value = AUC12.Value + AUC12.Value;
                        AUC48.Value = AUC24.Value + AUC24.Value;
                        // This is the fraction of the interval spent at or above MIC. For example,
                        // Tmic 3 over Tin 12 gives 0.25.
                        TmicR.Value = Tmic.Value * tratio;
                        // This is the mean level over the interval, i.e. area divided by elapsed
                        // time.
                        AVEIN.Value = AUC.Value * tratio;
                        auc24_sum += AUC24.Value;
                        // The pre-increment counts this interval before dividing. For example,
                        // AUC24 values of 72 and 48 give sum 120 over 2 intervals, so the average
                        // is 60.
                        AUC24ave.Value = auc24_sum / ++idos;
                        // Area rescaled to a Tauc-long interval. It is used as AUC0_t when the
                        // interval was shorter than Tauc.
                        AUCt.Value = AUC.Value * Tauc.Value * tratio;

                        // set AUC0_t value
                        if (Tauc.Value <= Tin.Value)
                            AUC0_t.Value = auc0_t;
                        else
                            AUC0_t.Value = AUCt.Value;
                    }

                    // if mic not 0
                    if (Mic.Value > 0)
                    {
                        // calc as a function of MIC
                        double mratio = 1.0 / Mic.Value;

                        // When Tin was 0 at this event, AUC6 and AUC8 still hold their last
                        // values, so these ratios repeat the previous interval's results.
                        AUC6MIC.Value = AUC6.Value * mratio;
                        AUC8MIC.Value = AUC8.Value * mratio;
                        // Doubled the same way as the AUC values above, so AUC6MIC must be set
                        // first.
                        AUC12MIC.Value = AUC6MIC.Value + AUC6MIC.Value;
                        AUC24MIC.Value = AUC12MIC.Value + AUC12MIC.Value;
                        AUC48MIC.Value = AUC24MIC.Value + AUC24MIC.Value;
                    }
                }
                else
                {
                    // clear all
                    AUCIN.Value = 0;
                    // While stopped, every per-dose result is zeroed so no values from before the
                    // stop remain visible.
                    AUC6.Value = 0;
                    AUC8.Value = 0;
                    AUC12.Value = 0;
                    AUC24.Value = 0;
                    AUC48.Value = 0;
                    AUC6MIC.Value = 0;
                    AUC8MIC.Value = 0;
                    AUC12MIC.Value = 0;
                    AUC24MIC.Value = 0;
                    AUC48MIC.Value = 0;
                    TmicR.Value = 0;
                    AVEIN.Value = 0;
                    AUC24ave.Value = 0;
                    AUCt.Value = 0;
                    AUC0_t.Value = 0;
                }

                // clear for next time
                Tin.Value = 0;
                // The interval accumulators are cleared only after the results above have been
                // computed from them. Clearing earlier would make every result zero.
                AUC.Value = 0;
                Tmic.Value = 0;
                // Restarts the 0-to-Tauc capture for the next interval.
                auc0_t = 0;

                // stop switch
                stop = Zdos.Value == 1 && evt.Eval == 0;
            }
        }

        /// <summary>
        /// Calculate normal difference contribution.
        /// </summary>
        public override void CalcNorm()
        {
            // if integrating
            if (!stop)
            {
                // calc average
                if (Tin.Value > 0)
                    AVE.Value = AUC.Value / Tin.Value;
                else
                    AVE.Value = M.Value;

                // calc cumulative average
                if (Sys.Tsim.Value > 0)
                    AVEC.Value = AUCC.Value / Sys.Tsim.Value;
                else
                    AVEC.Value = M.Value;

                // calc AUC0_t
                if (Tin.Value <= Tauc.Value)
                    auc0_t = AUC.Value;
            }
        }

        /// <summary>
        /// Calculate renovar difference contribution.
        /// </summary>
        public override void CalcDiff()
        {
            // if integrating
            if (!stop)
            {
                // update Tin
                Tin.Delta = 1.0;

                // add to AUC
                AUC.Delta = M.Value;
                // AUCC is never cleared at dose events, so it keeps the whole-simulation area that
                // AVEC divides by Tsim.
                AUCC.Delta = M.Value;

                // if below MIC
                if (M.Value < Mic.Value)
                    // no mictime
                    Tmic.Delta = TmicC.Delta = 0;
                else
                    // update mictime
                    Tmic.Delta = TmicC.Delta = 1.0;
            }
        }

        /// <summary>
        /// Builds the AUC unit from the monitored symbol's unit and the chosen time option. All
        /// derived variables then copy it. Nothing changes when the symbol or its unit is null.
        /// </summary>
        private void SetUnits(TSymbol S)
        {
            // if valid unit
            if (S != null && S.Unit != null)
            {
                // set units for integrator
                switch ((int)Unit.Value)
                {
                    // The factor is scaled by the time unit relative to hours, and the name gets a
                    // time suffix.
                    case 0:
                        AUC.Unit = new TUnit(TQuantity.Auc, S.Unit.Name + ".h", S.Unit.Factor, S.Unit.IsMolar);
                        break;
                    case 1:
                        // A concentration factor of 1 becomes 1/60 here.
                        AUC.Unit = new TUnit(TQuantity.Auc, S.Unit.Name + ".min", S.Unit.Factor / 60.0, S.Unit.IsMolar);
                        break;
                    case 2:
                        // A concentration factor of 1 becomes 24 here.
                        AUC.Unit = new TUnit(TQuantity.Auc, S.Unit.Name + ".day", S.Unit.Factor * 24.0, S.Unit.IsMolar);
                        break;
                    case 3:
                        // A concentration factor of 1 becomes 168 here. If the option value
                        // matches no case, AUC keeps its previous unit but is still fixed below.
                        AUC.Unit = new TUnit(TQuantity.Auc, S.Unit.Name + ".week", S.Unit.Factor * 24.0 * 7.0, S.Unit.IsMolar);
                        break;
                }

                // fix the unit
                AUC.Unit.IsFixed = true;

                // use variable unit
                AVE.Unit = new TUnit(S.Unit);
                // Each variable gets its own TUnit instance so it can be fixed on its own.
                AVEC.Unit = new TUnit(AVE.Unit);
                AVEIN.Unit = new TUnit(AVE.Unit);
                // These copy AUC.Unit, so they must come after the switch has set it.
                AUCC.Unit = new TUnit(AUC.Unit);
                AUCIN.Unit = new TUnit(AUC.Unit);
                AUC6.Unit = new TUnit(AUC.Unit);
                AUC8.Unit = new TUnit(AUC.Unit);
                AUC12.Unit = new TUnit(AUC.Unit);
                AUC24.Unit = new TUnit(AUC.Unit);
                AUC48.Unit = new TUnit(AUC.Unit);
                // MIC is kept in the same unit as the monitored variable, so comparing M with Mic
                // and dividing by Mic both stay consistent.
                Mic.Unit = new TUnit(S.Unit);
                AUC24ave.Unit = new TUnit(AUC.Unit);
                AUC0_t.Unit = new TUnit(AUC.Unit);

                // fix the units
                AVE.Unit.IsFixed = true;
                AVEC.Unit.IsFixed = true;
                AVEIN.Unit.IsFixed = true;
                AUCC.Unit.IsFixed = true;
                AUCIN.Unit.IsFixed = true;
                AUC6.Unit.IsFixed = true;
                AUC8.Unit.IsFixed = true;
                AUC12.Unit.IsFixed = true;
                AUC24.Unit.IsFixed = true;
                AUC48.Unit.IsFixed = true;
                Mic.Unit.IsFixed = true;
                AUC24ave.Unit.IsFixed = true;
                AUC0_t.Unit.IsFixed = true;
            }
        }

    }
}
