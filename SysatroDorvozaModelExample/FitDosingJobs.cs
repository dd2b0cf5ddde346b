using System;
using System.IO;
using System.Linq;
using Sysatro.Dorvoza.DosLib;
using Sysatro.Dorvoza.ModFit;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.MwpLib;
using Sysatro.Dorvoza.OutMem;
using Sysatro.Dorvoza.PolExp;
using Sysatro.Dorvoza.XmlLib;

namespace Sysatro.Dorvoza.ModelExample
{
    /// <summary>
    /// Fitting, dosing and model upgrade jobs of the example:
    ///   SysatroDorvozaModelExample.exe fit [FILE]      fit with each algorithm (Models/OneCompFit.xml)
    ///   SysatroDorvozaModelExample.exe nofit [FILE]    a fit without observations (Models/OneCompIV.xml)
    ///   SysatroDorvozaModelExample.exe dose [FILE]     regimen for trough 2 and peak 8 mg/L (Models/OneCompIV.xml)
    ///   SysatroDorvozaModelExample.exe upgrade [FILE]  MwpData.UpgradeModel and Optimizer (Models/Legacy.xml)
    /// </summary>
    public static class FitDosingJobs
    {
        private static string Model(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", name);
        }

        /// <summary>Runs the job named by args[0]; false when it is none of these.</summary>
        public static bool Run(string[] args)
        {
            string file = args.Length > 1 ? args[1] : null;
            switch (args[0])
            {
                case "fit":
                    // the true values are known for the shipped data only
                    if (file == null || Path.GetFullPath(file) == Path.GetFullPath(Model("OneCompFit.xml")))
                        Fit(Model("OneCompFit.xml"), 10, 0.2);
                    else
                        Fit(file);
                    return true;
                case "nofit": FitWithoutObservations(file ?? Model("OneCompIV.xml")); return true;
                case "dose": Dose(file ?? Model("OneCompIV.xml"), 2, 8, out double tr, out double pk); return true;
                case "upgrade": Upgrade(file ?? Model("Legacy.xml")); return true;
            }
            return false;
        }

        /// <summary>
        /// Fits V and k with each algorithm and, where the values the observations were made from
        /// are given, tells in standard errors how far the estimates are from them. Returns the
        /// largest such distance, NaN without those values.
        /// </summary>
        public static double Fit(string file, double vtrue = double.NaN, double ktrue = double.NaN)
        {
            bool known = !double.IsNaN(vtrue);
            Console.WriteLine(Path.GetFileName(file) + ": fit of C01.V and E01.k" + (known ? "; the data come from V = " + vtrue + " L, k = " + ktrue + " /h" : ""));
            Console.WriteLine("method      V [L]             k [1/h]              WSS     AIC     iter  sim" + (known ? "   |dV|/SE |dk|/SE" : ""));
            double worst = 0;
            foreach (FitMethod method in Enum.GetValues(typeof(FitMethod)))
            {
                TWorkModel model = Program.Load(file);
                model.Fitter.Settings.Method = method;
                model.Fit();
                TParameter V = ((TCompartment)model.Objects["C01"]).V, k = ((TElimination)model.Objects["E01"]).k;
                var fmod = model.Fitter.Algo.Fmod;
                double dv = Math.Abs(V.UnitValue - vtrue) / V.UnitSdev, dk = Math.Abs(k.UnitValue - ktrue) / k.UnitSdev;
                worst = Math.Max(worst, Math.Max(dv, dk));
                Console.WriteLine(string.Format("{0,-11} {1,7:0.000} ± {2,-7:0.000} {3,8:0.00000} ± {4,-8:0.00000} {5,7:0.00} {6,7:0.00} {7,4} {8,5}",
                    method, V.UnitValue, V.UnitSdev, k.UnitValue, k.UnitSdev, fmod.WSS, fmod.AIC, model.Fitter.Algo.Iterations, model.Fitter.Algo.Simulations)
                    + (known ? string.Format(" {0,7:0.00} {1,7:0.00}", dv, dk) : ""));
            }
            if (known)
                Console.WriteLine(worst <= 1 ? "all estimates within one standard error of the true values" : string.Format("an estimate is {0:0.00} standard errors off", worst));
            return worst;
        }

        /// <summary>A model without observations: the fit is refused.</summary>
        public static void FitWithoutObservations(string file)
        {
            TWorkModel model = Program.Load(file);
            ((TCompartment)model.Objects["C01"]).V.Fitted = true;
            try
            {
                model.Fit();
                Console.WriteLine(Path.GetFileName(file) + ": fitted (not refused)");
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine(Path.GetFileName(file) + ": fit refused: " + ex.Message);
            }
        }

        /// <summary>
        /// Regimen of the model's injection for a steady-state trough and peak of C01.C; the regimen
        /// is stored in the model, simulated, and its trough and peak over the last dosing interval
        /// are compared with the targets.
        /// </summary>
        public static Regimen Dose(string file, double trough, double peak, out double simTrough, out double simPeak)
        {
            TWorkModel model = Program.Load(file);
            var input = (TInput)model.Objects.Values.First(o => o is TInput);
            var reg = new Regimen(model, input, model.Variables["C01.C"]) { VTmin = trough, VTmax = peak, MTarget = EMTarget.MinMax };
            if (!reg.CalcReg() || !reg.CalcProf())
                throw new InvalidOperationException("no regimen: " + reg.Status);
            Console.WriteLine(string.Format("{0}: regimen ({1}) for trough {2} and peak {3} mg/L: loading dose {4:0.00} mg, then {5:0.00} mg every {6:0.000} h, {7} doses",
                Path.GetFileName(file), reg.Algo, trough, peak, reg.Load, reg.Dose, reg.Tint, reg.Ndos));
            Console.WriteLine(string.Format("profile at steady state: trough {0:0.000}, peak {1:0.000}, average {2:0.000} mg/L", reg.ProfileS.Vmin, reg.ProfileS.Vmax, reg.ProfileS.Vave));

            reg.UpdateModel();
            model.Simulator.Settings.Xend = reg.Ndos * reg.Tint;
            model.Simulator.Settings.Xres = 50 * reg.Ndos;
            MemOutput output = Program.Simulate(model);
            int c = output.ObsVars.FindIndex(v => v.FullName == "C01.C");
            double from = (reg.Ndos - 1) * reg.Tint - 1e-9;
            var last = Enumerable.Range(0, (int)output.Ndat).Where(i => (double)output.Tdata[i, 0] >= from).Select(i => (double)output.Ydata[i, c]).ToArray();
            simTrough = last.Min();
            simPeak = last.Max();
            Console.WriteLine(string.Format("simulated with the regimen, last dosing interval: trough {0:0.000}, peak {1:0.000} mg/L", simTrough, simPeak));
            return reg;
        }

        /// <summary>
        /// Legacy model: its MwpData section is read, the Drug settings move onto the TReference,
        /// and the unused administration and elimination objects are optimized away.
        /// </summary>
        public static TWorkModel Upgrade(string file)
        {
            TWorkModel model = Program.Load(file);
            MwpData data = XmlTools.DeSerialize<MwpData>("<MwpData>" + model.AppXML["MwpData"] + "</MwpData>");
            Console.WriteLine(Path.GetFileName(file) + ": objects " + string.Join(", ", model.Objects.Keys));
            Console.WriteLine("patient " + data.Patient.Num + ": time zone " + data.Patient.TimeZoneID + " (" + data.Patient.TimeZoneCode + "), "
                + data.Patient.DateToUtc(new DateTime(2024, 1, 15, 12, 0, 0)).ToString("HH:mm") + " UTC at 12:00 on 2024-01-15");

            data.UpgradeModel(model);
            var r = model.FindObject<TReference>(data.Drug.Ref, true);
            Console.WriteLine(string.Format("upgraded {0}: LTarget {1}, MTarget {2}, Pmode {3}, Tdur {4}, regimen 1: {5} mg then {6} mg every {7} h, {8} doses over {9} h",
                r.Name, (ELTarget)(int)r.LTarget.Value, (EMTarget)(int)r.MTarget.Value, r.Pmode.Value, r.Tdur.Value,
                r.ILoad[0].UnitValue, r.IDose[0].UnitValue, r.ITint[0].UnitValue, r.INdos[0].UnitValue, r.ITdur[0].UnitValue));

            TWorkModel optimized = new Optimizer(model).Optimize();
            Console.WriteLine("optimized: objects " + string.Join(", ", optimized.Objects.Keys) + "; removed "
                + string.Join(", ", model.Objects.Keys.Except(optimized.Objects.Keys)));
            return optimized;
        }
    }
}
