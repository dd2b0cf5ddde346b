/*
 * Base symbol that stores its values in standard units and converts them to and from the current
 * display unit. The conversion divides or multiplies by the unit factor, and also by the substance
 * molecular weight for molar units when the owning object has a substance. When ExtSymbol is set,
 * conversions use that symbol's unit and object instead. Setting Quantity or Unit keeps the two
 * consistent. Props lists the property names offered for editing, and subclasses extend it.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Sysatro.Dorvoza.ModLib
{
    public class TSymbol
    {
        #region TSymbol

        /// <summary>
        /// Backing field for LogDist; the setter forces it false while Value is negative.
        /// </summary>
        bool logDist;
        private TQuantity quantity;
        private TUnit unit;

        /// <summary>
        /// Virtual so derived variables can compute the value on read instead of returning the
        /// stored one.
        /// </summary>
        public virtual double Value { get; set; } // Value in standard units
        public double PopValue { get; set; } // Population Value in standard units
        public double MinValue { get; set; } // Min in standard Unit
        public double MaxValue { get; set; } // Max in standard Unit
        public double Vini { get; set; } // Initial Value in standard Unit
        public double Vdef { get; set; } // Default Value in standard Unit
        public double Vbak { get; set; } // Backup Value in standard Unit
        public TObject Object { get; set; }
        public TSystem Sys { get; set; }
        public String Name { get; set; } // Field Name
        public String Alias { get; set; } // Alias Name
        public String Label { get; set; } // Short label
        public String CastName { get; set; }
        public String ExtName { get; set; } // External Interface Name
        public ExtLocation ExtLoc { get; set; }
        public bool? ExtInt { get; set; }
        public bool ExtFix { get; set; }
        /// <summary>
        /// When set, UsrUnitValue and StdUnitValue convert with this symbol's unit and substance
        /// rather than the owner's.
        /// </summary>
        public TSymbol ExtSymbol { get; set; } // TSymbol equivalent of the ExtName
        public System.Reflection.FieldInfo Field { get; set; }
        public int Axis { get; set; } // Graph Axis 0 left, 1 right
        public int Color { get; set; } // Graph Axis color
        public int Line { get; set; } // Graph Axis line type 0 (solid)
        public object Tag { get; set; }

        public string Description { get; set; } // Description
        public virtual bool ReadOnly { get; set; } // read only property

        public String UnitFormat { get; set; }	// preferable number of digits

        public bool Hidden { get; set; } // hidden on result view

        /// <summary>
        /// Uses Alias when non-empty, else FullName, and rounds the population value to two
        /// decimals, so 1.234 becomes 1.23.
        /// </summary>
        public string Text
        {
            get
            {
                // Concentration: 1.2 ng/mL
                string Suffix = String.Format(": {0} [{1}]", Math.Round(UnitPopValue, 2), Unit.Name);
                return ((string.IsNullOrEmpty(Alias) ? FullName : Alias) + Suffix);
            }
        }

        public string Info
        {
            get
            {
                string output = Description.Trim(new[] { ' ', '.' });
                if (Label.Contains("#"))
                {
                    output = Label.Split(new[] { '#' }, 2)[1];
                    if (output.Contains("@DESC"))
                        output = output.Replace("@DESC", Description.Trim(new[] { ' ', '.' }));
                    if (output.Contains("@SUBS"))
                    {
                        if (Object != null && Object.Substance != null)
                            output = output.Replace("@SUBS", Object.Substance.Name.Trim(new[] { ' ', '.' }));
                        else
                            output = output.Replace("@SUBS", "");
                    }
                    if (output.Contains("@NOTE"))
                    {
                        if (Object != null && Object.Notes != null)
                        {
                            // Only the first line of Notes, split on Environment.NewLine, is used.
                            string firstNote = Object.Notes.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0];
                            output = output.Replace("@NOTE", firstNote.Trim().Trim(new[] { ' ', '.' }));
                        }
                        else
                            output = output.Replace("@NOTE", "");
                    }
                }
                return output;
            }
        }

        /// <summary>
        /// Layout for ToString; the placeholders are full name, unit value, unit name, standard
        /// value, standard unit name, quantity name and type name.
        /// </summary>
        protected string fmt = "Name      = {0}  \n" +
            "UnitValue = {1} {2}  \n" +
            "Value     = {3} {4}  \n" +
            "Quant     = {5}  \n" +
            "Type      = {6}  \n";
        public bool LogDist
        {
            get { return logDist; }        // is log distributed
            // Setting LogDist to true is ignored while Value is below zero.
            set { logDist = value; if (Value < 0) logDist = false; }
        }

        /// <summary>
        /// The setter clamps negative input to 0 for log-distributed symbols, converts it to
        /// standard units, and stores it as both Value and Vini. For example, a unit factor of
        /// 0.001 turns 5 into 0.005.
        /// </summary>
        public virtual double UnitValue
        {
            get { return UsrUnitValue(this, Value); }
            set
            {
                if (LogDist && value < 0) value = 0;
                double val = StdUnitValue(this, value);
                Value = val;
                Vini = val;
            }
        }

        public double UnitPopValue
        {
            get { return UsrUnitValue(this, PopValue); }
            set
            {
                // Same clamp as UnitValue, but Vini is left untouched.
                if (LogDist && value < 0) value = 0;
                PopValue = StdUnitValue(this, value);
            }
        }

        public virtual double MolValue
        {
            // Converts only for quantities based on Amount with a known substance; otherwise the
            // value passes through.
            get { return MolarValue(this, Value, true); }
            set { Value = MolarValue(this, value, false); }
        }

        public virtual double MolPopValue
        {
            get { return MolarValue(this, PopValue, true); }
            set { PopValue = MolarValue(this, value, false); }
        }

        public double UnitVdef
        {
            get { return UsrUnitValue(this, Vdef); }
            set { Vdef = StdUnitValue(this, value); }
        }

        public double UnitVbak
        {
            get { return UsrUnitValue(this, Vbak); }
            set { Vbak = StdUnitValue(this, value); }
        }

        public double UnitMinValue
        {
            get { return UsrUnitValue(this, MinValue); }
            set { MinValue = StdUnitValue(this, value); }
        }

        public double UnitMaxValue
        {
            get { return UsrUnitValue(this, MaxValue); }
            set { MaxValue = StdUnitValue(this, value); }
        }

        public String FullName
        {
            // Object.Name + "." + Name, or just Name when there is no object or it has no name.
            get { return Object == null || Object.Name == null || Object.Name == "" ? Name : Object.Name + "." + Name; }
        }

        public TQuantity Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                // Keeps the current unit only if the new quantity has a unit with the same name;
                // otherwise it switches to the quantity's default unit.
                if (unit == null || !quantity.Units.ContainsKey(unit.Name))
                    unit = value.DefUnit;
            }
        }

        public virtual TUnit Unit
        {
            get { return unit; }
            set
            {
                // A null unit is replaced by a copy of the None quantity's default unit, and the
                // quantity always follows the unit.
                if (value != null) unit = value;
                else unit = new TUnit(TQuantity.None.DefUnit);
                quantity = unit.Quantity;
            }
        }

        public TUnit StdUnit
        {
                get { return quantity.StdUnit; }
        }

        public virtual TUnit PopUnit { get { return unit; } }

        public virtual TUnit PopStdUnit
        {
            get { return quantity.StdUnit; }
        }

        public virtual string[] Props
        {
            // Symbols with an external name expose only ExtName; others expose unit, values, graph
            // settings, alias and label.
            get { return (ExtName == "") ? new String[] { "Unit", "UnitPopValue", "UnitValue", "Axis", "Color", "Line", "Alias", "Label" } : new String[] { "ExtName" }; }
        }

        #endregion

        #region ITSymbol

        public TSymbol()
        {
            var attr = GetType().GetCustomAttributes(true);
            Vini = Vdef = Vbak = 0.0;
            Name = ""; Alias = ""; Label = ""; ExtName = ""; ExtSymbol = null;
            // Quantity is set before Unit, since the Unit setter then overrides the quantity from
            // the unit itself.
            Object = null; Sys = null; Quantity = TQuantity.None;
            Unit = new TUnit(TQuantity.None.DefUnit);
            Field = null;
            Axis = 0; Color = 0xFFFFFF; Line = 0; ReadOnly = false; logDist = true;
            MinValue = 0; MaxValue = 1e20; Description = ""; UnitFormat = "0";
        }
        public TSymbol(bool readOnly = false)
            : this() { ReadOnly = readOnly; }
        public TSymbol(TUnit unit, double value, bool readOnly = false)
            : this()
        {
            // Quantity comes first because its setter may swap the unit; the copied unit is then
            // written to the field directly. The value is converted once and seeds Value, Vini,
            // Vdef and PopValue alike.
            Quantity = unit.Quantity;
            this.unit = new TUnit(unit);
            double val = StdUnitValue(this, value);
            Value = val;
            Vini = val;
            Vdef = val;
            PopValue = val;
            ReadOnly = readOnly;
        }
        /// <summary>
        /// Does not chain to the parameterless constructor, so only the four external fields are
        /// set here.
        /// </summary>
        public TSymbol(String extname, ExtLocation extloc, bool extfix = true, bool? extint = null) { ExtName = extname; ExtLoc = extloc; ExtFix = extfix; ExtInt = extint; }

        public override String ToString()
        {
            return string.Format(fmt, FullName, UnitValue, Unit.Name,
                            Value, Quantity.StdUnit.Name, Quantity.Name, GetType().Name);
        }

        public static double UsrUnitValue(TSymbol symbol)
        {
            return UsrUnitValue(symbol, symbol.Value);
        }

        /// <summary>
        /// Divides by the molecular weight for a molar unit with a substance, then by the unit
        /// factor. For example, factor 0.001 turns a standard 0.005 into 5.
        /// </summary>
        public static double UsrUnitValue(TSymbol symbol, double value)
        {
            if (symbol.ExtSymbol != null) symbol = symbol.ExtSymbol;
            // check if symbol specifies molar unit AND if substance is defined
            if (symbol.Unit.IsMolar && symbol.Object != null && symbol.Object.Substance != null)
                return value / symbol.Object.Substance.MolWeight / symbol.Unit.Factor;
            else
                return value / symbol.Unit.Factor;
        }

        public static double StdUnitValue(TSymbol symbol)
        {
            return StdUnitValue(symbol, symbol.Value);
        }

        /// <summary>
        /// Inverse of UsrUnitValue, multiplying by the same molecular weight and factor.
        /// </summary>
        public static double StdUnitValue(TSymbol symbol, double value)
        {
            if (symbol.ExtSymbol != null) symbol = symbol.ExtSymbol;
            // check if symbol specifies molar unit AND if substance is defined
            if (symbol.Unit.IsMolar && symbol.Object != null && symbol.Object.Substance != null)
                return value * symbol.Object.Substance.MolWeight * symbol.Unit.Factor;
            else
                return value * symbol.Unit.Factor;
        }

        /// <summary>
        /// toMolar divides by the molecular weight and false multiplies by it. Quantities not based
        /// on Amount, or with no substance, pass through unchanged.
        /// </summary>
        public static double MolarValue(TSymbol symbol, double value, bool toMolar)
        {
            if (symbol.Quantity.BaseQuantity == TQuantity.Amount && symbol.Object != null && symbol.Object.Substance != null)
            {
                if (toMolar) return value / symbol.Object.Substance.MolWeight;
                else return value * symbol.Object.Substance.MolWeight;

            }
            else
                return value;
        }
        #endregion
    }
}
