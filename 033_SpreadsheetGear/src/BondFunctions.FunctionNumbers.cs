/*
 * Gives spreadsheet functions fixed numeric identifiers and declares small supporting types nested
 * in BondFunctions. These are an evaluator contract, option and toggle enums, a 16-bit flag set
 * with masks, an integer predicate and a fifteen-member result kind. The identifiers are set
 * explicitly and leave gaps, so a function's number comes from its listed constant, not from its
 * place in the list. Some names share a value to mark where a numbering range ends. FunctionCount
 * sits one past the highest identifier, so it can size a table indexed by FuncNum.
 */
using System;

internal partial class BondFunctions
{
    /// <summary>
    /// Backed by short, so every value must fit in -32768..32767. Values skip numbers (52 is
    /// followed by 56), so not every integer below FunctionCount names a function.
    /// </summary>
    internal enum FuncNum : short
    {
        COUNT = 0,
        IF = 1,
        ISNA = 2,
        ISERROR = 3,
        SUM = 4,
        AVERAGE = 5,
        MIN = 6,
        MAX = 7,
        ROW = 8,
        COLUMN = 9,
        NA = 10,
        NPV = 11,
        STDEV = 12,
        DOLLAR = 13,
        FIXED = 14,
        SIN = 15,
        COS = 16,
        TAN = 17,
        ATAN = 18,
        PI = 19,
        SQRT = 20,
        EXP = 21,
        LN = 22,
        LOG10 = 23,
        ABS = 24,
        INT = 25,
        SIGN = 26,
        ROUND = 27,
        LOOKUP = 28,
        INDEX = 29,
        REPT = 30,
        MID = 31,
        LEN = 32,
        VALUE = 33,
        TRUE = 34,
        FALSE = 35,
        AND = 36,
        OR = 37,
        NOT = 38,
        MOD = 39,
        DCOUNT = 40,
        DSUM = 41,
        DAVERAGE = 42,
        DMIN = 43,
        DMAX = 44,
        DSTDEV = 45,
        VAR = 46,
        DVAR = 47,
        TEXT = 48,
        LINEST = 49,
        TREND = 50,
        LOGEST = 51,
        GROWTH = 52,
        PV = 56,
        FV = 57,
        NPER = 58,
        PMT = 59,
        RATE = 60,
        MIRR = 61,
        IRR = 62,
        RAND = 63,
        MATCH = 64,
        DATE = 65,
        TIME = 66,
        DAY = 67,
        MONTH = 68,
        YEAR = 69,
        WEEKDAY = 70,
        HOUR = 71,
        MINUTE = 72,
        SECOND = 73,
        NOW = 74,
        AREAS = 75,
        ROWS = 76,
        COLUMNS = 77,
        OFFSET = 78,
        SEARCH = 82,
        TRANSPOSE = 83,
        TYPE = 86,
        ATAN2 = 97,
        ASIN = 98,
        ACOS = 99,
        CHOOSE = 100,
        HLOOKUP = 101,
        VLOOKUP = 102,
        LINKS = 103,
        INPUT = 104,
        ISREF = 105,
        LOG = 109,
        CHAR = 111,
        LOWER = 112,
        UPPER = 113,
        PROPER = 114,
        LEFT = 115,
        RIGHT = 116,
        EXACT = 117,
        TRIM = 118,
        REPLACE = 119,
        SUBSTITUTE = 120,
        CODE = 121,
        FIND = 124,
        CELL = 125,
        ISERR = 126,
        ISTEXT = 127,
        ISNUMBER = 128,
        ISBLANK = 129,
        T = 130,
        N = 131,
        DATEVALUE = 140,
        TIMEVALUE = 141,
        SLN = 142,
        SYD = 143,
        DDB = 144,
        INDIRECT = 148,
        CALL = 150,
        CLEAN = 162,
        MDETERM = 163,
        MINVERSE = 164,
        MMULT = 165,
        IPMT = 167,
        PPMT = 168,
        COUNTA = 169,
        PRODUCT = 183,
        FACT = 184,
        DPRODUCT = 189,
        ISNONTEXT = 190,
        STDEVP = 193,
        VARP = 194,
        DSTDEVP = 195,
        DVARP = 196,
        TRUNC = 197,
        ISLOGICAL = 198,
        DCOUNTA = 199,
        USDOLLAR = 204,
        FINDB = 205,
        SEARCHB = 206,
        REPLACEB = 207,
        LEFTB = 208,
        RIGHTB = 209,
        MIDB = 210,
        LENB = 211,
        ROUNDUP = 212,
        ROUNDDOWN = 213,
        ASC = 214,
        DBCS = 215,
        RANK = 216,
        ADDRESS = 219,
        DAYS360 = 220,
        TODAY = 221,
        VDB = 222,
        MEDIAN = 227,
        SUMPRODUCT = 228,
        SINH = 229,
        COSH = 230,
        TANH = 231,
        ASINH = 232,
        ACOSH = 233,
        ATANH = 234,
        DGET = 235,
        INFO = 244,
        DB = 247,
        FREQUENCY = 252,

        /// <summary>
        /// Addin takes 255, between FREQUENCY (252) and ERROR_TYPE (261), and shares the numbering
        /// of the named functions.
        /// </summary>
        Addin = 255,

        ERROR_TYPE = 261,
        REGISTERID = 267,

        AVEDEV = 269,
        BETADIST = 270,
        GAMMALN = 271,
        BETAINV = 272,
        BINOMDIST = 273,
        CHIDIST = 274,
        CHIINV = 275,
        COMBIN = 276,
        CONFIDENCE = 277,
        CRITBINOM = 278,
        EVEN = 279,
        EXPONDIST = 280,
        FDIST = 281,
        FINV = 282,
        FISHER = 283,
        FISHERINV = 284,
        FLOOR = 285,
        GAMMADIST = 286,
        GAMMAINV = 287,
        CEILING = 288,
        HYPGEOMDIST = 289,
        LOGNORMDIST = 290,
        LOGINV = 291,
        NEGBINOMDIST = 292,
        NORMDIST = 293,
        NORMSDIST = 294,
        NORMINV = 295,
        NORMSINV = 296,
        STANDARDIZE = 297,
        ODD = 298,
        PERMUT = 299,
        POISSON = 300,
        TDIST = 301,
        WEIBULL = 302,
        SUMXMY2 = 303,
        SUMX2MY2 = 304,
        SUMX2PY2 = 305,
        CHITEST = 306,
        CORREL = 307,
        COVAR = 308,
        FORECAST = 309,
        FTEST = 310,
        INTERCEPT = 311,
        PEARSON = 312,
        RSQ = 313,
        STEYX = 314,
        SLOPE = 315,
        TTEST = 316,
        PROB = 317,
        DEVSQ = 318,
        GEOMEAN = 319,
        HARMEAN = 320,
        SUMSQ = 321,
        KURT = 322,
        SKEW = 323,
        ZTEST = 324,
        LARGE = 325,
        SMALL = 326,
        QUARTILE = 327,
        PERCENTILE = 328,
        PERCENTRANK = 329,
        MODE = 330,
        TRIMMEAN = 331,
        TINV = 332,
        CONCATENATE = 336,
        POWER = 337,
        RADIANS = 342,
        DEGREES = 343,
        SUBTOTAL = 344,
        SUMIF = 345,
        COUNTIF = 346,
        COUNTBLANK = 347,
        ISPMT = 350,
        DATEDIF = 351,
        DATESTRING = 352,
        NUMBERSTRING = 353,
        ROMAN = 354,
        GETPIVOTDATA = 358,
        HYPERLINK = 359,
        PHONETIC = 360,
        AVERAGEA = 361,
        MAXA = 362,
        MINA = 363,
        STDEVPA = 364,
        VARPA = 365,
        STDEVA = 366,
        VARA = 367,
        RTD = 379,
        /// <summary>
        /// Alias of RTD, since both are 379. A switch cannot hold case labels for both, and
        /// ToString on 379 may return either name.
        /// </summary>
        LastExcelFuncNum = 379,

        /// <summary>
        /// ISect, Range and Union continue past LastExcelFuncNum. A test against LastExcelFuncNum
        /// excludes them, while a test against LastBuiltinFuncNum includes them.
        /// </summary>
        ISect = 380,
        Range = 381,
        Union = 382,
        /// <summary>
        /// Alias of Union, since both are 382.
        /// </summary>
        LastBuiltinFuncNum = 382,

        /// <summary>
        /// One past the highest identifier, so an array of length FunctionCount covers indexes 0
        /// through 382, with unused slots at each gap.
        /// </summary>
        FunctionCount = 383
    }

    internal interface IFormulaEvaluator
    {
        /// <summary>
        /// Takes the compiler and the argument to act on; since it returns void, any result must be
        /// recorded through those objects.
        /// </summary>
        void Evaluate(global::FormulaCompiler compiler, BondFunctions.Argument argument);
    }

    /// <summary>
    /// Values are 0, 1 and 2 in declaration order, so None is the default of an uninitialized
    /// field.
    /// </summary>
    internal enum EvalOptions
    {
        None,
        Scalar,
        Range2
    }

    /// <summary>
    /// Off is 0 and therefore the default value.
    /// </summary>
    internal enum ToggleState
    {
        Off,
        On
    }

    /// <summary>
    /// Backed by ushort, so only the sixteen single-bit members Bit0..Bit15 fit; the remaining
    /// members are combinations or masks of them.
    /// </summary>
    [Flags]
    internal enum FunctionFlags : ushort
    {
        Empty = 0,
        Bit0 = 1,
        Bit1 = 2,
        Bit2 = 4,
        Bit3 = 8,
        Bit4 = 16,
        Bit5 = 32,
        Bit6 = 64,
        Bit7 = 128,
        Bit8 = 256,
        Bit9 = 512,
        Bit10 = 1024,
        Bit11 = 2048,
        Bit12 = 4096,
        Bit13 = 8192,
        Bit14 = 16384,
        Bit15 = 32768,
        /// <summary>
        /// 3 is Bit0 | Bit1.
        /// </summary>
        LowBits = 3,
        /// <summary>
        /// 3968 is Bit7 through Bit11 (128 + 256 + 512 + 1024 + 2048), so ANDing with it extracts
        /// that five-bit field.
        /// </summary>
        StyleMask = 3968,
        /// <summary>
        /// 61503 is 65535 minus 4032, so it keeps Bit0–Bit5 and Bit12–Bit15 and clears Bit6–Bit11.
        /// ANDing with it therefore removes the StyleMask bits together with Bit6.
        /// </summary>
        ClearMask = 61503,
        /// <summary>
        /// Same value as Empty, so the two compare equal and either name may appear for 0.
        /// </summary>
        NoFlags = 0
    }

    internal interface ICompareTest
    {
        /// <summary>
        /// Receives a single int and reports whether it satisfies the implementing test.
        /// </summary>
        bool IsMatch(int value);
    }

    /// <summary>
    /// Fifteen members, Level0 through Level14, with implicit values 0 to 14 that match their
    /// suffixes; Level0 is the default.
    /// </summary>
    internal enum ResultKind
    {
        Level0,
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        Level8,
        Level9,
        Level10,
        Level11,
        Level12,
        Level13,
        Level14
    }
}
