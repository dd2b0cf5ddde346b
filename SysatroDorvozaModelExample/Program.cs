using System;
using System.IO;
using System.Linq;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.OutMem;

namespace Sysatro.Dorvoza.ModelExample
{
    /// <summary>
    /// Console example of the modelling core: loads a model file, simulates it and prints the
    /// concentration curve stored by MemOutput.
    ///   SysatroDorvozaModelExample.exe                 all jobs on the models in Models/
    ///   SysatroDorvozaModelExample.exe simulate FILE   curve of one model
    ///   SysatroDorvozaModelExample.exe roundtrip FILE  save with GetXML, load back, compare
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string models = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models");
            try
            {
                if (args.Length == 2 && args[0] == "simulate")
                    Print(Simulate(Load(args[1])));
                else if (args.Length == 2 && args[0] == "roundtrip")
                    RoundTrip(args[1]);
                else if (args.Length >= 1 && args.Length <= 2 && FitDosingJobs.Run(args))
                    return 0;
                else if (args.Length == 0)
                {
                    OneCompartment(Path.Combine(models, "OneCompIV.xml"));
                    Print(Simulate(Load(Path.Combine(models, "TwoCompInf.xml"))));
                    RoundTrip(Path.Combine(models, "TwoCompInf.xml"));
                    Refuse(Path.Combine(models, "Unresolved.xml"));
                    Refuse(Path.Combine(models, "BrokenLink.xml"));
                }
                else
                {
                    Console.WriteLine("usage: SysatroDorvozaModelExample.exe [simulate|roundtrip FILE]");
                    return 2;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: " + ex.Message);
                return 1;
            }
        }

        /// <summary>Loads and builds a model file; Build refuses a model it cannot connect.</summary>
        public static TWorkModel Load(string file)
        {
            TWorkModel model = TWorkModel.CreateFromXML(file);
            if (model == null)
                throw new FileNotFoundException("Cannot read " + file);
            model.Build();
            model.Simulator.SmartXend();
            return model;
        }

        public static MemOutput Simulate(TWorkModel model)
        {
            var output = new MemOutput(model);
            model.Run();
            return output;
        }

        /// <summary>Time and observed variables of the regular output points (first of each time).</summary>
        public static void Print(MemOutput output)
        {
            Console.WriteLine("time [h]\t" + string.Join("\t", output.ObsVars.Select(v => v.FullName + " [" + v.Unit.Name + "]")));
            foreach (int i in Rows(output))
                Console.WriteLine(string.Format("{0,8:0.###}\t", output.Tdata[i, 0])
                    + string.Join("\t", Enumerable.Range(0, output.ObsVars.Count).Select(j => string.Format("{0:0.00000}", output.Ydata[i, j]))));
        }

        /// <summary>Rows of the normal output points, one for each time.</summary>
        public static int[] Rows(MemOutput output)
        {
            int[] normal = Enumerable.Range(0, (int)output.Ndat).Where(i => (OutType)output.Tdata[i, 1] == OutType.Norm).ToArray();
            return normal.Where((i, n) => n == 0 || (double)output.Tdata[normal[n - 1], 0] != (double)output.Tdata[i, 0]).ToArray();
        }

        /// <summary>
        /// One-compartment IV bolus: the simulated curve against C = D/V·e^(−k·t).
        /// </summary>
        public static void OneCompartment(string file)
        {
            TWorkModel model = Load(file);
            MemOutput output = Simulate(model);
            TEvent dose = model.Objects["Inj"].Events[0];
            double D = dose.Eval, V = ((TCompartment)model.Objects["C01"]).V.Value, k = ((TElimination)model.Objects["E01"]).k.Value;
            int c = output.ObsVars.FindIndex(v => v.FullName == "C01.C");
            Console.WriteLine(Path.GetFileName(file) + ": D = " + D + " mg, V = " + V + " L, k = " + k + " /h");
            Console.WriteLine("time [h]\tC01.C [mg/L]\tD/V*exp(-k*t)");
            double maxerr = 0;
            foreach (int i in Rows(output).Skip(1))
            {
                double t = (double)output.Tdata[i, 0], sim = (double)output.Ydata[i, c], exact = D / V * Math.Exp(-k * t);
                maxerr = Math.Max(maxerr, Math.Abs(sim - exact) / exact);
                Console.WriteLine(string.Format("{0,8:0.###}\t{1:0.00000}\t{2:0.00000}", t, sim, exact));
            }
            Console.WriteLine(string.Format("largest relative difference {0:0.0E+0}", maxerr));
        }

        /// <summary>Saves a model with GetXML, loads it back and compares the two curves.</summary>
        public static void RoundTrip(string file)
        {
            TWorkModel model = Load(file);
            MemOutput first = Simulate(model);
            string saved = Path.Combine(Path.GetTempPath(), "roundtrip_" + Path.GetFileName(file));
            File.WriteAllText(saved, model.GetXML());
            MemOutput second = Simulate(Load(saved));
            double maxdiff = 0;
            for (int i = 0; i < first.Ndat; i++)
                for (int j = 0; j < first.ObsVars.Count; j++)
                    maxdiff = Math.Max(maxdiff, Math.Abs((double)first.Ydata[i, j] - (double)second.Ydata[i, j]));
            Console.WriteLine(string.Format("{0} saved to {1} and loaded back: {2} and {3} points, largest difference {4:0.0E+0}",
                Path.GetFileName(file), saved, first.Ndat, second.Ndat, maxdiff));
        }

        /// <summary>Loads a model that must be refused and shows the exception.</summary>
        public static void Refuse(string file)
        {
            try
            {
                Load(file);
                Console.WriteLine(Path.GetFileName(file) + ": loaded (not refused)");
            }
            catch (ModLibException ex)
            {
                Console.WriteLine(Path.GetFileName(file) + ": refused, " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
