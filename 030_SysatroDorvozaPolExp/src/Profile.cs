namespace Sysatro.Dorvoza.PolExp
{
    /// <summary>
    /// Plain field holder with no checks; every member except Tdal and Ttop stays zero until a
    /// calculation fills it.
    /// </summary>
    public class Profile
    {
        public double Tmax; //- //- <summary>Maximun concentration time.</summary>
        public double Tmin; //- //- <summary>Minimum concentration time.</summary>
        public double Ttop; //- //- <summary>Peak time.</summary>
        public double Tdal; //- //- <summary>Trough time.</summary>

        public double Cmax; //- //- <summary>Maximum concentration [mcg/mL].</summary>
        public double  Cmin;
     	public double  Ctop;
      	public double Cdal; //- //- <summary>Trough [mcg/mL].</summary>
        public double  Cdap;
      	public double Cave;

	    public double Auc; //- //- <summary>Area under curve.</summary>  
	    public double pSS; //- //- <summary>Fraction of steady state.</summary>

         /// <summary>
         /// Default trough time is 0 and default peak time is 0.5, in the same time unit as the
         /// rest of the profile.
         /// </summary>
         public Profile(double ttrough = 0, double tpeak = 0.5) 
      {
	         this.Tdal =ttrough;
	         this.Ttop =tpeak;
      }
    }
    //- class Profile

    public enum ELTarget
    {
        AUTO = 0, // Auto select the LTarget according to ERoa route/mode
        MAX = 1, // Done to keep Max below target level
        MIN = 2, // Done to keep Min above target level
        OPTIMAL = 3, // Done to keep curve as much possible between target levels and around the optimal level
        NONE = 10, // No target adjust performed
        // names the dosing classes use
        Vmax = MAX, Max = MAX, IDOSE = MAX, StableMax = MAX, LastPeak = MAX,
        Min = MIN, STORE = MIN,
        BOTH = OPTIMAL, Ave = OPTIMAL, Fixed = OPTIMAL,
        DOSE = NONE, Eval = NONE, RateGuided = NONE,
    }

    public enum EMTarget
    {
        MIN_MAX = 0, // Min/Max target mode
        AVE_AUTO = 1, // Average target mode
        AVE_MIN = 2, // Average target mode (with min target)
        AVE_MAX = 3, // Average target mode (with max target)
        AUC = 4, // AUC target mode        
        AVE_TINT = 4, // progressive Ave target in Depot Release          
        MIN_TINT = 6, // Min target in Depot Release
        MAX_TINT = 7, // Max target in Depot Release
        AVE = 5, // Average target
        NONE = 10, // No target set
        // names the dosing classes use
        MinMax = MIN_MAX, Auto = AVE_AUTO, AveMin = AVE_MIN, Ave = AVE_MIN, AveMax = AVE_MAX, Peak = AVE_MAX,
        AveInt = AVE_TINT, Intermittent = AVE_TINT, MinInt = MIN_TINT, MaxInt = MAX_TINT, Range = AVE,
    }

    /// <summary>
    /// Values are not consecutive and one is negative, so compare against named members rather than
    /// a numeric range.
    /// </summary>
    public enum ERoa
    {
        IN = 1,
        IF = 2,
        EV = 3,
        IFS = -2,
        Recorded = 4, // no targets: CalcReg gives the time scale of the recorded input
        ePOunknown = 0,
        // names the callers use
        IV_BOL = IN, ePObolus = IN, IV_INF = IF, ePOrate = IF, MI_BOL = EV, ePOboral = EV, IV_CONT = IFS,
    }
}
