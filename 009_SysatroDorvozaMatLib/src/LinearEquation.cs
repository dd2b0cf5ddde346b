/*
 * Represents a straight line y = Slope * x + Offset, set directly or fitted through two points.
 */
namespace Sysatro.Dorvoza.MatLib
{
    public class LinearEquation
    {
        private double a, b;
        private double x1;


        public LinearEquation() { a = 0; b = 0; }
        public LinearEquation(double slope, double offset) { a = slope; b = offset; }
        /// <summary>
        /// x1 is stored so that X still has an answer when the slope is zero.
        /// </summary>
        public LinearEquation(double x1, double y1, double x2, double y2) { this.x1 = x1; CalcParms(x1, y1, x2, y2); }
        public LinearEquation CalcParms(double x1, double y1, double x2, double y2)
        {
            // Equal x values give slope 0 and a horizontal line through y1. The points (1,2) and
            // (3,6) give a = 2 and b = 0.
            a = x2 != x1 ? (y2 - y1) / (x2 - x1) : 0;
            b = y1 - a * x1;
            return this;
        }
        public double Y(double x) { return a * x + b; }
        public double X(double y) { if (a == 0.0) return x1; return (y - b) / a; }
        public double Slope { get { return a; } set { a = value; } }
        public double Offset { get { return b; } set { b = value; } }
    }
}
