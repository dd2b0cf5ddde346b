/*
 * Switches a covariate factor between 1 and Factor according to an integer State. Before a
 * simulation it checks all XBinary objects in the model, so that within each of ten groups at most
 * one exclusive object is switched on.
 */
using System;
using System.Linq;

using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
	[DescriptionAttribute("Tool class defining a binary covariate.")]	
    public class XBinary : XCovariate
    {
		[DescriptionAttribute("State.")]	
        public TIntVariable State  = new TIntVariable(TQuantity.None.DefUnit, 0, false);

		[DescriptionAttribute("Factor.")]	
        public TParameter   Factor = new TParameter(TQuantity.None.DefUnit, 1.0, false);

		[DescriptionAttribute("Operational Mode.")]	
        public TOptConstant Mode    = new TOptConstant();

		[DescriptionAttribute("Group.")]	
        public TOptConstant Group   = new TOptConstant();

        public XBinary()
        {
            State.NoInt   = true;
            FixedSubstance      = false;

            Mode.AddOption(0, "Inclusive");
            Mode.AddOption(1, "Exclusive");

            // Groups are named G-00 to G-09, and only the exclusivity check in PreSim uses them.
            for (int i = 0; i < 10; i++)
            {
                Group.AddOption(i, "G-" + i.ToString("D2"));
            }
        }

        public override void CalcNorm()
        {
            // Any nonzero state counts as on here, and the result still passes through the base
            // chaining.
            if (State.Value == 0.0)
            {
                CoFactor.Value  = 1.0;
            }
            else
            {
                CoFactor.Value  = Factor.Value;
            }
            base.CalcNorm();
        }
        public override void PreSim()
        {
            base.PreSim();
            // Only objects in Exclusive mode whose State is exactly 1 take part; inclusive objects
            // may be on together.
            var binary_objects = Model.Objects.Values.Where(obj => obj is XBinary && (obj as XBinary).Mode.Value == 1.0 && (obj as XBinary).State.Value == 1.0).Select(obj => obj as XBinary).ToList();

            foreach (var bin in binary_objects)
            {
                // Example: two exclusive objects in G-03 that are both on give a count of 2 and
                // abort the simulation with an exception naming the group.
                if (binary_objects.Where(b => b.Group.Value == bin.Group.Value).Count() > 1)
                {
                    throw new Exception(string.Format("More than one exclusive ON state in XBinary group [{0}]", bin.Group.Option));
                }
            }
        }
    }
}
