using System;
using Sysatro.Dorvoza;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
  /// <summary>
  /// Competitive Interaction Model.
  /// </summary>
  [Description("Competitive Interaction Model.")]
  public class TAntagonism : TInteraction
  {
    /// <summary>
    /// Executes before a simulation is started.
    /// </summary>
    public override void Final()
    {
      base.Final();
      // The competitive model has no Hill exponents, so both are fixed at 1 and locked.
      ja.Value = jb.Value = 1;
      ja.ReadOnly = jb.ReadOnly = true;
    }

    /// <summary>
    /// Executes when connection to another object is removed.
    /// </summary>
    /// <param name="obj">Disconnected object.</param>
    public override void Disconnect (TObject obj)
    {
      base.Disconnect(obj);
      // The exponent tied to the removed object becomes editable again.
      if (ja.Object == obj) ja.ReadOnly = false; else if (jb.Object == obj) jb.ReadOnly = false;
    }

    /// <summary>
    /// Executes when a state has been changed
    /// </summary>
    public override void CalcNorm()
    {
      // In the second mode Emaxa and Emaxb are taken as absolute levels and are turned into
      // increments above the shared baseline E0a.
      if (Modea.Value == 0)
        E.Value = CalcE(Emaxa.Value, Emaxb.Value);
      else
        E.Value = CalcE(Emaxa.Value - E0a.Value, Emaxb.Value - E0a.Value);
    }
    
    /// <summary>
    /// Calculate effect.
    /// </summary>
    /// <param name="Emaxa">Maximum effect drug 1.</param>
    /// <param name="Emaxb">Maximum effect drug 2.</param>
    /// <returns>Effect.</returns>
    double CalcE(double Emaxa, double Emaxb)
    {
      // Use model from: Greco WR, Unkelbach HD, Pöch G, Suhnel J, Kundi M and Vogelsang H,
      // Consensus on Concepts and Terminology for Combined-Action Assessment.
      // The Saariselka Agreement Arzneim-Forsch/Drug Res 45 (1995) 869-871
      double da = EC50a.Value * (1 + Cb.Value / EC50b.Value) + Ca.Value;
      // Each drug raises the other's apparent EC50 by the factor (1 + C/EC50). For example, Cb
      // equal to EC50b doubles EC50a.
      double db = EC50b.Value * (1 + Ca.Value / EC50a.Value) + Cb.Value;
      
      return E0a.Value + Emaxa * Ca.Value / da  + Emaxb * Cb.Value / db;
    }
  }
}
