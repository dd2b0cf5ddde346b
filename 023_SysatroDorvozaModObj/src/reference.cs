using System;
using System.Collections.Generic;
using System.Linq;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.NumLib;
using Sysatro.Dorvoza.PatLib;
using Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.ModObj
{
    /// <summary>
    /// PKPDsim model tool classes
    /// </summary>
    [Description("Tool class for representing reference values.")]
    public class TReference : TTool
    {

        /// <summary>
        /// Minimum desired target value.
        /// </summary>
        [Description("Minimum target value.")] public TVariable Min = new TVariable(TQuantity.None.DefUnit, 40);
        
        /// <summary>
        /// Maximum desired target value.
        /// </summary>
        [Description("Maximum target value.")] public TVariable Max = new TVariable(TQuantity.None.DefUnit, 60);
        
        /// <summary>
        /// Average desired target value.
        /// </summary>
        [Description("Average target value.")] public TVariable Ave = new TVariable(TQuantity.None.DefUnit, 50);

        /// <summary>
        /// Toxic value.
        /// </summary>
        [Description("Toxic value.")] public TVariable Tox = new TVariable(TQuantity.None.DefUnit, 0);

        /// <summary>
        /// Minimal inhibitory concentration (MIC).
        /// </summary>
        [Description("Minimal inhibitory concentration.")] public TVariable Mic = new TVariable(TQuantity.None.DefUnit, 1);

        /// <summary>
        /// Preferred dosing interval time.
        /// </summary>
        [Description("Preferred dosing interval time.")] public TConstant Tint = new TConstant(TQuantity.Time.DefUnit, 12);

        /// <summary>
        /// Desired infusion time.
        /// </summary>
        [Description("Selected infusion time.")] public TConstant Tdur = new TConstant(TQuantity.Time.DefUnit, 0);

        /// <summary>
        /// Dose normalization for intermittent dosing.
        /// </summary>
        [Description("Dose normalization (intermittent).")] public TOptConstant Inorm = new TOptConstant();
        
        /// <summary>
        /// Dose normalization for continuous dosing.
        /// </summary>
        [Description("Dose normalization (continuous).")] public TOptConstant Cnorm = new TOptConstant();

        /// <summary>
        /// Reference intermittent loading dose.
        /// </summary>
        [Description("Reference loading dose (intermittent).")] public TConstant[] ILoad = new TConstant[4];
        
        /// <summary>
        /// Reference intermittent maintenance dose.
        /// </summary>
        [Description("Reference maintenance dose (intermittent).")] public TConstant[] IDose = new TConstant[4];
        
        /// <summary>
        /// Reference intermittent dosing interval.
        /// </summary>
        [Description("Reference dose interval (intermittent).")] public TConstant[] ITint = new TConstant[4];

        /// <summary>
        /// Reference intermittent dose number.
        /// </summary>
        [Description("Reference dose count.")] public TConstant[] INdos = new TConstant[4];

        /// <summary>
        /// Reference intermittent dose duration.
        /// </summary>
        [Description("Reference dose duration (intermittent).")] public TConstant[] ITdur = new TConstant[4];

        /// <summary>
        /// Reference continuous loading rate.
        /// </summary>
        [Description("Reference loading dose (intermittent).")] public TConstant[] CLoad = new TConstant[4];
        
        /// <summary>
        /// Reference continuous maintenance rate.
        /// </summary>
        [Description("Reference maintenance dose (intermittent).")] public TConstant[] CDose = new TConstant[4];
        
        /// <summary>
        /// Reference continuous dose duration.
        /// </summary>
        [Description("Reference dose duration (continuous).")] public TConstant[] CTdur = new TConstant[4];

        /// <summary>
        /// Loading dose target type
        /// </summary>
        [Description("Loading dose target.")] public TOptConstant LTarget = new TOptConstant();

        /// <summary>
        /// Maintenance dose target type
        /// </summary>
        [Description("Maintenance dose target.")] public TOptConstant MTarget = new TOptConstant();

        /// <summary>
        /// Determines how regimens are calculated
        /// </summary>
        [Description("Reference regimen mode.")] public TOptConstant Pmode = new TOptConstant();

        /// <summary>
        /// Bar chart display
        /// </summary>
        [Description("Bar chart display.")] public TOptConstant ProfAUC = new TOptConstant();
        
        /// <summary>
        /// Table display of exposure
        /// </summary>
        [Description("Table display exposure.")] public TOptConstant ProfAve = new TOptConstant();
        
        /// <summary>
        /// Table display mode
        /// </summary>
        [Description("Table display mode.")] public TOptConstant ProfSS = new TOptConstant();

        /// <summary>
        /// Min profile on screen
        /// </summary>
        [Description("Table display min profile.")] public TOptConstant ProfTmin = new TOptConstant();
        
        /// <summary>
        /// Max profile on screen
        /// </summary>
        [Description("Table display min profile.")] public TOptConstant ProfTmax = new TOptConstant();
        
        /// <summary>
        /// Fixed rate 
        /// </summary>
        [Description("Fixed rate ock.")] public TOptConstant ProfRate = new TOptConstant();

        /// <summary>
        /// True if log scale use
        /// </summary>
        [Description("Use log scale for concentrations.")] public TOptConstant ShowLog = new TOptConstant();

        /// <summary>
        /// Error bars
        /// </summary>
        [Description("Display error.")] public TOptConstant ShowErr = new TOptConstant();

        /// <summary>
        /// Min limit on screen
        /// </summary>
        [Description("Display Min Reference.")] public TOptConstant ShowMin = new TOptConstant();

        /// <summary>
        /// Max limit on screen
        /// </summary>
        [Description("Display Max Reference.")] public TOptConstant ShowMax = new TOptConstant();
        
        /// <summary>
        /// Ave limit on screen
        /// </summary>
        [Description("Display Ave Reference.")] public TOptConstant ShowAve = new TOptConstant();

        /// <summary>
        /// Confidence interval or std. dev for plots
        /// </summary>
        private enum EError { No, SD, CI }

        /// <summary>
        /// Generic no/yes option
        /// </summary>
        private enum ENoYes { No, Yes }

        /// <summary>
        /// Dose profile when targeting something
        /// </summary>
        private enum EPmode { Practical = 0, Reference = 1, Protocol = 2, None = -1 }

        /// <summary>
        /// Class constructor
        /// </summary>
        public TReference()
        {
            //don't need eta's here
            NoCI = true;
            //min and max targets observed by default
            Min.Observed = Max.Observed = true; 
            
            // Min, Max and Mic are drawn in colour 0 and Ave and Tox in 0xFF0000, so the target
            // band stands apart from the average and toxic lines; all five share line style 1.
            Min.Color = Max.Color = Mic.Color = 0;
            Ave.Color = Tox.Color = 0xFF0000;
            Min.Line = Ave.Line = Tox.Line = Max.Line = Mic.Line = 1;

            // Option values 0, 1 and 2 are the stored selection, so their order must stay fixed;
            // the text is only the label shown.
            Inorm.AddOption(0, "dose");
            Inorm.AddOption(1, "dose/kg");
            Inorm.AddOption(2, "dose/m²");

            // Continuous dosing uses the same three normalizations as intermittent dosing, with
            // the same option values.
            Cnorm.AddOption(0, "dose");
            Cnorm.AddOption(1, "dose/kg");
            Cnorm.AddOption(2, "dose/m²");

            // Each option list is built from its enum, so the stored value of a selection is the
            // enum's integer value, such as -1 for EPmode.None.
            AddEnumOptions<ELTarget>(LTarget);
            AddEnumOptions<EMTarget>(MTarget);
            AddEnumOptions<EPmode>(Pmode);
            AddEnumOptions<ENoYes>(ProfAUC);
            AddEnumOptions<ENoYes>(ProfAve);
            AddEnumOptions<ENoYes>(ProfSS);
            AddEnumOptions<ENoYes>(ProfTmax);
            AddEnumOptions<ENoYes>(ProfTmin);
            AddEnumOptions<ENoYes>(ProfRate);
            // ShowMin and ShowMax default to 1 (Yes), so the target band is shown from the start;
            // every other Yes/No option defaults to 0 (No).
            AddEnumOptions<ENoYes>(ShowMin, 1);
            AddEnumOptions<ENoYes>(ShowMax, 1);
            AddEnumOptions<ENoYes>(ShowAve);
            AddEnumOptions<ENoYes>(ShowLog);
            // EError gives 0 = No, 1 = SD and 2 = CI, and the default is 0, so error display
            // starts off.
            AddEnumOptions<EError>(ShowErr);

            // Index 0 to 3 holds up to four reference regimens, and every array is filled here so
            // that no element is ever null. All amounts and times start at 0, and their units are
            // the quantity defaults, not the connected symbol's unit.
            for (int i = 0; i < 4; i++)
            {
                // This array is sized 4 where it is declared; the loop bound must change along
                // with that size.
                ILoad[i] = new TConstant(TQuantity.Amount.DefUnit, 0);
                IDose[i] = new TConstant(TQuantity.Amount.DefUnit, 0);
                ITint[i] = new TConstant(TQuantity.Time.DefUnit, 0);
                INdos[i] = new TConstant(TQuantity.None.DefUnit, 0);
                ITdur[i] = new TConstant(TQuantity.Time.DefUnit, 0);

                CLoad[i] = new TConstant(TQuantity.Amount.DefUnit, 0);
                CDose[i] = new TConstant(TQuantity.Amount.DefUnit, 0);
                CTdur[i] = new TConstant(TQuantity.Time.DefUnit, 0);
            }
        }

        /// <summary>
        /// Sets units (same as main symbol) at time of connect
        /// </summary>
        /// <param name="S"></param>
        private void SetUnits(TSymbol S)
        {
            //same units as symbol this object is connecting to
            if (S != null && S.Unit != null)
            {
                // Each limit gets its own TUnit built from S.Unit, so fixing or changing one
                // limit's unit does not touch the symbol or the other limits.
                Min.Unit = new TUnit(S.Unit);
                Max.Unit = new TUnit(S.Unit);
                Ave.Unit = new TUnit(S.Unit);
                Tox.Unit = new TUnit(S.Unit);
                Mic.Unit = new TUnit(S.Unit);

                //so that it cannot be changed
                Min.Unit.IsFixed = Max.Unit.IsFixed = Ave.Unit.IsFixed = Tox.Unit.IsFixed = Mic.Unit.IsFixed = true;

            }
        }

        /// <summary>
        /// Add enum options to the provided list, skipping duplicated enum values, and set the default value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="opt"></param>
        /// <param name="def"></param>
        private void AddEnumOptions<T>(TOptConstant opt, int def = 0) where T : Enum
        {
            // Remembers the values already added, so that enum members sharing one integer value
            // add only one option, under the first name that Enum.GetValues returns.
            List<int> vals = new List<int>();
            //don't overwrite list
            foreach (T val in Enum.GetValues(typeof(T)).Cast<T>())
            {
                // Convert.ToInt32 supports enums of any underlying type; names come from the type,
                // so renaming an enum member changes the label shown.
                int a = Convert.ToInt32(val); string n = Enum.GetName(typeof(T), val);
                if (!vals.Contains(a))
                {
                    opt.AddOption(a, n); vals.Add(a);
                }
            }
            // The default is set after the options are added; a def that matches no option value
            // is not checked here.
            opt.Value = def;
        }

        /// <summary>
        /// Connects and takes the units of the connected symbol
        /// </summary>
        public override void Connect()
        {
            // base.Connect runs first so that M is bound before its unit is copied; when M or its
            // unit is null, the limits keep their existing units.
            base.Connect();
            SetUnits(M);
        }

    }

    /// <summary>
    /// PKPDsim model tool classes
    /// </summary>
    [Description("Tool class for representing effect reference values.")]
    public class TReferenceE : TReference
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public TReferenceE() { M.ExtName = "E"; }

    }
}
