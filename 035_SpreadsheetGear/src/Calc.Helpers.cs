/*
 * Collects static helpers for the Calc class and a constructor for its nested FunctionInfo class.
 * The helpers cover month-length lookups, range tests on operator kinds and function flags,
 * numeric comparison, normal and lognormal distribution formulas, and a check that decides whether
 * a span of text is rejected as a name. ReadXmlTextValue takes a text value from an XPath node,
 * trims it unless xml:space says otherwise, and tries several typed parses in a fixed order before
 * falling back to fou. The Evaluate wrappers pass each call straight to the operand, and the
 * static tables at the end are read by index.
 */
using System;
using System.Diagnostics;
using System.Xml.XPath;

internal partial class Calc {
	// Returns the number of days in a given month/year.
	// month is from 1 (January) to 12 (December).
	private static int MonthLengthByLeapRule(int year, int month) {
		// month indexes the table directly, so it must be from 1 to 12. Index 0 is padding and 13
		// throws IndexOutOfRangeException.
		return DateSpan.ᜂ(year) ? DaysInMonthLeap[month] : DaysInMonth[month];
	}

	// Returns the number of days in a given month/year.
	// month is from 1 (January) to 12 (December).
	private static int MonthLengthByCenturyRule(int year, int month) {
		// Uses the same two tables and the same 1 to 12 month range as MonthLengthByLeapRule. Only
		// the predicate called on DateSpan is different.
		return DateSpan.ᜁ(year) ? DaysInMonthLeap[month] : DaysInMonth[month];
	}

	/// <summary>
	/// A TextCursor is built over codes and text, and text is changed only when ᜀ succeeds. When ᜀ
	/// fails, text is left as it was and false is returned.
	/// </summary>
	internal static bool TryMatchAndAdvance(HeaderCodeMap codes, ref SparseMap text, ref Calc.FormulaEvaluator.NodeKind kind) {
		TextCursor oNumberFormat = new TextCursor(codes, text);
		if (oNumberFormat.ᜀ(ref kind)) {
			// text is updated only when the match succeeds.
			text.ᜋ(text.ᜇ() - oNumberFormat.ᜊ());
			return true;
		}
		return false;
	}
	/// <summary>
	/// Any kind other than the five listed goes to the default and tests for inequality. If either
	/// side is NaN, every listed case returns false and the default returns true. The ref
	/// parameters are only read.
	/// </summary>
	internal static bool CompareByOperator(Calc.FormulaEvaluator.NodeKind kind, ref double left, ref double right) {
		switch (kind) {
			case Calc.FormulaEvaluator.NodeKind.Equal: return left == right;
			case Calc.FormulaEvaluator.NodeKind.GreaterThan: return left > right;
			case Calc.FormulaEvaluator.NodeKind.GreaterOrEqual: return left >= right;
			case Calc.FormulaEvaluator.NodeKind.LessThan: return left < right;
			case Calc.FormulaEvaluator.NodeKind.LessOrEqual: return left <= right;
			default: return left != right;
		}
	}
	/// <summary>
	/// Values of 96 and above lose 64, values from 64 to 95 lose 32, and lower values are returned
	/// unchanged. For example, 100 becomes 36 and 70 becomes 38, so both upper bands land in the 32
	/// to 63 band.
	/// </summary>
	internal static Calc.FormulaEvaluator.NodeKind NormalizeOperatorCase(Calc.FormulaEvaluator.NodeKind kind) { return (int)kind >= 96 ? (Calc.FormulaEvaluator.NodeKind)((int)kind - 64) : (int)kind >= 64 ? (Calc.FormulaEvaluator.NodeKind)((int)kind - 32) : kind; }
	internal static bool IsLowerCaseOperator(Calc.FormulaEvaluator.NodeKind kind) { return (int)kind >= 96; }
	/// <summary>
	/// True from 32 to 63 and from 96 upward. The 64 to 95 band and values below 32 give false, so
	/// 70 gives false while 100 and 40 give true.
	/// </summary>
	internal static bool IsCaseOperator(Calc.FormulaEvaluator.NodeKind kind) { return IsLowerCaseOperator(kind) || IsGroupOne(kind); }
	/// <summary>
	/// True when AcceptsArrays is set and none of ReturnsReference, ReturnsText or ReturnsLogical
	/// is. ReturnsNumber and any other bits do not affect the result.
	/// </summary>
	internal static bool IsPatternOne(Calc.FunctionFlags flags) { return (flags & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.AcceptsArrays)) == Calc.FunctionFlags.AcceptsArrays; }
	/// <summary>
	/// Among these five flags, exactly ReturnsNumber and AcceptsArrays must be set. Bits outside
	/// the mask are ignored.
	/// </summary>
	internal static bool IsPatternTwo(Calc.FunctionFlags flags) { return (flags & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays)) == (Calc.FunctionFlags.ReturnsNumber | Calc.FunctionFlags.AcceptsArrays); }
	/// <summary>
	/// Needs ReturnsLogical and AcceptsArrays with no ReturnsText. ReturnsReference is not in the
	/// mask, so it may be either set or clear.
	/// </summary>
	internal static bool IsPatternThree(Calc.FunctionFlags flags) { return (flags & (Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.AcceptsArrays)) == (Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.AcceptsArrays); }
	internal static bool IsEmptyFlags(Calc.FunctionFlags flags) { return (flags & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical)) == 0; }
	/// <summary>
	/// Unlike IsPatternTwo, AcceptsArrays is outside the mask, so this is true whether or not it is
	/// set.
	/// </summary>
	internal static bool IsPatternFour(Calc.FunctionFlags flags) { return (flags & (Calc.FunctionFlags.ReturnsReference | Calc.FunctionFlags.ReturnsText | Calc.FunctionFlags.ReturnsLogical | Calc.FunctionFlags.ReturnsNumber)) == Calc.FunctionFlags.ReturnsNumber; }
	/// <summary>
	/// Any negative value also falls in group zero, because only the upper bound is checked.
	/// </summary>
	internal static bool IsGroupZero(Calc.FormulaEvaluator.NodeKind kind) { return (int)kind < 32; }
	internal static bool IsGroupOne(Calc.FormulaEvaluator.NodeKind kind) { return (int)kind >= 32 && (int)kind < 64; }
	internal static bool IsGroupTwo(Calc.FormulaEvaluator.NodeKind kind) { return (int)kind >= 64 && (int)kind < 96; }
	internal static bool IsGroupZeroOrTwo(Calc.FormulaEvaluator.NodeKind kind) { return IsGroupTwo(kind) || IsGroupZero(kind); }

	/// <summary>
	/// The square root of 2π·x²·σ² equals x·σ·√(2π) only when x and σ are positive. With a negative
	/// σ the root still comes out positive.
	/// </summary>
	internal static double LogNormalDensity(double x, double mean, double standardDeviation) {
		// Computes 1/(xσ√(2π)) · exp(−(ln x − μ)²/(2σ²)) with μ = mean and σ = standardDeviation.
		// Math.Log needs x > 0 to give a finite result.
		return 1.0 / Math.Sqrt(2.0 * Math.PI * x * x * standardDeviation * standardDeviation) * Math.Exp(-0.5 * Math.Pow((Math.Log(x) - mean) / standardDeviation, 2.0));
	}

	/// <summary>
	/// Checks the whole of text, from index 0 for text.ᜇ() characters. An empty text therefore
	/// returns false.
	/// </summary>
	internal static bool TryMatchWhole(HeaderCodeMap codes, ref SparseMap text, bool allowDigitStart) {
		return TryMatchRange(codes, ref text, 0, text.ᜇ(), allowDigitStart);
	}

	/// <summary>
	/// Returns true when the span must be rejected: a character outside the allowed set, a lone R
	/// or C, an R or C followed by a number in range, or text that parses as a whole R1C1 address.
	/// Returns false when the span passes, and always for an empty span (length &lt;= 0).
	/// </summary>
	internal static bool TryMatchRange(HeaderCodeMap codes, ref SparseMap text, int start, int length, bool allowDigitStart) {
		if (length > 0) {
			char c = text.ᜄ(start);
			// If the first character fails ᜂ, it can still pass through ᜅ, but only when
			// allowDigitStart is true.
			if (!HeaderCodeMap.ᜂ(c))
				if (!allowDigitStart || !HeaderCodeMap.ᜅ(c)) return true; // not a valid text start column, fail
			char refChar = codes.ᜎ(c);// get ref char
			if (refChar == 'C' || refChar == 'R') {
				if (length == 1) return true;
				// The number test runs only when the character after R or C passes ᜅ. If it does
				// not, or if the number does not parse, the span goes on to the per-character loop
				// below.
				if (HeaderCodeMap.ᜅ(text.ᜄ(start + 1))) {
					TextCursor oTempRef = new TextCursor(codes, text, start + 1, start + length);
					int refnumber;
					if (oTempRef.ᜀ(out refnumber)) {
						// The parsed number is made zero-based before the ChangeTracker check, so
						// "R5" checks 4 with ᜁ and "C5" checks 4 with ᜄ.
						refnumber--;
						if ((refChar == 'R' ? ChangeTracker.ᜁ(refnumber) : ChangeTracker.ᜄ(refnumber)))
							return true;
					}
				}
			}
			bool bIsComplete = TextCursor.ᜃ(c);
			// Every character after the first must pass HeaderCodeMap.ᜁ. bIsComplete is carried
			// through the loop, and each step combines the current character with the one before
			// it.
			for (int i = 1; i < length; i++) {
				char c2 = c;
				c = text.ᜄ(start + i);
				if (!HeaderCodeMap.ᜁ(c)) return true;
				bIsComplete = TextCursor.ᜀ(c, c2, bIsComplete);
			}
			// The R1C1 parse is attempted only when bIsComplete is still true after the last
			// character. Both base offsets passed to it are 0.
			if (bIsComplete) {
				TextCursor oTempRef = new TextCursor(codes, text, start, start + length);
				CellAddress oRefAddress;
				if (oTempRef.ᜀ(0, 0, out oRefAddress, SpreadsheetGear.ReferenceStyle.R1C1)) {
					return true; // reference ranges not accepted.
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Standardizes with z = (x − μ)/σ. When σ is 0, the division gives an infinity or NaN before
	/// StandardNormalCdf is called.
	/// </summary>
	internal static double NormalCdfWithParams(double x, double mean, double standardDeviation) { return StandardNormalCdf((x - mean) / standardDeviation); }
	/// <summary>
	/// Maps a standard quantile z to z·σ + μ, with σ = standardDeviation and μ = mean.
	/// </summary>
	internal static double ScaleAndShift(double probability, double mean, double standardDeviation) { return StandardNormalInverse(probability) * standardDeviation + mean; }
	/// <summary>
	/// The constant is 1/√(2π). At z = 0 the result is that constant, and the result is the same
	/// for z and −z.
	/// </summary>
	internal static double StandardNormalDensity(double z) { return Math.Exp(-(z * z) * 0.5) * 0.3989422804014327; }
	/// <summary>
	/// Dividing by σ keeps the area under the curve at 1. For example, x = 12, μ = 10 and σ = 2
	/// give z = 1 and a result of φ(1)/2.
	/// </summary>
	internal static double NormalDensityWithParams(double x, double mean, double standardDeviation) { return StandardNormalDensity((x - mean) / standardDeviation) / standardDeviation; }
	internal static double StandardNormalCdf(double z) { return NormalMath.ᜇ(z); }

	internal static double StandardNormalInverse(double probability) { return NormalMath.ᜆ(probability); }

	/// <summary>
	/// From sum, sumOfSquares and count: sqrt((Σx² − (Σx)²/n)/(n−1)). For
	/// 1, 2, 3 this is (14 − 36/3)/2 = 1, so the result is 1. Abs keeps a tiny negative from
	/// rounding away from Math.Sqrt, which would return NaN.
	/// </summary>
	internal static double SampleStandardDeviation(double sum, double sumOfSquares, int count) { return Math.Sqrt(Math.Abs((sumOfSquares - sum * sum / count) / (count - 1))); }

	// greater of the two values
	internal static Calc.ValueKind GreaterOf(Calc.ValueKind first, Calc.ValueKind second) { return first >= second ? first : second; }
	/// <summary>
	/// True for MatchKind values of 11 and above.
	/// </summary>
	private static bool IsExtendedErrorCode(Calc.MatchKind kind) { return (int)kind >= 11; }

	/// <summary>
	/// When DEBUG is not defined, the compiler removes every call to these empty methods, and their
	/// arguments are not evaluated.
	/// </summary>
	[Conditional("DEBUG")]
	internal static void TraceOperator(Calc.FormulaEvaluator.NodeKind kind) { }
	[Conditional("DEBUG")]
	internal static void TraceInt(int value) { }
	[Conditional("DEBUG")]
	internal static void TraceMarker() { }
	/// <summary>
	/// The first text child is read for an element, and the value itself for an attribute. navigator is
	/// moved in place by MoveToChild and later by the xml:space walk, so the caller's navigator
	/// does not stay on the node it passed.
	/// </summary>
	private static void ReadXmlTextValue(ref EvalContext.EvalArgs args, Calc.IResultSink sink, XPathNavigator navigator, bool sinkOnly) {
		// An attribute node keeps its own Value. Any other node type moves to its first text
		// child, and if there is none, navigator becomes null, which leads to the #VALUE! branch.
		XPathNodeType a = navigator.NodeType;
		if (a != XPathNodeType.Attribute && !navigator.MoveToChild(XPathNodeType.Text))
			navigator = null;
		// ᜈ runs on sink.foi before any value is appended, whether or not a text node was found.
		sink.foi.ᜈ();
		if (navigator != null) {
			sink.foi.ᜅ(navigator.Value);
			// hmh runs only when foi.ᜀ() is true and no enclosing xml:space="preserve" applies.
			if (sink.foi.ᜀ() && !PreservesWhitespace(navigator))
				sink.foi.hmh();
		}
		// With no text node, or with text that leaves foi empty, the result is #VALUE!. The error
		// also goes to args unless sinkOnly is true.
		if (sink.foi.ᜇ() == 0) {
			sink.ᜃ(SpreadsheetGear.ValueError.Value);
			// When sinkOnly is true, the error is only written to the sink and is not also recorded in
			// args.
			if (!sinkOnly)
				args.ᜀ(SpreadsheetGear.ValueError.Value);
			return;
		}
		// Write number the best we can.
		TextCursor oNumberFormat = new TextCursor(HeaderCodeMap.hiu, sink.foi);
		oNumberFormat.hmr();
		// This attempt counts as a success when its result is anything other than
		// TextCursor.akg.ᜌ.
		if (oNumberFormat.ᜀ(ref sink.foh, false, false) != TextCursor.akg.ᜌ) {
			sink.fot();
			return;
		}
		int iStartCI = 0;
		// The second and third attempts both use args.ᜎ(). iStartCI starts at 0 and is passed by
		// ref to the second attempt.
		if (oNumberFormat.ᜀ(ref sink.foh, ref iStartCI, args.ᜎ(), -1, false)) {
			sink.fot();
			return;
		}
		if (oNumberFormat.ᜀ(ref sink.foh, args.ᜎ())) {
			sink.fot();
			return;
		}
		bool bValue;
		// A boolean is written only if, after hmv, ᜇ() also holds. Otherwise control falls through
		// to fou.
		if (oNumberFormat.ᜀ(out bValue)) {
			oNumberFormat.hmv();
			if (oNumberFormat.ᜇ()) {
				sink.ᜃ(bValue);
				return;
			}
		}
		// Reached when no typed parse succeeded, so the text that stays in foi is handled by fou.
		sink.fou();
	}

	/// <summary>
	/// Walks up from the current node, and the nearest element whose xml:space attribute is
	/// "default" or "preserve" decides the result. Any other value of that attribute is skipped and
	/// the walk goes on. Reaching the root gives false. The URI is the fixed XML namespace that
	/// xml:space belongs to.
	/// </summary>
	private static bool PreservesWhitespace(XPathNavigator navigator) {
		while (true) {
			XPathNodeType nt = navigator.NodeType;
			if (nt != XPathNodeType.Root) {
				if (nt == XPathNodeType.Element && navigator.HasAttributes)
					switch (navigator.GetAttribute("space", "http://www.w3.org/XML/1998/namespace"))
					{
						case "default": return false;
						case "preserve": return true;
					}
			} else return false;
			// The same navigator object is moved, so the caller sees it at the last node visited.
			// From an attribute, MoveToParent goes to its owner element.
			navigator.MoveToParent();
		}
	}

	[Conditional("DEBUG")]
	internal static void TraceCheckpoint() { }

	internal static int EvaluateInt(ref EvalContext.EvalArgs args, Calc.EvalResult operand) { return operand.__n0aa1649a85ae58c783e44402(ref args); }

	internal static double EvaluateDouble(ref EvalContext.EvalArgs args, Calc.EvalResult operand) { return operand.__neaa93b72becc065d0664707f(ref args); }

	/// <summary>
	/// defaultValue is a copy held by this method, so anything the operand writes through the ref
	/// does not reach the caller's variable.
	/// </summary>
	internal static double EvaluateDoubleWithDefault(ref EvalContext.EvalArgs args, Calc.EvalResult operand, double defaultValue) { return operand.__nbfff162cfcd67dc0a3397d8e(ref args, ref defaultValue); }

	internal static bool EvaluateBool(ref EvalContext.EvalArgs args, Calc.EvalResult operand) { return operand.គ(ref args); }

	internal static int EvaluateCount(ref EvalContext.EvalArgs args, Calc.ReadOptions operand) { return operand.ᜠ(ref args); }

	internal static double EvaluateNumeric(ref EvalContext.EvalArgs args, Calc.ReadOptions operand) { return operand.GetNumberValue(ref args); }

	internal static double EvaluateNumericWithArg(ref EvalContext.EvalArgs args, Calc.ReadOptions operand, double argument) { return operand.GetNumberValue(ref args); }

	internal static double EvaluateNumericWithDefault(ref EvalContext.EvalArgs args, Calc.ReadOptions operand, double defaultValue) { return operand.GetNumberValue(ref args); }

	internal static bool EvaluateFlag(ref EvalContext.EvalArgs args, Calc.ReadOptions operand) { return operand.IsTruthy(ref args); }

	/// <summary>
	/// Both tables are indexed directly by month number from 1 to 12, with index 0 as padding. They
	/// differ only at index 2.
	/// </summary>
	private static byte[] DaysInMonth = { 0x00, 0x1f, 0x1c, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f };
	private static byte[] DaysInMonthLeap = { 0x00, 0x1f, 0x1d, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f, 0x1f, 0x1e, 0x1f, 0x1e, 0x1f };
	/// <summary>
	/// Holds seven rows of seven bytes each. new byte[7] zero-fills the first and last rows, and
	/// every row also has 0 at positions 0 and 6.
	/// </summary>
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

		/// <summary>
		/// The base constructor always gets 0xff rather than functionId. The argument counts and
		/// classes are passed through unchanged.
		/// </summary>
		internal FunctionInfo(Calc.ATFuncNum functionId, int minArgCount, int maxArgCount, global::ឞ returnClass, global::ឞ paramClass, global::ឞ[] paramClasses) : base(0xff, minArgCount, maxArgCount, returnClass, paramClass, paramClasses) {
			// Only the ids listed set IsVolatile to true. Every other id leaves it at the default
			// false, and because the field is readonly it cannot change after construction.
			switch (functionId) {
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
				this.IsVolatile = true;
				break;
			}
			// In an unchecked context, the byte cast keeps only the low 8 bits of the ATFuncNum
			// value, and that byte then serves as the FunctionNames index.
			this.FunctionId = (byte)functionId;
			// Sets the inherited member ᜈ from the name table. This requires FunctionNames to have
			// an entry at FunctionId.
			this.ᜈ = FunctionNames[this.FunctionId];
		}
	}
}
