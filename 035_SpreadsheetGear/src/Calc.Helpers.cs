using System;
using System.Diagnostics;
using System.Xml.XPath;

internal partial class Calc {
	// Returns the number of days in a given month/year.
	// month is from 1 (January) to 12 (December).
	private static int MonthLengthByLeapRule(int A_0, int A_1) {
		// A_1 indexes the table directly, so it must be from 1 to 12. Index 0 is padding and 13
		// throws IndexOutOfRangeException.
		return DateSpan.ᜂ(A_0) ? DaysInMonthLeap[A_1] : DaysInMonth[A_1];
	}

	// Returns the number of days in a given month/year.
	// month is from 1 (January) to 12 (December).
	private static int MonthLengthByCenturyRule(int A_0, int A_1) {
		return DateSpan.ᜁ(A_0) ? DaysInMonthLeap[A_1] : DaysInMonth[A_1];
	}

	internal static bool TryMatchAndAdvance(HeaderCodeMap A_0, ref SparseMap A_1, ref Calc.FormulaEvaluator.NodeKind A_2) {
		TextCursor oNumberFormat = new TextCursor(A_0, A_1);
		if (oNumberFormat.ᜀ(ref A_2)) {
			// A_1 is updated only when the match succeeds.
			A_1.ᜋ(A_1.ᜇ() - oNumberFormat.ᜊ());
			return true;
		}
		return false;
	}
	/// <summary>
	/// Any kind not listed, including NotEqual, falls to !=. With a NaN operand, every listed
	/// comparison is false and the default is true.
	/// </summary>
	internal static bool CompareByOperator(Calc.FormulaEvaluator.NodeKind A_0, ref double A_1, ref double A_2) {
		switch (A_0) {
			case Calc.FormulaEvaluator.NodeKind.Equal: return A_1 == A_2;
			case Calc.FormulaEvaluator.NodeKind.GreaterThan: return A_1 > A_2;
			case Calc.FormulaEvaluator.NodeKind.GreaterOrEqual: return A_1 >= A_2;
			case Calc.FormulaEvaluator.NodeKind.LessThan: return A_1 < A_2;
			case Calc.FormulaEvaluator.NodeKind.LessOrEqual: return A_1 <= A_2;
			default: return A_1 != A_2;
		}
	}
	/// <summary>
	/// Folds the upper bands onto the 32..63 band and leaves values below 64 unchanged. For
	/// example, 97 becomes 33 and 70 becomes 38.
	/// </summary>
	internal static Calc.FormulaEvaluator.NodeKind NormalizeOperatorCase(Calc.FormulaEvaluator.NodeKind A_0) { return (int)A_0 >= 96 ? (Calc.FormulaEvaluator.NodeKind)((int)A_0 - 64) : (int)A_0 >= 64 ? (Calc.FormulaEvaluator.NodeKind)((int)A_0 - 32) : A_0; }
	internal static bool IsLowerCaseOperator(Calc.FormulaEvaluator.NodeKind A_0) { return (int)A_0 >= 96; }
	/// <summary>
	/// Band 64..95 and values below 32 are excluded.
	/// </summary>
	internal static bool IsCaseOperator(Calc.FormulaEvaluator.NodeKind A_0) { return IsLowerCaseOperator(A_0) || IsGroupOne(A_0); }
	/// <summary>
	/// ReturnsNumber is ignored here; only AcceptsArrays may be set among the masked flags.
	/// </summary>
	internal static bool IsPatternOne(Calc.FunctionFlags A_0) { return (A_0 & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.AcceptsArrays)) == Calc.FunctionFlags.AcceptsArrays; }
	internal static bool IsPatternTwo(Calc.FunctionFlags A_0) { return (A_0 & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays)) == (Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays); }
	internal static bool IsPatternThree(Calc.FunctionFlags A_0) { return (A_0 & (Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.AcceptsArrays)) == (Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.AcceptsArrays); }
	internal static bool IsEmptyFlags(Calc.FunctionFlags A_0) { return (A_0 & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical)) == 0; }
	internal static bool IsPatternFour(Calc.FunctionFlags A_0) { return (A_0 & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.ReturnsNumber)) == Calc.FunctionFlags.ReturnsNumber; }
	/// <summary>
	/// NodeKind values fall into bands of 32: below 32, 32..63, 64..95, and 96 and above. The group
	/// checks depend on this layout.
	/// </summary>
	internal static bool IsGroupZero(Calc.FormulaEvaluator.NodeKind A_0) { return (int)A_0 < 32; }
	internal static bool IsGroupOne(Calc.FormulaEvaluator.NodeKind A_0) { return (int)A_0 >= 32 && (int)A_0 < 64; }
	internal static bool IsGroupTwo(Calc.FormulaEvaluator.NodeKind A_0) { return (int)A_0 >= 64 && (int)A_0 < 96; }
	internal static bool IsGroupZeroOrTwo(Calc.FormulaEvaluator.NodeKind A_0) { return IsGroupTwo(A_0) || IsGroupZero(A_0); }

	internal static double LogNormalDensity(double A_0, double A_1, double A_2) {
		// Computes 1/(xσ√(2π)) · exp(−(ln x − μ)²/(2σ²)) with x = A_0, μ = A_1 and σ = A_2.
		// Math.Log needs x > 0 to give a finite result.
		return 1.0 / Math.Sqrt(2.0 * Math.PI * A_0 * A_0 * A_2 * A_2) * Math.Exp(-0.5 * Math.Pow((Math.Log(A_0) - A_1) / A_2, 2.0));
	}

	internal static bool TryMatchWhole(HeaderCodeMap A_0, ref SparseMap A_1, bool A_2) {
		return TryMatchRange(A_0, ref A_1, 0, A_1.ᜇ(), A_2);
	}

	/// <summary>
	/// Returns true when the span must be rejected: a character outside the allowed set, a lone R
	/// or C, an R or C followed by a number in range, or text that parses as a whole R1C1 address.
	/// Returns false when the span passes, and always for an empty span (A_3 &lt;= 0).
	/// </summary>
	internal static bool TryMatchRange(HeaderCodeMap A_0, ref SparseMap A_1, int A_2, int A_3, bool A_4) {
		if (A_3 > 0) {
			char c = A_1.ᜄ(A_2);
			if (!HeaderCodeMap.ᜂ(c))
				if (!A_4 || !HeaderCodeMap.ᜅ(c)) return true; // not a valid text start column, fail
			char refChar = A_0.ᜎ(c);// get ref char
			if (refChar == 'C' || refChar == 'R') {
				// A lone R or C is rejected on its own.
				if (A_3 == 1) return true;
				if (HeaderCodeMap.ᜅ(A_1.ᜄ(A_2 + 1))) {
					TextCursor oTempRef = new TextCursor(A_0, A_1, A_2 + 1, A_2 + A_3);
					int refnumber;
					if (oTempRef.ᜀ(out refnumber)) {
						// The parsed number is 1-based and the range check takes it 0-based, so R1
						// is tested as 0.
						refnumber--;
						if ((refChar == 'R' ? ChangeTracker.ᜁ(refnumber) : ChangeTracker.ᜄ(refnumber)))
							return true;
					}
				}
			}
			bool bIsComplete = TextCursor.ᜃ(c);
			for (int i = 1; i < A_3; i++) {
				char c2 = c;
				c = A_1.ᜄ(A_2 + i);
				if (!HeaderCodeMap.ᜁ(c)) return true;
				bIsComplete = TextCursor.ᜀ(c, c2, bIsComplete);
			}
			if (bIsComplete) {
				TextCursor oTempRef = new TextCursor(A_0, A_1, A_2, A_2 + A_3);
				CellAddress oRefAddress;
				if (oTempRef.ᜀ(0, 0, out oRefAddress, SpreadsheetGear.ReferenceStyle.R1C1)) {
					return true; // reference ranges not accepted.
				}
			}
		}
		return false;
	}

	internal static double NormalCdfWithParams(double A_0, double A_1, double A_2) { return StandardNormalCdf((A_0 - A_1) / A_2); }
	/// <summary>
	/// Maps a standard quantile z to z·σ + μ, with σ = A_2 and μ = A_1.
	/// </summary>
	internal static double ScaleAndShift(double A_0, double A_1, double A_2) { return StandardNormalInverse(A_0) * A_2 + A_1; }
	/// <summary>
	/// 0.3989422804014327 is 1/√(2π), which makes this the standard normal density φ(z).
	/// </summary>
	internal static double StandardNormalDensity(double A_0) { return Math.Exp(-(A_0 * A_0) * 0.5) * 0.3989422804014327; }
	/// <summary>
	/// Rescales by σ: for x = 12, μ = 10, σ = 2, z is 1 and the result is φ(1)/2.
	/// </summary>
	internal static double NormalDensityWithParams(double A_0, double A_1, double A_2) { return StandardNormalDensity((A_0 - A_1) / A_2) / A_2; }
	internal static double StandardNormalCdf(double A_0) { return NormalMath.ᜇ(A_0); }

	internal static double StandardNormalInverse(double A_0) { return NormalMath.ᜆ(A_0); }

	/// <summary>
	/// A_0 is the sum, A_1 the sum of squares and A_2 the count: sqrt((Σx² − (Σx)²/n)/(n−1)). For
	/// 1, 2, 3 this is (14 − 36/3)/2 = 1, so the result is 1. Abs keeps a tiny negative from
	/// rounding away from Math.Sqrt, which would return NaN.
	/// </summary>
	internal static double SampleStandardDeviation(double A_0, double A_1, int A_2) { return Math.Sqrt(Math.Abs((A_1 - A_0 * A_0 / A_2) / (A_2 - 1))); }

	// greater of the two values
	internal static Calc.ValueKind GreaterOf(Calc.ValueKind A_0, Calc.ValueKind A_1) { return A_0 >= A_1 ? A_0 : A_1; }
	private static bool IsExtendedErrorCode(Calc.MatchKind A_0) { return (int)A_0 >= 11; }

	/// <summary>
	/// Calls to these methods, including evaluation of their arguments, are removed from builds
	/// without DEBUG.
	/// </summary>
	[Conditional("DEBUG")]
	internal static void TraceOperator(Calc.FormulaEvaluator.NodeKind A_0) { }
	[Conditional("DEBUG")]
	internal static void TraceInt(int A_0) { }
	[Conditional("DEBUG")]
	internal static void TraceMarker() { }
	/// <summary>
	/// The first text child is read for an element, and the value itself for an attribute. A_2 is
	/// moved in place by MoveToChild and later by the xml:space walk, so the caller's navigator
	/// does not stay on the node it passed.
	/// </summary>
	private static void ReadXmlTextValue(ref EvalContext.EvalArgs A_0, Calc.IResultSink A_1, XPathNavigator A_2, bool A_3) {
		XPathNodeType a = A_2.NodeType;
		if (a != XPathNodeType.Attribute && !A_2.MoveToChild(XPathNodeType.Text))
			A_2 = null;
		// The buffer is cleared first, so a node with no text child ends up with length 0 and
		// yields #VALUE! below.
		A_1.foi.ᜈ();
		if (A_2 != null) {
			A_1.foi.ᜅ(A_2.Value);
			if (A_1.foi.ᜀ() && !PreservesWhitespace(A_2))
				A_1.foi.hmh();
		}
		if (A_1.foi.ᜇ() == 0) {
			A_1.ᜃ(SpreadsheetGear.ValueError.Value);
			// When A_3 is true, the error is only written to the sink and is not also recorded in
			// A_0.
			if (!A_3)
				A_0.ᜀ(SpreadsheetGear.ValueError.Value);
			return;
		}
		// Write number the best we can.
		TextCursor oNumberFormat = new TextCursor(HeaderCodeMap.hiu, A_1.foi);
		oNumberFormat.hmr();
		if (oNumberFormat.ᜀ(ref A_1.foh, false, false) != TextCursor.akg.ᜌ) {
			A_1.fot();
			return;
		}
		int iStartCI = 0;
		if (oNumberFormat.ᜀ(ref A_1.foh, ref iStartCI, A_0.ᜎ(), -1, false)) {
			A_1.fot();
			return;
		}
		if (oNumberFormat.ᜀ(ref A_1.foh, A_0.ᜎ())) {
			A_1.fot();
			return;
		}
		bool bValue;
		if (oNumberFormat.ᜀ(out bValue)) {
			oNumberFormat.hmv();
			// A logical is kept only if the check after hmv also passes; otherwise the value falls
			// through to text.
			if (oNumberFormat.ᜇ()) {
				A_1.ᜃ(bValue);
				return;
			}
		}
		A_1.fou();
	}

	/// <summary>
	/// Walks from the node toward the root, and the nearest element with xml:space decides:
	/// "default" gives false and "preserve" gives true. Any other value is skipped, and reaching
	/// the root gives false.
	/// </summary>
	private static bool PreservesWhitespace(XPathNavigator A_0) {
		while (true) {
			XPathNodeType nt = A_0.NodeType;
			if (nt != XPathNodeType.Root) {
				if (nt == XPathNodeType.Element && A_0.HasAttributes)
					switch (A_0.GetAttribute("space", "http://www.w3.org/XML/1998/namespace"))
					{
						case "default": return false;
						case "preserve": return true;
					}
			} else return false;
			A_0.MoveToParent();
		}
	}

	[Conditional("DEBUG")]
	internal static void TraceCheckpoint() { }

	internal static int EvaluateInt(ref EvalContext.EvalArgs A_0, Calc.EvalResult A_1) { return A_1.__n0aa1649a85ae58c783e44402(ref A_0); }

	internal static double EvaluateDouble(ref EvalContext.EvalArgs A_0, Calc.EvalResult A_1) { return A_1.__neaa93b72becc065d0664707f(ref A_0); }

	internal static double EvaluateDoubleWithDefault(ref EvalContext.EvalArgs A_0, Calc.EvalResult A_1, double A_2) { return A_1.__nbfff162cfcd67dc0a3397d8e(ref A_0, ref A_2); }

	internal static bool EvaluateBool(ref EvalContext.EvalArgs A_0, Calc.EvalResult A_1) { return A_1.គ(ref A_0); }

	internal static int EvaluateCount(ref EvalContext.EvalArgs A_0, Calc.ReadOptions A_1) { return A_1.ᜠ(ref A_0); }

	internal static double EvaluateNumeric(ref EvalContext.EvalArgs A_0, Calc.ReadOptions A_1) { return A_1.GetNumberValue(ref A_0); }

	internal static double EvaluateNumericWithArg(ref EvalContext.EvalArgs A_0, Calc.ReadOptions A_1, double A_2) { return A_1.GetNumberValue(ref A_0); }

	internal static double EvaluateNumericWithDefault(ref EvalContext.EvalArgs A_0, Calc.ReadOptions A_1, double A_2) { return A_1.GetNumberValue(ref A_0); }

	internal static bool EvaluateFlag(ref EvalContext.EvalArgs A_0, Calc.ReadOptions A_1) { return A_1.IsTruthy(ref A_0); }

	/// <summary>
	/// Index 0 is padding so that month numbers 1 to 12 index the table directly.
	/// </summary>
	private static byte[] DaysInMonth = { 0x00, 0x1f, 0x1c, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f };
	private static byte[] DaysInMonthLeap = { 0x00, 0x1f, 0x1d, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f };
	internal static byte[][] WeekdayRotations = {
		new byte[7],
		new byte[] { 0, 1, 2, 3, 4, 5, 0 },
		new byte[] { 0, 5, 1, 2, 3, 4, 0 },
		new byte[] { 0, 4, 5, 1, 2, 3, 0 },
		new byte[] { 0, 3, 4, 5, 1, 2, 0 },
		new byte[] { 0, 2, 3, 4, 5, 1, 0 },
		new byte[7]
	};
	private static double UnitValue = 1.0;
	internal static long[] CumulativeBitMasks = {
		0x000000000000, 0x800000000000, 0xc00000000000, 0xe00000000000, 0xf00000000000, 0xf80000000000, 0xfc0000000000, 0xfe0000000000,
		0xff0000000000, 0xff8000000000, 0xffc000000000, 0xffe000000000, 0xfff000000000, 0xfff800000000, 0xfffc00000000, 0xfffe00000000,
		0xffff00000000, 0xffff80000000, 0xffffc0000000, 0xffffe0000000, 0xfffff0000000, 0xfffff8000000, 0xfffffc000000, 0xfffffe000000,
		0xffffff000000, 0xffffff800000, 0xffffffc00000, 0xffffffe00000, 0xfffffff00000, 0xfffffff80000, 0xfffffffc0000, 0xfffffffe0000,
		0xffffffff0000, 0xffffffff8000, 0xffffffffc000, 0xffffffffe000, 0xfffffffff000, 0xfffffffff800, 0xfffffffffc00, 0xfffffffffe00,
		0xffffffffff00, 0xffffffffff80, 0xffffffffffc0, 0xffffffffffe0, 0xfffffffffff0, 0xfffffffffff8, 0xfffffffffffc, 0xfffffffffffe,
		0xffffffffffff, 0xffffffffffff, 0xffffffffffff, 0xffffffffffff, 0xffffffffffff, 0xffffffffffff
	};

	internal partial class FunctionInfo : Calc.uq {
		private static string[] FunctionNames;

		private Calc.FunctionInfo Alternate;
		internal readonly byte FunctionId;
		internal readonly bool IsVolatile;

		internal FunctionInfo(Calc.ATFuncNum A_0, int A_1, int A_2, global::ឞ A_3, global::ឞ A_4, global::ឞ[] A_5) : base(0xff, A_1, A_2, A_3, A_4, A_5) {
			switch (A_0) {
				case Calc.ATFuncNum.ACOT:
				case Calc.ATFuncNum.ACOTH:
				case Calc.ATFuncNum.AGGREGATE:
				case Calc.ATFuncNum.ARABIC:
				case Calc.ATFuncNum.AVERAGEIF:
				case Calc.ATFuncNum.AVERAGEIFS:
				case Calc.ATFuncNum.BAHTTEXT:
				case Calc.ATFuncNum.BASE:
				case Calc.ATFuncNum.BETA_DIST:
				case Calc.ATFuncNum.BETA_INV:
				case Calc.ATFuncNum.BINOM_DIST:
				case Calc.ATFuncNum.BINOM_INV:
				case Calc.ATFuncNum.BINOM_DIST_RANGE:
				case Calc.ATFuncNum.BITAND:
				case Calc.ATFuncNum.BITLSHIFT:
				case Calc.ATFuncNum.BITOR:
				case Calc.ATFuncNum.BITRSHIFT:
				case Calc.ATFuncNum.BITXOR:
				case Calc.ATFuncNum.CEILING_MATH:
				case Calc.ATFuncNum.CEILING_PRECISE:
				case Calc.ATFuncNum.CHISQ_DIST:
				case Calc.ATFuncNum.CHISQ_DIST_RT:
				case Calc.ATFuncNum.CHISQ_INV:
				case Calc.ATFuncNum.CHISQ_INV_RT:
				case Calc.ATFuncNum.CHISQ_TEST:
				case Calc.ATFuncNum.COMBINA:
				case Calc.ATFuncNum.CONCAT:
				case Calc.ATFuncNum.CONFIDENCE_NORM:
				case Calc.ATFuncNum.CONFIDENCE_T:
				case Calc.ATFuncNum.COT:
				case Calc.ATFuncNum.COTH:
				case Calc.ATFuncNum.COUNTIFS:
				case Calc.ATFuncNum.COVARIANCE_P:
				case Calc.ATFuncNum.COVARIANCE_S:
				case Calc.ATFuncNum.CSC:
				case Calc.ATFuncNum.CSCH:
				case Calc.ATFuncNum.CUBEKPIMEMBER:
				case Calc.ATFuncNum.CUBEMEMBER:
				case Calc.ATFuncNum.CUBEMEMBERPROPERTY:
				case Calc.ATFuncNum.CUBERANKEDMEMBER:
				case Calc.ATFuncNum.CUBESET:
				case Calc.ATFuncNum.CUBESETCOUNT:
				case Calc.ATFuncNum.CUBEVALUE:
				case Calc.ATFuncNum.DAYS:
				case Calc.ATFuncNum.DECIMAL:
				case Calc.ATFuncNum.ENCODEURL:
				case Calc.ATFuncNum.ERF_PRECISE:
				case Calc.ATFuncNum.ERFC_PRECISE:
				case Calc.ATFuncNum.EXPON_DIST:
				case Calc.ATFuncNum.F_DIST:
				case Calc.ATFuncNum.F_DIST_RT:
				case Calc.ATFuncNum.F_INV:
				case Calc.ATFuncNum.F_INV_RT:
				case Calc.ATFuncNum.F_TEST:
				case Calc.ATFuncNum.FILTERXML:
				case Calc.ATFuncNum.FLOOR_MATH:
				case Calc.ATFuncNum.FLOOR_PRECISE:
				case Calc.ATFuncNum.FORECAST_ETS:
				case Calc.ATFuncNum.FORECAST_ETS_CONFINT:
				case Calc.ATFuncNum.FORECAST_ETS_SEASONALITY:
				case Calc.ATFuncNum.FORECAST_ETS_STAT:
				case Calc.ATFuncNum.FORECAST_LINEAR:
				case Calc.ATFuncNum.FORMULATEXT:
				case Calc.ATFuncNum.GAMMA:
				case Calc.ATFuncNum.GAMMA_DIST:
				case Calc.ATFuncNum.GAMMA_INV:
				case Calc.ATFuncNum.GAMMALN_PRECISE:
				case Calc.ATFuncNum.GAUSS:
				case Calc.ATFuncNum.HYPGEOM_DIST:
				case Calc.ATFuncNum.IFERROR:
				case Calc.ATFuncNum.IFNA:
				case Calc.ATFuncNum.IFS:
				case Calc.ATFuncNum.IMCOSH:
				case Calc.ATFuncNum.IMCOT:
				case Calc.ATFuncNum.IMCSC:
				case Calc.ATFuncNum.IMCSCH:
				case Calc.ATFuncNum.IMSEC:
				case Calc.ATFuncNum.IMSECH:
				case Calc.ATFuncNum.IMSINH:
				case Calc.ATFuncNum.IMTAN:
				case Calc.ATFuncNum.ISFORMULA:
				case Calc.ATFuncNum.ISO_CEILING:
				case Calc.ATFuncNum.ISOWEEKNUM:
				case Calc.ATFuncNum.LOGNORM_DIST:
				case Calc.ATFuncNum.LOGNORM_INV:
				case Calc.ATFuncNum.MAXIFS:
				case Calc.ATFuncNum.MINIFS:
				case Calc.ATFuncNum.MODE_MULT:
				case Calc.ATFuncNum.MODE_SNGL:
				case Calc.ATFuncNum.MUNIT:
				case Calc.ATFuncNum.NEGBINOM_DIST:
				case Calc.ATFuncNum.NETWORKDAYS_INTL:
				case Calc.ATFuncNum.NORM_DIST:
				case Calc.ATFuncNum.NORM_INV:
				case Calc.ATFuncNum.NORM_S_DIST:
				case Calc.ATFuncNum.NORM_S_INV:
				case Calc.ATFuncNum.NUMBERVALUE:
				case Calc.ATFuncNum.PDURATION:
				case Calc.ATFuncNum.PERCENTILE_EXC:
				case Calc.ATFuncNum.PERCENTILE_INC:
				case Calc.ATFuncNum.PERCENTRANK_EXC:
				case Calc.ATFuncNum.PERCENTRANK_INC:
				case Calc.ATFuncNum.PERMUTATIONA:
				case Calc.ATFuncNum.PHI:
				case Calc.ATFuncNum.POISSON_DIST:
				case Calc.ATFuncNum.QUARTILE_EXC:
				case Calc.ATFuncNum.QUARTILE_INC:
				case Calc.ATFuncNum.RANK_AVG:
				case Calc.ATFuncNum.RANK_EQ:
				case Calc.ATFuncNum.RRI:
				case Calc.ATFuncNum.RTD:
				case Calc.ATFuncNum.SEC:
				case Calc.ATFuncNum.SECH:
				case Calc.ATFuncNum.SHEET:
				case Calc.ATFuncNum.SHEETS:
				case Calc.ATFuncNum.SKEW_P:
				case Calc.ATFuncNum.STDEV_P:
				case Calc.ATFuncNum.STDEV_S:
				case Calc.ATFuncNum.SUMIFS:
				case Calc.ATFuncNum.SWITCH:
				case Calc.ATFuncNum.TEXTJOIN:
				case Calc.ATFuncNum.T_DIST:
				case Calc.ATFuncNum.T_DIST_2T:
				case Calc.ATFuncNum.T_DIST_RT:
				case Calc.ATFuncNum.T_INV:
				case Calc.ATFuncNum.T_INV_2T:
				case Calc.ATFuncNum.T_TEST:
				case Calc.ATFuncNum.UNICHAR:
				case Calc.ATFuncNum.UNICODE:
				case Calc.ATFuncNum.VAR_P:
				case Calc.ATFuncNum.VAR_S:
				case Calc.ATFuncNum.WEBSERVICE:
				case Calc.ATFuncNum.WEIBULL_DIST:
				case Calc.ATFuncNum.WORKDAY_INTL:
				case Calc.ATFuncNum.XOR:
				case Calc.ATFuncNum.Z_TEST:
				// Only the listed functions get IsVolatile set; every other function leaves it
				// false.
				this.IsVolatile = true;
				break;
			}
			// The switch sees the full enum value, but the id keeps only the low 8 bits.
			this.FunctionId = (byte)A_0;
			// FunctionNames must be filled before any instance is built and must have an entry for
			// every id.
			this.ᜈ = FunctionNames[this.FunctionId];
		}
	}
}
