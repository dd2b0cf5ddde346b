/*
 * Looks up spreadsheet function names while formulas are parsed, and converts formula arguments
 * into numbers, booleans or text during calculation. FunctionNameTable is a 256-bucket chained
 * hash table. Its indexer probes the table at the tokenizer's current position and consumes a name
 * only when the following parenthesis check succeeds; otherwise it rewinds the tokenizer. The
 * static constructor fills a 383-slot name array indexed by function number. ComplexOperation
 * evaluates an argument into an operand node, then runs one of the Read* loops, which call Resolve
 * until the node reaches a kind they handle. Values that can't be converted are recorded as an
 * error and read as a neutral value.
 */
using System;
using System.Diagnostics;
using SpreadsheetGear;

internal partial class BondFunctions
{
  #region class FunctionInfo

  internal partial class FunctionInfo
  {
    #region struct FunctionNameTable

    /// <summary>
    /// A struct with a lazily created array, so a default instance has no buckets until the first
    /// Add that allocates them.
    /// </summary>
    internal struct FunctionNameTable
    {
      #region Private Data Members

      /// <summary>
      /// Each slot heads a singly linked chain threaded through FunctionInfo.NextEntry; a slot
      /// stays null until a function hashes to it.
      /// </summary>
      private FunctionInfo[] buckets;
      /// <summary>
      /// Must stay a power of two so that BucketMask, 255 here, reduces any hash to 0..255 with a
      /// single AND.
      /// </summary>
      private const int BucketCount = 256;
      private const int BucketMask = BucketCount - 1;

      #endregion

      /// <summary>
      /// Returns the function whose name starts at the tokenizer position, or null. On success the
      /// tokenizer has moved past the name and its parenthesis; on failure it is back where it
      /// started. buckets is read without a null check, so an Add that allocates must have run
      /// first.
      /// </summary>
      internal FunctionInfo this[FormulaTokenizer chars]
      {
        get
        {
          // Saved so a failed lookup can restore the caller's position exactly, leading whitespace
          // included.
          int startIndex = chars.GetPosition();
          chars.SkipWhitespace();
          // Candidates that fail only the parenthesis check rewind here, not to startIndex, so the
          // next candidate is matched against the same first character.
          int whitespaceEndIndex = chars.GetPosition();
          // The bucket comes from the character-based value masked to 0..255. An entry can be
          // found only if HashString(name) & BucketMask in Add lands in the same bucket.
          for (FunctionInfo function = buckets[chars.CharToUpperIfMatchesANdZ() & BucketMask]; function != null; function = function.NextEntry)
          {
            // When this call succeeds it advances the tokenizer past the name, which is why a
            // later failure must rewind.
            if (chars.MatchAndAdvanceToValidOperatorChar(function.Name))
            {
              // A name match alone is not enough. The result also depends on this parenthesis
              // check, so a bare name that fails it continues the chain walk.
              if (chars.MovePastMatchingClosingParenIfOpenParen())
                return function;
              // Undoes the name match before the next entry in the chain is tried.
              chars.SetPosition(whitespaceEndIndex);
            }
          }
          // No entry matched, so the whitespace skip is undone as well and the caller sees an
          // untouched tokenizer.
          chars.SetPosition(startIndex);
          return null;
        }
      }

      /// <summary>
      /// Pushes the function onto the front of its bucket's chain. A function added later is
      /// therefore tried before earlier ones with the same hash, and shadows an earlier entry with
      /// the same name.
      /// </summary>
      internal void Add(FunctionInfo function)
      {
        // The function numbered 379, registered below as "RTD", is never put in the table, so the
        // indexer can never return it.
        if (function.FunctionId != 379)
        {
          // Lazy allocation is the only place buckets is created; if every Add is for 379, buckets
          // stays null.
          if (buckets == null)
            buckets = new FunctionInfo[BucketCount];
          // The same mask as the indexer keeps the index in 0..255 whatever sign or size the hash
          // has.
          int index = HashOps.HashString(function.Name) & BucketMask;
          // Linking before storing keeps the old chain reachable; reversing these two lines would
          // lose every earlier entry in the bucket.
          function.NextEntry = buckets[index];
          buckets[index] = function;
        }
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Stores a display name at the slot given by the function number. The number must be below the
    /// 383 slots created in the static constructor, or the store throws IndexOutOfRangeException.
    /// </summary>
    private static void Register(FuncNum funcNum, string name)
    {
      // The enum goes through short before widening to int; for the values used here (0..382) this
      // equals the plain numeric value.
      int index = (short)funcNum;
      functionNames[index] = name;
    }

    #endregion

    #region Constructor, Destructor and Initialization

    /// <summary>
    /// Runs once, before the first use of FunctionInfo, so functionNames is complete by the time
    /// any name is read.
    /// </summary>
    static FunctionInfo()
    {
      // 383 slots cover numbers 0 through 382, the highest registered below; numbers with no
      // Register call keep a null name.
      functionNames = new string[383];
      // Order of calls doesn't matter, since each writes its own slot; 255 is listed first but
      // lands at index 255 like any other.
      Register((FuncNum)255, "Addin");
      Register((FuncNum)  0, "COUNT");
      Register((FuncNum)  1, "IF");
      Register((FuncNum)  2, "ISNA");
      Register((FuncNum)  3, "ISERROR");
      Register((FuncNum)  4, "SUM");
      Register((FuncNum)  5, "AVERAGE");
      Register((FuncNum)  6, "MIN");
      Register((FuncNum)  7, "MAX");
      Register((FuncNum)  8, "ROW");
      Register((FuncNum)  9, "COLUMN");
      Register((FuncNum) 10, "NA");
      Register((FuncNum) 11, "NPV");
      Register((FuncNum) 12, "STDEV");
      Register((FuncNum) 13, "DOLLAR");
      Register((FuncNum) 204, "USDOLLAR");
      Register((FuncNum) 14, "FIXED");
      Register((FuncNum) 15, "SIN");
      Register((FuncNum) 16, "COS");
      Register((FuncNum) 17, "TAN");
      Register((FuncNum) 18, "ATAN");
      Register((FuncNum) 19, "PI");
      Register((FuncNum) 20, "SQRT");
      Register((FuncNum) 21, "EXP");
      Register((FuncNum) 22, "LN");
      Register((FuncNum) 23, "LOG10");
      Register((FuncNum) 24, "ABS");
      Register((FuncNum) 25, "INT");
      Register((FuncNum) 26, "SIGN");
      Register((FuncNum) 27, "ROUND");
      Register((FuncNum) 28, "LOOKUP");
      Register((FuncNum) 29, "INDEX");
      Register((FuncNum) 30, "REPT");
      Register((FuncNum) 31, "MID");
      Register((FuncNum) 32, "LEN");
      Register((FuncNum) 33, "VALUE");
      Register((FuncNum) 34, "TRUE");
      Register((FuncNum) 35, "FALSE");
      Register((FuncNum) 36, "AND");
      Register((FuncNum) 37, "OR");
      Register((FuncNum) 38, "NOT");
      Register((FuncNum) 39, "MOD");
      Register((FuncNum) 40, "DCOUNT");
      Register((FuncNum) 41, "DSUM");
      Register((FuncNum) 42, "DAVERAGE");
      Register((FuncNum) 43, "DMIN");
      Register((FuncNum) 44, "DMAX");
      Register((FuncNum) 45, "DSTDEV");
      Register((FuncNum) 46, "VAR");
      Register((FuncNum) 47, "DVAR");
      Register((FuncNum) 48, "TEXT");
      Register((FuncNum) 49, "LINEST");
      Register((FuncNum) 50, "TREND");
      Register((FuncNum) 51, "LOGEST");
      Register((FuncNum) 52, "GROWTH");
      Register((FuncNum) 56, "PV");
      Register((FuncNum) 57, "FV");
      Register((FuncNum) 58, "NPER");
      Register((FuncNum) 59, "PMT");
      Register((FuncNum) 60, "RATE");
      Register((FuncNum) 61, "MIRR");
      Register((FuncNum) 62, "IRR");
      Register((FuncNum) 63, "RAND");
      Register((FuncNum) 64, "MATCH");
      Register((FuncNum) 65, "DATE");
      Register((FuncNum) 66, "TIME");
      Register((FuncNum) 67, "DAY");
      Register((FuncNum) 68, "MONTH");
      Register((FuncNum) 69, "YEAR");
      Register((FuncNum) 70, "WEEKDAY");
      Register((FuncNum) 71, "HOUR");
      Register((FuncNum) 72, "MINUTE");
      Register((FuncNum) 73, "SECOND");
      Register((FuncNum) 74, "NOW");
      Register((FuncNum) 75, "AREAS");
      Register((FuncNum) 76, "ROWS");
      Register((FuncNum) 77, "COLUMNS");
      Register((FuncNum) 78, "OFFSET");
      Register((FuncNum) 82, "SEARCH");
      Register((FuncNum) 83, "TRANSPOSE");
      Register((FuncNum) 86, "TYPE");
      Register((FuncNum) 97, "ATAN2");
      Register((FuncNum) 98, "ASIN");
      Register((FuncNum) 99, "ACOS");
      Register((FuncNum) 100, "CHOOSE");
      Register((FuncNum) 101, "HLOOKUP");
      Register((FuncNum) 102, "VLOOKUP");
      Register((FuncNum) 105, "ISREF");
      Register((FuncNum) 109, "LOG");
      Register((FuncNum) 111, "CHAR");
      Register((FuncNum) 112, "LOWER");
      Register((FuncNum) 113, "UPPER");
      Register((FuncNum) 114, "PROPER");
      Register((FuncNum) 115, "LEFT");
      Register((FuncNum) 116, "RIGHT");
      Register((FuncNum) 117, "EXACT");
      Register((FuncNum) 118, "TRIM");
      Register((FuncNum) 119, "REPLACE");
      Register((FuncNum) 120, "SUBSTITUTE");
      Register((FuncNum) 121, "CODE");
      Register((FuncNum) 124, "FIND");
      Register((FuncNum) 125, "CELL");
      Register((FuncNum) 126, "ISERR");
      Register((FuncNum) 127, "ISTEXT");
      Register((FuncNum) 128, "ISNUMBER");
      Register((FuncNum) 129, "ISBLANK");
      Register((FuncNum) 130, "T");
      Register((FuncNum) 131, "N");
      Register((FuncNum) 140, "DATEVALUE");
      Register((FuncNum) 141, "TIMEVALUE");
      Register((FuncNum) 142, "SLN");
      Register((FuncNum) 143, "SYD");
      Register((FuncNum) 144, "DDB");
      Register((FuncNum) 148, "INDIRECT");
      Register((FuncNum) 150, "CALL");
      Register((FuncNum) 162, "CLEAN");
      Register((FuncNum) 163, "MDETERM");
      Register((FuncNum) 164, "MINVERSE");
      Register((FuncNum) 165, "MMULT");
      Register((FuncNum) 167, "IPMT");
      Register((FuncNum) 168, "PPMT");
      Register((FuncNum) 169, "COUNTA");
      Register((FuncNum) 183, "PRODUCT");
      Register((FuncNum) 184, "FACT");
      Register((FuncNum) 189, "DPRODUCT");
      Register((FuncNum) 190, "ISNONTEXT");
      Register((FuncNum) 193, "STDEVP");
      Register((FuncNum) 194, "VARP");
      Register((FuncNum) 195, "DSTDEVP");
      Register((FuncNum) 196, "DVARP");
      Register((FuncNum) 197, "TRUNC");
      Register((FuncNum) 198, "ISLOGICAL");
      Register((FuncNum) 199, "DCOUNTA");
      Register((FuncNum) 205, "FINDB");
      Register((FuncNum) 206, "SEARCHB");
      Register((FuncNum) 207, "REPLACEB");
      Register((FuncNum) 208, "LEFTB");
      Register((FuncNum) 209, "RIGHTB");
      Register((FuncNum) 210, "MIDB");
      Register((FuncNum) 211, "LENB");
      Register((FuncNum) 212, "ROUNDUP");
      Register((FuncNum) 213, "ROUNDDOWN");
      Register((FuncNum) 214, "ASC");
      Register((FuncNum) 215, "DBCS");
      Register((FuncNum) 216, "RANK");
      Register((FuncNum) 219, "ADDRESS");
      Register((FuncNum) 220, "DAYS360");
      Register((FuncNum) 221, "TODAY");
      Register((FuncNum) 222, "VDB");
      Register((FuncNum) 227, "MEDIAN");
      Register((FuncNum) 228, "SUMPRODUCT");
      Register((FuncNum) 229, "SINH");
      Register((FuncNum) 230, "COSH");
      Register((FuncNum) 231, "TANH");
      Register((FuncNum) 232, "ASINH");
      Register((FuncNum) 233, "ACOSH");
      Register((FuncNum) 234, "ATANH");
      Register((FuncNum) 235, "DGET");
      Register((FuncNum) 244, "INFO");
      Register((FuncNum) 247, "DB");
      Register((FuncNum) 252, "FREQUENCY");
      Register((FuncNum) 261, "ERROR.TYPE");
      Register((FuncNum) 267, "REGISTERID");
      Register((FuncNum) 269, "AVEDEV");
      Register((FuncNum) 270, "BETADIST");
      Register((FuncNum) 271, "GAMMALN");
      Register((FuncNum) 272, "BETAINV");
      Register((FuncNum) 273, "BINOMDIST");
      Register((FuncNum) 274, "CHIDIST");
      Register((FuncNum) 275, "CHIINV");
      Register((FuncNum) 276, "COMBIN");
      Register((FuncNum) 277, "CONFIDENCE");
      Register((FuncNum) 278, "CRITBINOM");
      Register((FuncNum) 279, "EVEN");
      Register((FuncNum) 280, "EXPONDIST");
      Register((FuncNum) 281, "FDIST");
      Register((FuncNum) 282, "FINV");
      Register((FuncNum) 283, "FISHER");
      Register((FuncNum) 284, "FISHERINV");
      Register((FuncNum) 285, "FLOOR");
      Register((FuncNum) 286, "GAMMADIST");
      Register((FuncNum) 287, "GAMMAINV");
      Register((FuncNum) 288, "CEILING");
      Register((FuncNum) 289, "HYPGEOMDIST");
      Register((FuncNum) 290, "LOGNORMDIST");
      Register((FuncNum) 291, "LOGINV");
      Register((FuncNum) 292, "NEGBINOMDIST");
      Register((FuncNum) 293, "NORMDIST");
      Register((FuncNum) 294, "NORMSDIST");
      Register((FuncNum) 295, "NORMINV");
      Register((FuncNum) 296, "NORMSINV");
      Register((FuncNum) 297, "STANDARDIZE");
      Register((FuncNum) 298, "ODD");
      Register((FuncNum) 299, "PERMUT");
      Register((FuncNum) 300, "POISSON");
      Register((FuncNum) 301, "TDIST");
      Register((FuncNum) 302, "WEIBULL");
      Register((FuncNum) 303, "SUMXMY2");
      Register((FuncNum) 304, "SUMX2MY2");
      Register((FuncNum) 305, "SUMX2PY2");
      Register((FuncNum) 306, "CHITEST");
      Register((FuncNum) 307, "CORREL");
      Register((FuncNum) 308, "COVAR");
      Register((FuncNum) 309, "FORECAST");
      Register((FuncNum) 310, "FTEST");
      Register((FuncNum) 311, "INTERCEPT");
      Register((FuncNum) 312, "PEARSON");
      Register((FuncNum) 313, "RSQ");
      Register((FuncNum) 314, "STEYX");
      Register((FuncNum) 315, "SLOPE");
      Register((FuncNum) 316, "TTEST");
      Register((FuncNum) 317, "PROB");
      Register((FuncNum) 318, "DEVSQ");
      Register((FuncNum) 319, "GEOMEAN");
      Register((FuncNum) 320, "HARMEAN");
      Register((FuncNum) 321, "SUMSQ");
      Register((FuncNum) 322, "KURT");
      Register((FuncNum) 323, "SKEW");
      Register((FuncNum) 324, "ZTEST");
      Register((FuncNum) 325, "LARGE");
      Register((FuncNum) 326, "SMALL");
      Register((FuncNum) 327, "QUARTILE");
      Register((FuncNum) 328, "PERCENTILE");
      Register((FuncNum) 329, "PERCENTRANK");
      Register((FuncNum) 330, "MODE");
      Register((FuncNum) 331, "TRIMMEAN");
      Register((FuncNum) 332, "TINV");
      Register((FuncNum) 336, "CONCATENATE");
      Register((FuncNum) 337, "POWER");
      Register((FuncNum) 342, "RADIANS");
      Register((FuncNum) 343, "DEGREES");
      Register((FuncNum) 344, "SUBTOTAL");
      Register((FuncNum) 345, "SUMIF");
      Register((FuncNum) 346, "COUNTIF");
      Register((FuncNum) 347, "COUNTBLANK");
      Register((FuncNum) 350, "ISPMT");
      Register((FuncNum) 351, "DATEDIF");
      Register((FuncNum) 352, "DATESTRING");
      Register((FuncNum) 353, "NUMBERSTRING");
      Register((FuncNum) 354, "ROMAN");
      Register((FuncNum) 358, "GETPIVOTDATA");
      Register((FuncNum) 359, "HYPERLINK");
      Register((FuncNum) 360, "PHONETIC");
      Register((FuncNum) 361, "AVERAGEA");
      Register((FuncNum) 362, "MAXA");
      Register((FuncNum) 363, "MINA");
      Register((FuncNum) 364, "STDEVPA");
      Register((FuncNum) 365, "VARPA");
      Register((FuncNum) 366, "STDEVA");
      Register((FuncNum) 367, "VARA");
      Register((FuncNum) 379, "RTD");
      Register((FuncNum) 380, "ISect");
      Register((FuncNum) 381, "Range");
      Register((FuncNum) 382, "Union");
    }

    #endregion

    internal string GetFunctionName()
    {
      return this.Name;
    }

    /// <summary>
    /// Returns the argument class for position iArg. Positions covered by ParamClasses get their
    /// own entry, and every later position shares ParamClass. For example, with ParamClasses of
    /// length 2, iArg 0 and 1 read the array and iArg 5 gets ParamClass.
    /// </summary>
    internal ArgumentType GetValue(int iArg)
    {
      return iArg < this.ParamClasses.Length ? this.ParamClasses[iArg] : this.ParamClass;
    }
  }

  #endregion

  #region class ComplexOperation

  internal partial class ComplexOperation : FunctionExpression
  {
    internal ComplexOperation(FormulaCompiler compiler, CalcKind.NodeKind nodeKind, FunctionFlags flags, Argument[] args, Argument operandArg)
      : base(compiler, nodeKind, flags, args, operandArg)
    {
    }

    /// <summary>
    /// Evaluates the argument as a strict number and returns whatever int ctx.SetValue produces
    /// from it. The four EvaluateToInt* wrappers differ only in which double evaluator they call.
    /// </summary>
    internal int EvaluateToInt(ref FormulaCompiler.CalcContext ctx, Argument bmshl)
    {
      return ctx.SetValue(EvaluateToDouble(ref ctx, bmshl));
    }

    internal int EvaluateToIntLenient(ref FormulaCompiler.CalcContext ctx, Argument bmshl)
    {
      return ctx.SetValue(EvaluateToDoubleLenient(ref ctx, bmshl));
    }

    internal int EvaluateToIntWithDefault(ref FormulaCompiler.CalcContext ctx, Argument bmshl, double min)
    {
      return ctx.SetValue(EvaluateToDoubleWithDefault(ref ctx, bmshl, min));
    }

    internal int EvaluateToIntWithDefaultLenient(ref FormulaCompiler.CalcContext ctx, Argument bmshl, double min)
    {
      return ctx.SetValue(EvaluateToDoubleWithDefaultLenient(ref ctx, bmshl, min));
    }

    /// <summary>
    /// Shared shape of the EvaluateTo* methods: take a scratch node from ctx, fill it from the
    /// argument, read it, then give the node back. GetNode and ReleaseNode must stay paired, and
    /// the read must finish before the release.
    /// </summary>
    internal double EvaluateToDouble(ref FormulaCompiler.CalcContext ctx, Argument bmshl)
    {
      // Runs before the node is taken, so a failed check leaves no node checked out.
      ctx.VerifyNotNestedSheet();
      IOperand node = ctx.GetNode();
      // Arguments reporting ReturnsNumber push their value straight into the node; others go
      // through PrepareChild. For ComplexOperation the two are the same because PushOperand below
      // forwards to PrepareChild.
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, node);
      else
        bmshl.PrepareChild(ref ctx, node);
      // The value is copied into a local before ReleaseNode, so reusing the node afterwards cannot
      // change the result.
      double result = ReadNumber(ref ctx, node);
      ctx.ReleaseNode();
      return result;
    }

    internal double EvaluateToDoubleLenient(ref FormulaCompiler.CalcContext ctx, Argument bmshl)
    {
      ctx.VerifyNotNestedSheet();
      IOperand node = ctx.GetNode();
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, node);
      else
        bmshl.PrepareChild(ref ctx, node);
      // The lenient reader accepts Level3 values as 1.0 or 0.0, where the strict ReadNumber
      // reports a #VALUE error.
      double result = ReadNumberOrBool(ref ctx, node);
      ctx.ReleaseNode();
      return result;
    }

    internal double EvaluateToDoubleWithDefault(ref FormulaCompiler.CalcContext ctx, Argument bmshl, double min)
    {
      ctx.VerifyNotNestedSheet();
      IOperand node = ctx.GetNode();
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, node);
      else
        bmshl.PrepareChild(ref ctx, node);
      // The emptiness check happens before any conversion, so an empty argument yields min without
      // going through the Read* loop at all.
      double result = node.IsEmpty() ? min : ReadNumber(ref ctx, node);
      ctx.ReleaseNode();
      return result;
    }

    internal double EvaluateToDoubleWithDefaultLenient(ref FormulaCompiler.CalcContext ctx, Argument bmshl, double min)
    {
      ctx.VerifyNotNestedSheet();
      IOperand node = ctx.GetNode();
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, node);
      else
        bmshl.PrepareChild(ref ctx, node);
      double result = node.IsEmpty() ? min : ReadNumberOrBool(ref ctx, node);
      ctx.ReleaseNode();
      return result;
    }

    internal bool EvaluateToBool(ref FormulaCompiler.CalcContext ctx, Argument bmshl)
    {
      ctx.VerifyNotNestedSheet();
      IOperand node = ctx.GetNode();
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, node);
      else
        bmshl.PrepareChild(ref ctx, node);
      // Numbers convert to true when non-zero, while Level2 values become a #VALUE error and
      // false; see ReadBool.
      bool result = ReadBool(ref ctx, node);
      ctx.ReleaseNode();
      return result;
    }

    /// <summary>
    /// Unlike the EvaluateTo* methods, this writes into a node supplied and owned by the caller and
    /// takes no scratch node, so nothing is released here.
    /// </summary>
    internal void EvaluateArgument(ref FormulaCompiler.CalcContext ctx, Argument bmshl, IOperand parent)
    {
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, parent);
      else
        bmshl.PrepareChild(ref ctx, parent);
      // Only Level2 values pass unchanged; any other kind leaves an error behind, as ReadText
      // shows.
      ReadText(ref ctx, parent);
    }

    internal void EvaluateArgumentAsRange(ref FormulaCompiler.CalcContext ctx, Argument bmshl, IOperand parent)
    {
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, parent);
      else
        bmshl.PrepareChild(ref ctx, parent);
      // Same as EvaluateArgument except the read accepts more kinds and turns a Level0 node into
      // the text "0".
      ReadTextOrZero(ref ctx, parent);
    }

    /// <summary>
    /// Evaluates into the caller's node and only makes sure it is resolved, without converting its
    /// value to any type.
    /// </summary>
    internal void EvaluateArgumentAndRelease(ref FormulaCompiler.CalcContext ctx, Argument bmshl, IOperand parent)
    {
      if (bmshl.ReturnsNumber())
        bmshl.PushOperand(ref ctx, parent);
      else
        bmshl.PrepareChild(ref ctx, parent);
      // The check avoids a second Resolve on a node that is already resolved.
      if (!parent.IsResolved())
        parent.Resolve(ref ctx);
    }

    /// <summary>
    /// Empty hook; calls to it and to TracePair are dropped from builds that don't define DEBUG, so
    /// their arguments are not even evaluated there.
    /// </summary>
    [Conditional("DEBUG")]
    internal void TraceIndex(int domain)
    {
    }

    [Conditional("DEBUG")]
    internal void TracePair(int domain1, int domain2)
    {
    }

    /// <summary>
    /// The EvaluateNodeToInt* methods read a node the caller already filled, with no
    /// GetNode/ReleaseNode, and pass the double through ctx.SetValue.
    /// </summary>
    internal int EvaluateNodeToInt(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      return ctx.SetValue(ReadNumber(ref ctx, parent));
    }

    internal int EvaluateNodeToIntWithDefault(ref FormulaCompiler.CalcContext ctx, IOperand parent, double min)
    {
      return ctx.SetValue(ReadNumberOrDefault(ref ctx, parent, min));
    }

    internal int EvaluateNodeToIntLenient(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      return ctx.SetValue(ReadNumberOrBool(ref ctx, parent));
    }

    internal int EvaluateNodeToIntLenientWithDefault(ref FormulaCompiler.CalcContext ctx, IOperand parent, double min)
    {
      return ctx.SetValue(ReadNumberOrDefaultBool(ref ctx, parent, min));
    }

    /// <summary>
    /// Strict numeric read. Level0 gives 0, Level1 gives its number, and Level2 is converted and
    /// kept only if it becomes a number. Level4 passes its own error on, and Level3 becomes #VALUE.
    /// Every error path returns 0.0, so callers must check the error state rather than the value.
    /// </summary>
    internal double ReadNumber(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      // Any kind not listed in the switch drops to Resolve and the loop retries. It ends only once
      // Resolve produces a handled kind.
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level0:
            return 0.0;
          case ResultKind.Level1:
            return parent.NumberValue;
          // Conversion is attempted with all flags; if the result still isn't a number the node is
          // marked #VALUE.
          case ResultKind.Level2:
            ((CellValue2)parent).EvaluateWithFlags(ref ctx, CellValue2.ConversionFlags.All);
            if (parent.IsNumber())
              return parent.NumberValue;
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
          // Re-sets the node's existing error through CellValue2.SetError, so it goes through the
          // same path as newly raised errors.
          case ResultKind.Level4:
            ((CellValue2)parent).SetError(ref ctx, parent.GetError());
            return 0.0;
          case ResultKind.Level3:
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Same as ReadNumber except Level3 is accepted, being rewritten in the node as 1.0 or 0.0
    /// before it is read back.
    /// </summary>
    internal double ReadNumberOrBool(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level0:
            return 0.0;
          case ResultKind.Level1:
            return parent.NumberValue;
          case ResultKind.Level2:
            ((CellValue2)parent).EvaluateWithFlags(ref ctx, CellValue2.ConversionFlags.All);
            // This branch tests GetResolvedKind against Level1 where the other readers call
            // IsNumber.
            if (parent.GetResolvedKind() == ResultKind.Level1)
              return parent.NumberValue;
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
          case ResultKind.Level4:
            ((CellValue2)parent).SetError(ref ctx, parent.GetError());
            return 0.0;
          // The replacement changes the node itself, so later reads of the same node see a number
          // rather than a Level3 value.
          case ResultKind.Level3:
            ((CellValue2)parent).ReplaceWithNumber(parent.GetLogical() ? 1.0 : 0.0);
            return parent.GetNumber();
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Like ReadNumber, but Level0 yields the caller's min instead of 0. For example, with min 1, a
    /// Level0 argument reads as 1.
    /// </summary>
    internal double ReadNumberOrDefault(ref FormulaCompiler.CalcContext ctx, IOperand parent, double min)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level1:
            return parent.NumberValue;
          case ResultKind.Level2:
            ((CellValue2)parent).EvaluateWithFlags(ref ctx, CellValue2.ConversionFlags.All);
            if (parent.IsNumber())
              return parent.NumberValue;
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
          case ResultKind.Level0:
            return min;
          // The error goes onto ctx directly, not onto the node as in ReadNumber.
          case ResultKind.Level4:
            ctx.SetError(parent.GetError());
            return 0.0;
          case ResultKind.Level3:
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Combines the two variants: Level0 yields min and Level3 becomes 1.0 or 0.0. Level4 keeps its
    /// error on the node through StoreError.
    /// </summary>
    internal double ReadNumberOrDefaultBool(ref FormulaCompiler.CalcContext ctx, IOperand parent, double min)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level1:
            return parent.NumberValue;
          case ResultKind.Level2:
            ((CellValue2)parent).EvaluateWithFlags(ref ctx, CellValue2.ConversionFlags.All);
            if (parent.IsNumber())
              return parent.NumberValue;
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
          case ResultKind.Level0:
            return min;
          case ResultKind.Level4:
            parent.StoreError(parent.GetError());
            return 0.0;
          case ResultKind.Level3:
            ((CellValue2)parent).ReplaceWithNumber(parent.GetLogical() ? 1.0 : 0.0);
            return parent.NumberValue;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Boolean read. Level3 gives its logical value, Level1 is true when non-zero (so 0.5 is true
    /// and 0 false), and Level0 is false. Level2 is a #VALUE error, and Level4 passes its error
    /// value to ctx.
    /// </summary>
    internal bool ReadBool(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level0:
            return false;
          case ResultKind.Level3:
            return parent.GetLogical();
          case ResultKind.Level1:
            return parent.NumberValue != 0.0;
          case ResultKind.Level4:
            ctx.SetError(parent.GetErrorValue());
            return false;
          case ResultKind.Level2:
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return false;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Text read that accepts only Level2 unchanged. Level0 and Level1 become #N/A, Level3 becomes
    /// #VALUE, and Level4 copies its error value to ctx.
    /// </summary>
    internal void ReadText(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level2:
            return;
          case ResultKind.Level0:
          case ResultKind.Level1:
            ((CellValue2)parent).SetError(ref ctx, ValueError.NA);
            return;
          case ResultKind.Level3:
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return;
          case ResultKind.Level4:
            ctx.SetError(parent.GetErrorValue());
            return;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Accepts Level1, Level2 and Level3 as they are and only rewrites Level0, replacing it with
    /// the text "0".
    /// </summary>
    internal void ReadTextOrZero(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level1:
          case ResultKind.Level2:
          case ResultKind.Level3:
            return;
          case ResultKind.Level4:
            ctx.SetError(parent.GetErrorValue());
            return;
          // Writes the text into the node, so a Level0 argument is seen as the string "0" from
          // here on.
          case ResultKind.Level0:
            parent.SetText("0");
            return;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Numeric read in which Level0 and Level3 both become #VALUE. Level4 keeps its error on the
    /// node via StoreError, and every error path returns 0.0.
    /// </summary>
    internal double ReadNumberOrZero(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      while (true)
      {
        switch (parent.GetKind())
        {
          case ResultKind.Level1:
            return parent.NumberValue;
          case ResultKind.Level2:
            ((CellValue2)parent).EvaluateWithFlags(ref ctx, CellValue2.ConversionFlags.All);
            if (parent.IsNumber())
              return parent.NumberValue;
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
          case ResultKind.Level0:
          case ResultKind.Level3:
            ((CellValue2)parent).SetError(ref ctx, ValueError.Value);
            return 0.0;
          case ResultKind.Level4:
            parent.StoreError(parent.GetErrorValue());
            return 0.0;
        }
        parent.Resolve(ref ctx);
      }
    }

    /// <summary>
    /// Forwarding here makes the ReturnsNumber branch in the evaluators behave the same as
    /// PrepareChild for this type.
    /// </summary>
    internal override void PushOperand(ref FormulaCompiler.CalcContext ctx, IOperand parent)
    {
      PrepareChild(ref ctx, parent);
    }

    /// <summary>
    /// Clones the operand and arguments through helper. When neither changes, the original node is
    /// reused instead of building a copy.
    /// </summary>
    internal override Argument CloneWith(RecordContext helper)
    {
      Argument clonedOperand = this.operand.CloneWith(helper);
      Argument[] clonedArgs = helper.Clone(this.arguments);
      // The test compares references, so the original is reused only when helper.Clone hands back
      // the same array instance and the operand clone is the same object.
      if (clonedOperand == this.operand && clonedArgs == this.arguments)
        return this;
      // The new node gets helper's owner and this node's kind, and is returned through helper.Add,
      // so callers receive whatever helper.Add returns for it.
      Argument complexOperation = CreateFunction(helper.GetOwner(), GetNodeKind(), clonedArgs, clonedOperand);
      return helper.Add(complexOperation);
    }
  }

  #endregion
}
