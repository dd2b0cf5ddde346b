/*
 * A variable whose value can come from its observation list instead of its stored value. It reads
 * either the observation slot chosen by ObservationIndex, or the value at any simulation time via
 * ValueEx. Both interpolate linearly between the two surrounding observations, unless NoInt asks
 * for the earlier one. Both read IntObservations, which starts as the full Observations list.
 * ResetObservations rebuilds it without excluded entries, so it is needed after exclusions change.
 * A negative index or an empty list yields the stored base value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysatro.Dorvoza.MatLib;
using Line = Sysatro.Dorvoza.MatLib.LinearEquation;

namespace Sysatro.Dorvoza.ModLib
{
    public class TIntVariable : TVariable
    {
        #region TIntVariable
        
        public List<TObservation> IntObservations { get; set; }
        
        /// <summary>
        /// Position in IntObservations. -1, the Init default, means use the stored value. 0 and
        /// Count clamp to the first and last observation, and any i between them interpolates
        /// between entries i-1 and i.
        /// </summary>
        public int ObservationIndex { get; set; }
        public bool NoInt { get; set; }

        public override double Value
        {
            get
            {
                if (ObservationIndex < 0) return base.Value;
                if (IntObservations.Count == 0) return base.Value;
                if (ObservationIndex == 0) return IntObservations[0].Value;
                if (ObservationIndex == IntObservations.Count) return IntObservations[IntObservations.Count - 1].Value;
                if (NoInt) return IntObservations[ObservationIndex - 1].Value;
                double tLo = IntObservations[ObservationIndex - 1].Tobs;
                double vLo = IntObservations[ObservationIndex - 1].Value;
                double tHi = IntObservations[ObservationIndex].Tobs;
                double vHi = IntObservations[ObservationIndex].Value;
                // Interpolation is evaluated at the current Tsim of the owning model's system, so
                // Object and its model must be set.
                double tDemo = Object.Model.Sys.Tsim.Value;

                Line line = LinEqu.CalcParms(tLo, vLo, tHi, vHi);
                return line.Y(tDemo);
            }
        }

        /// <summary>
        /// Times at or before the first observation, or at or after the last, are clamped to that
        /// observation's value. Otherwise the first pair whose Tobs values bracket Tsim is used,
        /// which assumes IntObservations is ordered by Tobs.
        /// </summary>
        public double ValueEx(double Tsim)
        {
            if (IntObservations.Count == 0)
            {
                return base.Value;
            }
            if (Tsim <= IntObservations[0].Tobs)
            {
                return IntObservations[0].Value;
            }
            if (Tsim >= IntObservations[IntObservations.Count - 1].Tobs)
            {
                return IntObservations[IntObservations.Count - 1].Value;
            }
            for (int i = 1; i < IntObservations.Count; i++)
            {
                if (Tsim >= IntObservations[i - 1].Tobs && Tsim <= IntObservations[i].Tobs)
                {
                    if (NoInt)
                    {
                        return IntObservations[i - 1].Value;
                    }
                    double Tabs = IntObservations[i - 1].Tobs;
                    double Cabs = IntObservations[i - 1].Value;
                    double Tabsp1 = IntObservations[i].Tobs;
                    double Cabsp1 = IntObservations[i].Value;
                    Line line = LinEqu.CalcParms(Tabs, Cabs, Tabsp1, Cabsp1);
                    return line.Y(Tsim);
                }
            }
            return base.Value;
        }

        #region TVariable

        public override string[] Props
        {
            get
            {
                // NoInt is added to the editable property list only for variables without an
                // external name.
                if (ExtName == "") return MathExt.Concat(base.Props, new string[] { "NoInt" });
                else return base.Props;
            }
        }        

        #endregion

        #endregion

        #region ITVariable

        public TIntVariable() { Init(); }
        public TIntVariable(bool readOnly = false) : base(readOnly) { Init(); }
        public TIntVariable(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { Init(); }
        public TIntVariable(String extname, ExtLocation extloc, bool extfix = true, bool? extint = null) : base(extname, extloc, extfix, extint) { Init(); }
        #endregion
        #region TIntVariable

        private void Init()
        {
            ObservationIndex = -1;
            NoInt = false;
            // This is the very same list object as Observations until ResetObservations replaces
            // it.
            IntObservations = this.Observations;            
        }

        /// <summary>
        /// With clearObservations the source list is emptied first. A non-empty list is copied into
        /// a new list without Exclude entries. An empty one is shared directly, so later additions
        /// reach IntObservations only in that case.
        /// </summary>
        public void ResetObservations(bool clearObservations = false)
        {
            if (clearObservations == true) Observations.Clear();
            if (Observations.Count > 0)
                IntObservations = Observations.Where(obs => obs.Exclude == false).ToList();
            else
                IntObservations = Observations;
        }

        #endregion
    }
}
