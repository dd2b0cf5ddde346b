/*
 * Checks Patient's derived body measures, input clamping, creatinine clearance and age handling,
 * plus DateExt, LinearEquation and the FileLib string extensions. Expected values are recomputed
 * from their formulas inside the test rather than written as constants.
 */
using System;
using System.IO;
using Sysatro.Dorvoza.FileLib;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.PatLib;
using Xunit;

namespace Foundation.Tests
{
    public class DorvozaBaseLibTests
    {
        [Fact]
        public void Patient_calculate_derives_body_measures_and_clamps_inputs_to_their_bounds()
        {
            var p = new Patient { Bw = 80.0, Bh = 1.80, Age = 40.0, Sex = Patient.ESex.MALE };
            p.Calculate();
            // BMI is 80 / 3.24 ≈ 24.69. BSA uses the Du Bois formula with the height converted to
            // centimetres (1.80 m → 180).
            Assert.Equal(80.0 / (1.8 * 1.8), p.Bmi, 10);
            Assert.Equal(Math.Pow(80.0, 0.425) * Math.Pow(180.0, 0.725) * 0.007184, p.Bsa, 10);
            // Lean body mass is capped by DefBw for the patient's height and sex.
            Assert.Equal(Math.Min(80.0, Patient.DefBw(1.80, Patient.ESex.MALE)), p.Lbm, 10);
            Assert.True(p.CLcr > 0.0);

            // An out-of-range age of 1000 is clamped to MaxValues.Age by Calculate.
            var old = new Patient { Age = 1000.0 };
            old.Calculate();
            Assert.Equal(Patient.MaxValues.Age, old.Age);
        }

        [Fact]
        public void Patient_clearance_takes_a_negative_creatinine_in_the_other_unit_and_the_combined_ckd_epi_constant_by_sex()
        {
            // A negative creatinine value is read as a value in the other unit: Ccr1 becomes 70 ×
            // CREAT_COR, and the clearance equals that of a default Patient.
            var p = new Patient { Ccr1 = -70.0, Ccr0 = -70.0 };
            p.Calculate();
            Assert.Equal(70.0 * Patient.CREAT_COR, p.Ccr1, 10);
            Assert.Equal(new Patient().CLcr, p.CLcr, 10);

            // creatinine at the sex's knot and cystatin C 0.8 leave only the constant and the age term
            foreach (var (sex, ccr, k) in new[] { (Patient.ESex.FEMALE, 7.0, 130.0), (Patient.ESex.MALE, 9.0, 135.0) })
            {
                var q = new Patient { Age = 50.0, Sex = sex, Ccr1 = ccr, Ccr0 = ccr, Ccy = 0.8, RFunc = Patient.ERFunc.CKD_EPI_CR_CYS };
                q.Calculate();
                // For the female case, 0.995^50 ≈ 0.778, so 130 × 0.778 × 60 / 1000 / 1.73 ≈ 3.51.
                Assert.Equal(k * Math.Pow(0.995, 50.0) * 60 / 1000.0 / 1.73, q.CLcr, 10);
            }
        }

        [Fact]
        public void Patient_age_is_counted_and_formatted_in_days_months_or_years()
        {
            var birth = new DateTime(2000, 1, 1);
            // 2000 is a leap year, so 1 Jan to 31 Dec spans 365 days, which counts as exactly one
            // year of 365 days.
            Assert.Equal(365.0 / 365.0, Patient.CalcAge(birth, new DateTime(2000, 12, 31)), 10);
            Assert.Equal(12.0, Patient.CalcAge(birth, new DateTime(2000, 12, 31), DateExt.EDateDiffUnit.Month), 10);
            // The unit is chosen by the length of the span. A date before birth gives "n.d.".
            Assert.Equal("30 days", Patient.FormatAge(birth, new DateTime(2000, 1, 31)));
            Assert.Equal("6 months", Patient.FormatAge(birth, new DateTime(2000, 7, 15)));
            Assert.Equal("20 years", Patient.FormatAge(birth, new DateTime(2020, 6, 1)));
            Assert.Equal("n.d.", Patient.FormatAge(birth, new DateTime(1999, 6, 1)));
        }

        [Fact]
        public void Dates_differ_in_the_chosen_unit_and_round_trip_through_iso()
        {
            var d1 = new DateTime(2024, 3, 1, 6, 0, 0);
            Assert.Equal(36.0, DateExt.DateDiff(d1, d1.AddHours(36), DateExt.EDateDiffUnit.Hours), 10);
            // Differences are signed: 14 days back is -2 weeks.
            Assert.Equal(-2.0, DateExt.DateDiff(d1, d1.AddDays(-14), DateExt.EDateDiffUnit.Weeks), 10);
            Assert.Equal("202403010600", DateExt.ToISO(d1, true));
            // FromISO keeps only the date: the 12:30 in the string is dropped. A four-character
            // string gives null from ToISO.
            Assert.Equal(new DateTime(2024, 3, 15), DateExt.FromISO("202403151230"));
            Assert.Null(DateExt.ToISO("2024"));
        }

        [Fact]
        public void Linear_equation_through_two_points_solves_both_ways_and_a_flat_line_returns_the_first_x()
        {
            // Slope = (7 − 3) / (3 − 1) = 2, and the line is y = 2x + 1. So Y(5) = 11 and X(9) =
            // (9 − 1) / 2 = 4.
            var line = new LinearEquation(1.0, 3.0, 3.0, 7.0);
            Assert.Equal(2.0, line.Slope);
            Assert.Equal(11.0, line.Y(5.0));
            Assert.Equal(4.0, line.X(9.0));
            // Both points share x = 2, so X returns 2 for any y.
            Assert.Equal(2.0, new LinearEquation(2.0, 5.0, 2.0, 8.0).X(100.0));
        }

        [Fact]
        public void Files_are_written_and_read_as_extensions_and_errors_come_back_as_messages()
        {
            string file = Path.Combine(Path.GetTempPath(), "filelib_" + Guid.NewGuid().ToString("N") + ".txt");
            // WriteFile reports success as true.
            Assert.True(file.WriteFile("a\r\nb"));
            Assert.Equal("a\r\nb", file.ReadFile());
            File.Delete(file);

            // Reading the deleted file returns null and puts a non-empty message in error.
            Assert.Null(file.ReadFile(out string error));
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
