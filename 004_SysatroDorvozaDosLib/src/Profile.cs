namespace Sysatro.Dorvoza.DosLib
{
    /// <summary>
    /// Levels of a dosing interval as the regimens compute them: peak, trough and average, the
    /// levels at the peak (Ttop) and trough (Tdal) sampling times, the trough before (Vdap), the AUC
    /// over 24 time units and the % of steady state. The V fields are read and written by name
    /// (Regimen.CalcSD, CalcCI), so they stay plain double fields.
    /// </summary>
    public class Profile
    {
        public double Tmax, Tmin, Ttop, Tdal;
        public double Vmax, Vmin, Vave, Vauc, Vdal, Vdap, Vtop;
        public double pSS;

        public Profile(Regimen reg, double ttrough = 0.0, double tpeak = 0.5)
        {
            Tdal = ttrough;
            Ttop = tpeak;
        }

        public Profile(Profile p)
        {
            Tmax = p.Tmax; Tmin = p.Tmin; Ttop = p.Ttop; Tdal = p.Tdal;
            Vmax = p.Vmax; Vmin = p.Vmin; Vave = p.Vave; Vauc = p.Vauc;
            Vdal = p.Vdal; Vdap = p.Vdap; Vtop = p.Vtop; pSS = p.pSS;
        }
    }
}
