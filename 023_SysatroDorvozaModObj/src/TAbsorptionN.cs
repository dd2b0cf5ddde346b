/*
 * Extends first-order absorption with a chain of up to 20 transit compartments. A flows into
 * AA[0], each AA[i] passes to the next at k times its amount, and the last one feeds Ay, scaled by
 * MWR; with N = 0, A feeds Ay directly. Connect fixes N, CalcNorm sets the rates and CalcDiff
 * applies them.
 */
using System;
using System.Linq;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj {
  /// <summary>
  /// EV absorption input class (1st-order via a number of transit compartments).
  /// </summary>
  [Description("EV absorption input class (1st-order via a number of transit compartments).")]
  public class TAbsorptionN : TAbsorption {
    private const int Nmax = 20; 
    /// <summary>
    /// Mean absorption time.
    /// </summary>
    [Description("Mean absorption time.")]
    public TParameter MAT = new TParameter(TQuantity.Time.DefUnit,1.0,true);
    /// <summary>
    /// Number of transit compartments.
    /// </summary>
    [Description("Number of transit compartments.")]
    public TConstant Ncomp = new TConstant(TQuantity.None.DefUnit,1.0,false);
    /// <summary>
    /// Amount in extra transit compartment.
    /// </summary>
    [Description("Amount in extra transit compartment.")]
    protected TDifVariable[] AA = new TDifVariable[Nmax];
    /// <summary>
    /// Transit rate from extra transit compartment.
    /// </summary>
    [Description("Transit rate from extra transit compartment.")]
    protected TVariable[] RT = new TVariable[Nmax];
    protected int N = Nmax;


    public TAbsorptionN() {
      Mode.AddOption(3,"Mean Absorption Time (MAT)");
      for (int i=0;i<Nmax;i++) {
        AA[i] = new TDifVariable(TQuantity.Amount.DefUnit,0.0,false);
        RT[i] = new TVariable(TQuantity.Rate.DefUnit,0.0,true);
      }
      Ncomp.MinValue = 0; Ncomp.MaxValue = Nmax;
    }

    public override void Connect() {
      // Ncomp is truncated and clamped to 0..Nmax, so 3.7 gives 3. The symbols from index N to
      // Nmax−1 are then removed from the model.
      N = Math.Min(Math.Max(0,(int)Ncomp.Value),Nmax);
      Model.RemoveSymbol(AA,N,Nmax-1);
      Model.RemoveSymbol(RT,N,Nmax-1);
      base.Connect();
    }

    public override void Final() {
      base.Final();
      Reset();
      ConvertParameters(new TParameter[]{k,th,MAT});
    }

    public override void Reset() {
      MAT.ReadOnly = Mode.Value != 3;
      if (MAT.ReadOnly == false) {
        // Example for mode 3: Ncomp = 3 and MAT = 2 give k = 2 and th ≈ 0.347. base.Reset then
        // leaves both as they are, because neither k nor th is editable in this mode.
        k.Value = (Ncomp.Value + 1)/MAT.Value;
        th.Value = ln2/k.Value;
      } else {
        MAT.Value = (Ncomp.Value + 1)/k.Value;
        }
      base.Reset();
    }

    public override void CalcNorm() {
      R.Value = k.Value*A.Value;
      for (int i=0;i<N;i++) {
        RT[i].Value = k.Value*AA[i].Value;
      }
    }

    public override void CalcDiff() {
      A.Delta -= R.Value;
      if (N == 0) { 
        Ay.Delta += R.Value * MWR;
        return; 
      }
      AA[0].Delta += R.Value;
      if (N > 1) {
        for (int i=0;i<N-1;i++) {
          AA[i].Delta -= RT[i].Value;
          AA[i+1].Delta += RT[i].Value;
        }
      }
      AA[N-1].Delta += -RT[N-1].Value;
      Ay.Delta += RT[N-1].Value * MWR ;
    }
  }
}
