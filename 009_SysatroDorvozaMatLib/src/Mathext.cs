/*
 * Stateless numeric and array helpers for significant-digit rounding, casting objects with
 * fallbacks, parity tests, and filling, growing, appending to or joining arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Sysatro.Dorvoza.MatLib
{
    public static class MathExt
    {
        public static double Round(double d, int digits)
        {
            if (d == 0) return d;
            // This rounds to a count of significant digits. For 1234.5 with 2 digits, the scale is
            // 10^(3+1) = 10000, 0.12345 rounds to 0.12, and the result is 1200.
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
            return scale * Math.Round(d / scale, digits);
        }

        public static T Convert<T>(object value, object nulval, T defval)
        {
            // Object == compares references, so defval is returned only when value is the same
            // object as nulval. Otherwise the cast throws if value is not a T.
            if (value == nulval) return defval;
            return (T)value;
        }

        public static T Convert<T>(object value)
        {
            // Returns default(T) for null or for any value that is not a T, instead of throwing.
            if (value is T) return (T)value;
            return default(T);
        }
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp;
            temp = b;
            b = a;
            a = temp;
        }

        public static bool Even(Int64 i)
        {
            return (i % 2 == 0);
        }

        public static bool Odd(Int64 i)
        {
            return (!Even(i));
        }
        public static double HalfLife(double time)
        {
            // Returns ln 2 divided by time, so a time of 10 gives about 0.0693.
            return Math.Log(2.0) / time;
        }


        public static void Fill<T>(T[] array, T element)
        {
            for (int i = 0; i < array.Length; i++) array[i] = element;
        }

        public static void Fill<T>(T[,] array, T element)
        {
            for (int i = 0; i < array.GetLength(0); i++) for (int j = 0; j < array.GetLength(1); j++) array[i, j] = element;
        }
        public static void Fill<T>(T[][] array, T element)
        {
            for (int i = 0; i < array.Length; i++) for (int j = 0; j < array[i].Length; j++) array[i][j] = element;
        }

        public static T[] Add<T>(T[] array, T element)
        {
            // Builds a new array one element longer and leaves the passed array unchanged.
            List<T> newList = array.ToList();
            newList.Add(element);
            return newList.ToArray();
        }

        public static T[] Concat<T>(this T[] x, T[] y)
        {
            if (x == null) throw new ArgumentNullException("x");
            if (y == null) throw new ArgumentNullException("y");
            int oldLen = x.Length;
            // Resize swaps the local x for a new array, so the caller's array keeps its length,
            // and the returned array holds x followed by y.
            Array.Resize<T>(ref x, x.Length + y.Length);
            Array.Copy(y, 0, x, oldLen, y.Length);
            return x;
        }


        public static double[][] GenerateMatrix(int m, int n)
        {
            double[][] jaggedarray = new double[m][];
            for (int i = 0; i < m; i++)
            {
                jaggedarray[i] = new double[n];
            }

            return jaggedarray;
        }

        public static T[] Redim<T>(T[] inpa, double factor = 2.0, bool preserved = true)
        {
            int n = inpa.GetLength(0);
            // The new length is truncated, so factor 1.5 on 5 items gives 7. If it falls below n,
            // the preserving copy throws.
            T[] outa = new T[(int)(factor * n)];

            if (preserved) Array.Copy(inpa, outa, n);

            return outa;
        }

        public static T[,] Redim<T>(T[,] inpa, double factor = 2.0, bool preserved = true)
        {
            int m = inpa.GetLength(0), n = inpa.GetLength(1);
            T[,] outa = new T[(int)(factor * m), n];

            // The row-major copy of m*n elements puts each old row into the same row, because the
            // column count n is unchanged.
            if (preserved) Array.Copy(inpa, outa, m * n);

            return outa;
        }
    }
}
