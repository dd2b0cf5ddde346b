/*
 * Base class for covariate tools. Subclasses set CoFactor in CalcNorm and then call this CalcNorm,
 * which combines it with ExFactor; that parameter can be driven by another covariate's CoFactor,
 * so covariates form chains. Final and PreSim both recompute the factor.
 */
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [DescriptionAttribute("Covariate base class.")]
    [SourceAttribute(typeof(ICovariate))]
    [TargetAttribute(typeof(ICovariate), typeof(IMonitor))]
    [NoInstanceAttribute]
    [DirectionAttribute(EDirection.InOut)]
    [MaxInOutAttribute(0, 0)]
    public abstract class XCovariate : BTool, ICovariate
    {
        [DescriptionAttribute("Covariate factor.")]	
        public TVariable CoFactor = new TVariable(TQuantity.None.DefUnit, 1.0, true);

		[DescriptionAttribute("Covariate chaining factor.")]	
        public TParameter ExFactor = new TParameter(TQuantity.None.DefUnit, 1.0, false);

		[DescriptionAttribute("Chaining mode.")]	
        public TOptConstant Chain = new TOptConstant();

        public XCovariate()
        {
            CoFactor.Covar  = true;
            CoFactor.Unit.IsFixed = true;
            ExFactor.Unit.IsFixed = true;

            Chain.AddOption(0, "Multiplication");
            Chain.AddOption(1, "Addition");
        }

        public override void Final()
        {
            // Without a linked covariate, chaining falls back to multiplication, where an ExFactor
            // of 1 leaves the factor unchanged.
            if (ExFactor.CovarSymbol == null)
            {
                Chain.Value = 0;
            }
            ExFactor.Value = 1.0;
            CalcNorm();
            // The computed value becomes the initial value that the subclasses' Connect methods
            // restart from.
            CoFactor.Vini = CoFactor.Value;
        }
        public override void PreSim()
        {
            CalcNorm();
        }
        public override void CalcNorm()
        {
            // Example: a CoFactor of 1.2 with an ExFactor of 0.5 gives 0.6 by multiplication and
            // 1.7 by addition.
            if (Chain.Value == 0.0)
            {
                CoFactor.Value *= ExFactor.Value;
            }
            else
            {
                CoFactor.Value += ExFactor.Value;
            }
        }
    }
}
