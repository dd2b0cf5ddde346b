using System.Collections.Generic;
using System.Xml.Serialization;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.PlugIns
{
    /// <summary>
    /// Settings for one plug-in session, stored with the model under the key "MultiSim".
    /// </summary>
    public class MultiSimData
    {
        public string Symbol; // Symbol to simulate
        /// <summary>
        /// Zero-based index into the symbol's object events; the sheet shows it one-based.
        /// </summary>
        public int Evt; // Axis event

        public bool UseColors; // whether to use simulate colors for moving custum variable color

        [XmlArray("Values"), XmlArrayItem("Value")]
        public List<double> Values; // Values to use for simulation
        [XmlArray("Colors"), XmlArrayItem("Color")]
        public List<int> Colors; // Colors for values

        public MultiSimData()
        {
                Symbol      = "";
                Evt         = 0;
                Values      = new List<double>();
                Colors      = new List<int>();
        }
    }
}
