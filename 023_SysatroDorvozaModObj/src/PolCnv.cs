/*
 * Converts a compartment model into a PolyExp with up to four compartments, taking rate constants
 * from the objects linked around a central compartment. GetCentralCompartment picks that
 * compartment by name suffix, and MakePolyExp and Dependencies both walk links outward from it.
 * MakePolyExp returns null for shapes it cannot express. For some shapes it still returns an
 * object but sets isValid to false, so callers must check that flag. MakePolyRoa sets the dosing
 * route on an existing PolyExp, and Dependencies lists the symbols that volume and clearance
 * parameters depend on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.ModObj
{
    public static class PolCnv
    {
        /// <summary>
        /// Tries the suffixes from most to least specific: "C01", "c01", "01", then "1", taking
        /// only non-peripheral compartments. Within one suffix the first match in the Objects
        /// dictionary's enumeration wins. Returns null if nothing matches.
        /// </summary>
        public static TCompartment GetCentralCompartment(TModel model)
        {
            var C01 = model.Objects.Values.FirstOrDefault(obj => obj is TCompartment && !(obj as TCompartment).IsPeripheral && obj.Name.EndsWith("C01")) as TCompartment;
            if (C01 == null)
            {
                C01 = model.Objects.Values.FirstOrDefault(obj => obj is TCompartment && !(obj as TCompartment).IsPeripheral && obj.Name.EndsWith("c01")) as TCompartment;
            }
            if (C01 == null)
            {
                C01 = model.Objects.Values.FirstOrDefault(obj => obj is TCompartment && !(obj as TCompartment).IsPeripheral && obj.Name.EndsWith("01")) as TCompartment;
            }
            if (C01 == null)
            {
                C01 = model.Objects.Values.FirstOrDefault(obj => obj is TCompartment && !(obj as TCompartment).IsPeripheral && obj.Name.EndsWith("1")) as TCompartment;
            }
            return C01;
        }

        /// <summary>
        /// Each topology rejection returns null. The comps list passed in is appended to: the
        /// central compartment first, then each peripheral one.
        /// </summary>
        public static PolyExp MakePolyExp(TModel model, List<TObject> comps = null, TInput input = null)
        {
            // Clears observation indexes on all integration variables and recomputes norms before
            // any values are read.
            model.IntVariables.Values.ToList().ForEach(v => v.ObservationIndex = -1);
            model.CalcNorm();

            if (comps == null)
            {
                comps = new List<TObject>();
            }
            var polySeq = new PolyExp();

            if (input != null)
            {
                polySeq.MWR = input.MWR;
            }
            // Rate sums start at zero because the loops below add to them with +=.
            polySeq.k10 = polySeq.k20 = polySeq.k30 = polySeq.k40 = polySeq.kelm = polySeq.kelr = 0.0;
            polySeq.ka = 0.0;

            var C01 = GetCentralCompartment(model);
            if (C01 == null)
            {
                return null;
            }
            // isValid is set true only after the central compartment is found. Later checks can
            // reset it to false without aborting.
            polySeq.isValid = true;
            comps.Add(C01);
            var b = C01 as TBaselineComp;
            if (b != null) polySeq.Cb = b.Cb.Value;
            polySeq.V1 = C01.V.Value;
            var absInput = input;
            // A non-absorption input is replaced by the model's first absorption object, searched
            // in TAbsorption, TAbsorptionX, TAbsorptionXP order. The null-coalescing chain keeps
            // that priority.
            if (absInput != null && !(absInput is TAbsorption) && !(absInput is TAbsorptionX) && !(absInput is TAbsorptionXP))
            {
                absInput = (model.Objects.Values.FirstOrDefault(obj => obj.TypeOf(typeof(TAbsorption))) as TInput) ??
                (model.Objects.Values.FirstOrDefault(obj => obj.TypeOf(typeof(TAbsorptionX))) as TInput) ??
                (model.Objects.Values.FirstOrDefault(obj => obj.TypeOf(typeof(TAbsorptionXP))) as TInput);
            }
            if (absInput != null)
            {
                if (absInput.TypeOf(typeof(TAbsorptionXP)))
                {
                    return null;
                }

                // Absorption must feed the central compartment directly; otherwise no PolyExp is
                // produced.
                if (absInput.Ay.Object.Name != C01.Name)
                {
                    //input points to 'x'
                    return null;
                }

                polySeq.t0 = absInput["t0"];
                polySeq.ka = absInput["k"];
                // TAbsorptionX stores bioavailability under "Fbio", while the other absorption
                // types use "F".
                polySeq.F = (absInput is TAbsorptionX) ? absInput["Fbio"] : absInput["F"];
            }

            // Every source feeding the central compartment must be a dosing object. Without an
            // input the result is only flagged invalid. With a non-dosing input it is rejected.
            // With a dosing input the link is allowed.
            foreach (var lnk in model.Links.Where(lnk => lnk.target.Name == C01.Name))
            {
                if (!lnk.source.TypeOf(typeof(TInjection), typeof(TInfusion), typeof(TAbsorption), typeof(TAbsorptionX)))
                {
                    if (input == null)
                    {
                        polySeq.isValid = false;
                    }
                    else if (!input.TypeOf(typeof(TInjection), typeof(TInfusion), typeof(TAbsorption), typeof(TAbsorptionX)))
                    {
                        return null;
                    }
                }
            }

            // Only the first explicit elimination leaving the central compartment is considered,
            // and it is dropped when its Mass is zero.
            var eE = model.Links.Where(lnk => lnk.source.Name == C01.Name && lnk.target.TypeOf(typeof(TEliminationEx))).Select(lnk => lnk.target).FirstOrDefault() as TEliminationEx;

            if ((eE != null) && (eE.Mass.Value == 0))
            {
                eE = null;
            }

            // Each object leading out of the central compartment is sorted into elimination,
            // transformation, peripheral or distribution, ignorable, or unsupported. Unsupported
            // objects end the conversion.
            foreach (var lnk in model.Links.Where(lnk => lnk.source.Name == C01.Name))
            {
                var x = lnk.target;
                var name = x.Name;

                if (x.TypeOf(typeof(TElimination),
                    typeof(TEliminationX),
                    typeof(TEliminationXP),
                    typeof(TTransport),
                    typeof(TSink),
                    typeof(TEliminationEx)))
                {
                    //'ELIMINATION
                    if (x.TypeOf(typeof(TEliminationXP)))
                    {
                        // COMAPRTMENT_50_IU/ELIMINATION_EXPLICIT_MICHAELIS_MENTEN
                        polySeq.isValid = false;
                    }
                    // Without an explicit elimination, all eliminations add up. Example: "R1" with
                    // k=0.1 and "M1" with k=0.2 give k10=0.3, kelr=0.1, kelm=0.2.
                    if (eE == null)
                    {
                        double k = 0;
                        if (x.TypeOf(typeof(TElimination),
                            typeof(TEliminationX),
                            typeof(TEliminationXP),
                            typeof(TEliminationEx)))
                        {
                            k = x["k"];
                        }
                        else
                        {
                            //x is TTransport or TSink
                            k = x["kxy"];
                        }
                        polySeq.k10 += k;

                        // The R/non-R split uses the elimination object's name, compared
                        // case-insensitively.
                        if (name.StartsWith("R",StringComparison.InvariantCultureIgnoreCase))
                        {
                            polySeq.kelr += k;
                        }
                        else
                        {
                            polySeq.kelm += k;
                        }
                    }
                    else if (eE == x)
                    {
                        // An active explicit elimination replaces k10 rather than adding to it,
                        // and all of it counts as kelm. Other eliminations are then skipped.
                        polySeq.k10 = eE.k.Value;

                        polySeq.kelm = eE.k.Value;
                        polySeq.kelr = 0.0;
                    }

                }
                else if (x.TypeOf(typeof(TTransformation)))
                {
                    // With no input, a transformation adds its Vmax and marks the result invalid.
                    // With an input it is rejected.
                    if (input == null)
                    {
                        // CONCENTRATION_HYPERBOLICS_SHAPE
                        polySeq.Vmax += x["Vmax"];
                        polySeq.isValid = false;
                    }
                    else
                    {
                        return null;
                    }
                }
                // 'COMPARTMENT, DISTRIBUTION (2,3,4)
                else if (x.TypeOf(true,
                    typeof(TPeripheral),
                    typeof(XPeripheral),
                    typeof(TDistribution),
                    typeof(TLiver)))
                {
                    // {COMPARTMENT, '2', '3', '4',  BILIARY_TRACT_COMPARTMENT, RENAL_CLEARANCE_COMPARTMENT }
                    if (x.TypeOf(typeof(TDistribution)))
                    {
                        // A distribution object is followed to the first object it links to, and
                        // that object's name is used for numbering.
                        var compartment = model.Links.Where(l => l.source.Name == name).FirstOrDefault().target;
                        name = compartment.Name;
                        comps.Add(compartment);
                    }
                    else
                    {
                        comps.Add(x);
                    }

                    // Nc counts each peripheral or distribution branch. A fifth one rejects the
                    // model.
                    polySeq.Nc++;
                    if (polySeq.Nc > 4)
                    {
                        return null;
                    }

                    // The last character of the compartment name picks the slot. Example: "C03"
                    // fills k13 and k31 from the linking object's kxy and kyx. Other endings are
                    // counted but set no rates.
                    var number = name[name.Length - 1];
                    switch (number)
                    {
                        case '2':
                            polySeq.k12 = x["kxy"];
                            polySeq.k21 = x["kyx"];
                            break;
                        case '3':
                            polySeq.k13 = x["kxy"];
                            polySeq.k31 = x["kyx"];
                            break;
                        case '4':
                            polySeq.k14 = x["kxy"];
                            polySeq.k41 = x["kyx"];
                            break;
                    }

                    // Eliminations leaving a peripheral compartment add to k20, k30 or k40 by the
                    // same digit. Dialysis, links, effects and tools are tolerated, and anything
                    // else rejects the model.
                    foreach (var link in model.Links.Where(l => l.source.Name == name))
                    {
                        var target = link.target;
                        if (target.TypeOf(typeof(TElimination),
                            typeof(TEliminationX),
                            typeof(TEliminationXP),
                            typeof(TTransport), typeof(TSink), typeof(THepatic)))
                        {
                            // 'COMPARTMENT+CONSTANT+ELIMINATION, COMPARTMENT+CONSTANT+ELIMINATION, CONCENTRATION_HYPERBOLICS_SHAPE,
                            // 'COMPARTMENT_50_IU+ELIMINATION_EXPLICIT_MICHAELIS_MENTEN, BILIARY_TRACT_COMPARTMENT+ELIMINATION
                            double k = 0;
                            if (target.TypeOf(typeof(TElimination), typeof(TEliminationX), typeof(TEliminationXP), typeof(THepatic)))
                            {
                                k = target["k"];
                            }
                            else
                            {
                                k = target["kxy"];
                            }
                            switch (number)
                            {
                                case '2':
                                    polySeq.k20 += k;
                                    break;
                                case '3':
                                    polySeq.k30 += k;
                                    break;
                                case '4':
                                    polySeq.k40 += k;
                                    break;
                            }

                            // Hepatic elimination out of a peripheral compartment is still added
                            // to the rate above. It then only flags the result invalid when there
                            // is no input, and rejects the model when there is one.
                            if (target.TypeOf(typeof(THepatic)))
                            {
                                //'CONCENTRATION_HYPERBOLICS_SHAPE+CONCENTRATION_EFFECT+LIVER_MODEL_WOODS' 'CONCENTRATION_HYPERBOLICS_SHAPE+LIVER_
                                if (input == null)
                                {
                                    //CONCENTRATION_HYPERBOLICS_SHAPE+CONCENTRATION_EFFECT+LIVER_MODEL_WOODS' 'CONCENTRATION_HYPERBOLICS_SHAPE+LIVER
                                    polySeq.isValid = false;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                        else if (target.TypeOf(true, typeof(TDialysis), typeof(TIPeriDialysis)))
                        {
                            //  'CONCENTRATION_HYPERBOLICS_SHAPE+TIPERI_DIALYSIS'

                        }
                        else if (target.TypeOf(true, typeof(TVirtualLinked), typeof(TLink), typeof(BEffect), typeof(BTool)))
                        {
                            // 'CONCENTRATION_HYPERBOLICS_SHAPE+CONCENTRATION_EFFECT+CONDITION_IF,
                            //'CONCENTRATION_HYPERBOLICS_SHAPE+CONCENTRATION_EFFECT+TRANSFER_EXCRETION,
                            //'CONCENTRATION_HYPERBOLICS_SHAPE+VIRTUAL_LINKED_NUMERIC'
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                // { 'CONCENTRATION_HYPERBOLICS_SHAPE+K_VARIABLE_IMMITIGATION+CONCENTRATION_EFFECT_IF_HEPATIC,  'CONCENTRATION_HYPERBOLICS_SHAPE+TIPERI_DIALYSIS'
                else if (x.TypeOf(true, typeof(TDialysis), typeof(TIPeriDialysis)))
                {
                }
                else if (x.TypeOf(true, typeof(TVirtualLinked), typeof(TLink), typeof(BEffect), typeof(BTool)))
                {

                }
                else
                {
                    // Objects leaving the central compartment that fit none of the branches above
                    // reject the model.
                    return null;
                }
            }

            try
            {
                polySeq.UpdateModel();
                // Vb is cleared whenever a Vmax was collected, after UpdateModel has run.
                if (polySeq.Vmax > 0) polySeq.Vb = 0;

            }
            catch (Exception ex)
            {
                // Any failure while UpdateModel derives the model is reported as null, the same as
                // an unsupported topology.
                return null;
            }


            return polySeq;
        }

        /// <summary>
        /// Sets Roa from the object's type. For absorption it also reloads F, t0 and ka, reading
        /// "Fbio" for TAbsorptionX. An object of any other type leaves Roa as it was.
        /// </summary>
        public static void MakePolyRoa(PolyExp polySeq, TObject obj)
        {
            if (obj.TypeOf(typeof(TInjection)))
            {
                polySeq.Roa = ERoa.ePObolus;
            }
            else if (obj.TypeOf(false, typeof(TInfusion)))
            {
                polySeq.Roa = ERoa.ePOrate;
            }
            else if (obj.TypeOf(false, typeof(TAbsorption)))
            {
                polySeq.Roa = ERoa.ePOboral;
                polySeq.F = obj["F"];
                polySeq.t0 = obj["t0"];
                polySeq.ka = obj["k"];
            }
            else if (obj.TypeOf(false, typeof(TAbsorptionX)))
            {
                polySeq.Roa = ERoa.ePOboral;
                polySeq.F = obj["Fbio"];
                polySeq.t0 = obj["t0"];
                polySeq.ka = obj["k"];
            }



            // LRoa mirrors Roa, except an unknown route is treated as bolus.
            polySeq.LRoa = polySeq.Roa;
            if (polySeq.LRoa == ERoa.ePOunknown)
            {
                polySeq.LRoa = ERoa.ePObolus;
            }

            if (obj is TInput)
            {
                polySeq.MWR = (obj as TInput).MWR;
            }
            // Errors from UpdateModel are ignored here, so the PolyExp keeps whatever state it
            // reached.
            try
            {
                polySeq.UpdateModel();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both outputs stay null when there is no central compartment. Otherwise they are
        /// comma-separated symbol texts, which are empty if nothing is found.
        /// </summary>
        public static void Dependencies(TModel model, out string CLdeps, out string Vdeps)
        {
            CLdeps = null;
            Vdeps = null;
            var allCL = new List<TSymbol>();
            var allV = new List<TSymbol>();

            var C01 = GetCentralCompartment(model);
            if (C01 == null)
            {
                return ;
            }

            // Volume dependencies start with the central V, then add each peripheral's V, or Vy
            // for a distribution object.
            allV.AddRange(C01.V.Dep);
            foreach (var lnk in model.Links.Where(lnk => lnk.source.Name == C01.Name))
            {
                if (lnk.target.TypeOf(true, typeof(TPeripheral),
                    typeof(XPeripheral),
                    typeof(TDistribution),
                    typeof(TLiver)))
                {
                    //'COMPARTMENT, DISTRIBUTION,BILIARY_TRACT_COMPARTMENT,HEPATIC_EXCRETION'
                    TParameter Vp = null;
                    if (lnk.target.TypeOf(true, typeof(TDistribution)))
                    {
                        Vp = lnk.target.Symbols["Vy"] as TParameter;
                    }
                    else
                    {
                        Vp = lnk.target.Symbols["V"] as TParameter;
                    }

                    foreach (var sym in Vp.Dep)
                    {
                        if (!allV.Any(item => item.FullName == sym.FullName))
                        {
                            allV.Add(sym);
                        }
                    }
                }
                else if (lnk.target.TypeOf(typeof(TElimination),
                    typeof(TEliminationX),
                    typeof(TEliminationXP),
                    typeof(TTransport),
                    typeof(TSink),
                    typeof(TEliminationEx)))
                {
                    var CLp = lnk.target.Symbols["CL"] as TParameter;
                    // A read-only CL is replaced by the rate parameter it comes from: kxy for
                    // transport and sink, k for the others.
                    if (CLp.ReadOnly)
                    {
                        if (lnk.target.TypeOf(typeof(TTransport), typeof(TSink)))
                        {
                            CLp = lnk.target.Symbols["kxy"] as TParameter;
                        }
                        else
                        {
                            CLp = lnk.target.Symbols["k"] as TParameter;
                        }
                    }

                    foreach (var sym in CLp.Dep)
                    {
                        // Symbols are kept once each, compared by FullName, in order of first
                        // appearance.
                        if (!allCL.Any(item => item.FullName == sym.FullName))
                        {
                            allCL.Add(sym);
                        }
                    }

                }
            }

            Vdeps = String.Join(", ", allV.Select(item => item.Text));
            CLdeps = String.Join(", ", allCL.Select(item => item.Text));
        }
    }
}
