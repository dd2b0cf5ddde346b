using System.Collections.Generic;

namespace Sysatro.Dorvoza.ModLib
{
    /// <summary>
    /// Physical quantity with its units. Values are stored in the standard unit (factor 1); a
    /// unit's factor converts its values to standard units. Molar units are converted through the
    /// substance's molar weight as well (1 mmol of a substance of 300 g/mol is 300 mg).
    /// </summary>
    public class TQuantity
    {
        /// <summary>Registry of the known quantities by name.</summary>
        public static Dictionary<string, TQuantity> Quantities = new Dictionary<string, TQuantity>();

        public static readonly TQuantity None = Define("None", "No dimension", "-", "-", 1.0);
        public static readonly TQuantity Amount = Define("Amount", "Amount", "mg", "mg", 1.0, "g", 1E3, "µg", 1E-3, "ng", 1E-6,
            "mol*", 1E3, "mmol*", 1.0, "µmol*", 1E-3, "nmol*", 1E-6);
        public static readonly TQuantity Conc = Define("Conc", "Concentration", "mg/L", "mg/L", 1.0, "g/L", 1E3, "mg/dL", 10.0,
            "µg/mL", 1.0, "µg/L", 1E-3, "ng/mL", 1E-3, "mmol/L*", 1.0, "µmol/L*", 1E-3, "nmol/L*", 1E-6);
        public static readonly TQuantity Time = Define("Time", "Time", "h", "h", 1.0, "s", 1 / 3600.0, "min", 1 / 60.0,
            "day", 24.0, "week", 168.0);
        public static readonly TQuantity FRate = Define("FRate", "Fractional rate", "1/h", "1/h", 1.0, "1/min", 60.0, "1/day", 1 / 24.0);
        public static readonly TQuantity Flow = Define("Flow", "Flow", "L/h", "L/h", 1.0, "L/min", 60.0, "L/day", 1 / 24.0,
            "mL/h", 1E-3, "mL/min", 0.06);
        public static readonly TQuantity Fraction = Define("Fraction", "Fraction", "-", "-", 1.0, "%", 0.01);
        public static readonly TQuantity Volume = Define("Volume", "Volume", "L", "L", 1.0, "dL", 0.1, "mL", 1E-3);
        public static readonly TQuantity Rate = Define("Rate", "Amount rate", "mg/h", "mg/h", 1.0, "mg/min", 60.0, "mg/day", 1 / 24.0,
            "µg/h", 1E-3, "µg/min", 0.06, "mmol/h*", 1.0, "µmol/h*", 1E-3, "µmol/min*", 0.06);
        public static readonly TQuantity Weight = Define("Weight", "Weight", "kg", "kg", 1.0, "g", 1E-3);
        public static readonly TQuantity Cost = Define("Cost", "Cost", "EUR", "EUR", 1.0);
        public static readonly TQuantity Price = Define("Price", "Price", "EUR/mg", "EUR/mg", 1.0, "EUR/g", 1E-3, "EUR/µg", 1E3);
        public static readonly TQuantity Age = Define("Age", "Age", "year", "year", 1.0, "month", 1 / 12.0, "week", 7 / 365.25, "day", 1 / 365.25);
        public static readonly TQuantity AgeRate = Define("AgeRate", "Rate per age", "1/year", "1/year", 1.0);
        public static readonly TQuantity Auc = Define("Auc", "Area under the curve", "mg.h/L", "mg.h/L", 1.0, "µg.h/mL", 1.0,
            "ng.h/mL", 1E-3, "mg.min/L", 1 / 60.0, "mmol.h/L*", 1.0, "µmol.h/L*", 1E-3);

        public string Name { get; private set; }
        public string Description { get; private set; }
        public TUnit DefUnit { get; set; }      // unit new symbols of the quantity get
        public TUnit StdUnit { get; set; }      // unit the values are stored in
        public Dictionary<string, TUnit> Units { get; private set; }
        public TQuantity BaseQuantity { get; set; }  // Amount for the quantities that hold an amount of substance

        public TQuantity(string name) : this(name, name) { }

        public TQuantity(string name, string description)
        {
            Name = name;
            Description = description;
            Units = new Dictionary<string, TUnit>();
            BaseQuantity = this;
        }

        /// <summary>
        /// Registers a unit of this quantity; the first one becomes default and standard unit.
        /// </summary>
        public TUnit Add(TUnit unit)
        {
            if (!Units.ContainsKey(unit.Name))
                Units.Add(unit.Name, unit);
            if (DefUnit == null) DefUnit = unit;
            if (StdUnit == null) StdUnit = unit;
            return Units[unit.Name];
        }

        /// <summary>
        /// Registers a quantity by its name, unless one of that name is known.
        /// </summary>
        public static TQuantity Add(TQuantity quantity)
        {
            if (!Quantities.ContainsKey(quantity.Name))
                Quantities.Add(quantity.Name, quantity);
            return Quantities[quantity.Name];
        }

        /// <summary>
        /// Builds a registered quantity from pairs of unit name and factor; a name ending in "*"
        /// is a molar unit.
        /// </summary>
        private static TQuantity Define(string name, string description, string std, params object[] units)
        {
            var q = new TQuantity(name, description);
            for (int i = 0; i < units.Length; i += 2)
            {
                string unit = (string)units[i];
                bool molar = unit.EndsWith("*");
                q.Add(new TUnit(q, molar ? unit.TrimEnd('*') : unit, (double)units[i + 1], molar));
            }
            q.StdUnit = q.DefUnit = q.Units[std];
            if (name == "Conc" || name == "Rate" || name == "Auc")
                q.BaseQuantity = Quantities["Amount"];
            return Add(q);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
