/*
 * Builds, once per type load, the static tables FormulaCompiler reads for formula functions. It
 * sets two flags and a ten-entry CacheKinds list, allocates a 383-slot FunctionTable, and then
 * registers each function as a key, two integers, two ArgumentType values and an ArgumentType
 * array for individual positions. Entries keyed by BondFunctions.ATFuncNum members go into the
 * Functions map through Functions.Add, and entries keyed by plain integers go through
 * RegisterFunction. A set of small ArgumentType arrays is built first, and the same instances are
 * handed to many entries. The finished Functions map is passed by reference to
 * BondFunctions.RegisterAll as the final step.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO.Compression;
using System.Windows.Forms;

internal sealed partial class FormulaCompiler : FormulaNodeBase {
    /// <summary>
    /// The runtime runs a static constructor at most once, before any static member is accessed or
    /// any instance is created, so all of these tables exist before other FormulaCompiler code can
    /// read them. Its statements run in textual order, and the body depends on that order:
    /// FunctionTable and Functions are assigned before the registration calls that follow, the
    /// shared argument arrays are built before the first call that passes them, and RegisterAll
    /// comes after every Functions.Add.
    /// </summary>
    static FormulaCompiler() {
        // OptionEnabled and AlternateEnabled both start cleared, and nothing else in this
        // constructor reads or changes either of them.
        OptionEnabled = false;
        // Zero-length array passed as the last argument of every entry that has no types for
        // individual positions. It is one shared instance, so it must be assigned here, before the
        // first registration that passes it; a later assignment would leave earlier calls holding
        // whatever the field held at that moment.
        EmptyArgumentTypes = new ArgumentType[]{};
        // Ten entries in ascending order, so code that indexes this array gets Level1 at index 0
        // and Level10 at index 9. Any reordering here changes which level each index yields.
        CacheKinds = new CacheKind[]{CacheKind.Level1, CacheKind.Level2, CacheKind.Level3, CacheKind.Level4, CacheKind.Level5, CacheKind.Level6, CacheKind.Level7, CacheKind.Level8, CacheKind.Level9, CacheKind.Level10};
        AlternateEnabled = false;
        // Allocates 383 slots, indexes 0 to 382. The integer keys passed to RegisterFunction below
        // range from 0 up to 382 with gaps, so the largest key equals the last index this length
        // allows. A new integer key of 383 or more would go past the end of this length.
        FunctionTable = new BondFunctions.FunctionInfo[383];
        // Starts as the default value of FunctionNameTable; this constructor does not assign it
        // again.
        FunctionNames = default(BondFunctions.FunctionInfo.FunctionNameTable);
        _ = new ArgumentType[]{ArgumentType.Array};
        ArgumentType[] arrayPair = new ArgumentType[]{ArgumentType.Array, ArgumentType.Array};
        // Single RangeValue position, passed by Z_TEST and by keys 29, 61 and 62.
        ArgumentType[] rangeArg = new ArgumentType[]{ArgumentType.RangeValue};
        // Two RangeValue positions, passed by T_TEST and by keys 49, 51 and 252.
        ArgumentType[] rangePair = new ArgumentType[]{ArgumentType.RangeValue, ArgumentType.RangeValue};
        // Three RangeValue positions, passed only by keys 50 and 52, which alternate with
        // rangePair users 49 and 51.
        ArgumentType[] rangeTriple = new ArgumentType[]{ArgumentType.RangeValue, ArgumentType.RangeValue, ArgumentType.RangeValue};
        // Single Condition position, shared by IFERROR, IFNA and keys 1 and 100. In every one of
        // those four calls the preceding ArgumentType is Reference.
        ArgumentType[] conditionArg = new ArgumentType[]{ArgumentType.Condition};
        // Single ReferenceList position, passed by the PERCENTILE, PERCENTRANK and QUARTILE
        // entries and by keys 324 to 329 and 331. Key 330 takes EmptyArgumentTypes instead.
        ArgumentType[] listArg = new ArgumentType[]{ArgumentType.ReferenceList};
        // Single Reference position, passed only by keys 78 and 346.
        ArgumentType[] referenceArg = new ArgumentType[]{ArgumentType.Reference};
        // Reference then Value, passed by AVERAGEIF and key 345. Both of those entries accept two
        // or three arguments.
        ArgumentType[] referenceValue = new ArgumentType[]{ArgumentType.Reference, ArgumentType.Value};
        // Single Value position, passed by keys 11, 28, 125, 309 and 344.
        ArgumentType[] valueArg = new ArgumentType[]{ArgumentType.Value};
        // Three Value positions, passed by NETWORKDAYS_INTL and WORKDAY_INTL, whose upper bound of
        // 4 is one more than this array's length.
        ArgumentType[] valueTriple = new ArgumentType[]{ArgumentType.Value, ArgumentType.Value, ArgumentType.Value};
        // Value then ReferenceList, passed only by key 64.
        ArgumentType[] valueList = new ArgumentType[]{ArgumentType.Value, ArgumentType.ReferenceList};
        // Value then Reference, passed by RANK_AVG, RANK_EQ and key 216, all registered with
        // bounds 2 and 3.
        ArgumentType[] valueReference = new ArgumentType[]{ArgumentType.Value, ArgumentType.Reference};
        // Value, Reference, Reference, passed only by keys 101 and 102, whose bounds are 3 and 4.
        ArgumentType[] valueReferencePair = new ArgumentType[]{ArgumentType.Value, ArgumentType.Reference, ArgumentType.Reference};
        // Reference then ArrayValue, the most widely shared of these arrays: keys 40 to 45, 47,
        // 189, 195, 196, 199 and 235 all pass this one instance, and every one of them is
        // registered with bounds 3 and 3.
        ArgumentType[] referenceArrayValue = new ArgumentType[]{ArgumentType.Reference, ArgumentType.ArrayValue};
        Functions = default(BondFunctions.FunctionToken.FunctionMap);
        // A capacity of 256 holds all 255 entries added below without the list regrowing.
        System.Collections.Generic.List<ArgumentType> argTypes = new System.Collections.Generic.List<ArgumentType>(256);
        // This leading Reference exists only in criteriaWithRange; it is the element RemoveAt(0)
        // strips before criteriaPairs is taken.
        argTypes.Add(ArgumentType.Reference);
        ArgumentType[] criteriaWithRange, criteriaPairs;
        // Each pass appends one Reference and one Value, so 127 passes add 254 elements after the
        // leading one. The list becomes Reference, Reference, Value, Reference, Value, and so on,
        // ending with Value at index 254.
        for (int i = 0; i < 127; i++) {
            argTypes.Add(ArgumentType.Reference);
            argTypes.Add(ArgumentType.Value);
        }
        // List.ToArray returns a new array. Taking this snapshot before RemoveAt keeps
        // criteriaWithRange at 255 elements that start Reference, Reference, Value, and the
        // removal on the next line does not reach it.
        criteriaWithRange = argTypes.ToArray();
        argTypes.RemoveAt(0);
        // After the removal the list holds 254 elements, strictly alternating Reference, Value and
        // ending with Value. Changing the loop count changes both lengths together, for example
        // 100 passes would give 201 and 200.
        criteriaPairs = argTypes.ToArray();
        // Each Functions.Add call takes an ATFuncNum key, two integers, two ArgumentType values
        // and an array of ArgumentType for individual positions. In every call in this
        // constructor, Functions.Add and RegisterFunction alike, the second integer is at least
        // the first.
        Functions.Add(BondFunctions.ATFuncNum.AVERAGEIF, 2, 3, ArgumentType.Value, ArgumentType.Reference, referenceValue);
        Functions.Add(BondFunctions.ATFuncNum.AVERAGEIFS, 3, criteriaWithRange.Length, ArgumentType.Value, ArgumentType.Value, criteriaWithRange);
        Functions.Add(BondFunctions.ATFuncNum.BETA_DIST, 4, 6, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BETA_INV, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BINOM_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BINOM_INV, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CHISQ_DIST, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CHISQ_DIST_RT, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CHISQ_INV, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CHISQ_INV_RT, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CHISQ_TEST, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CONFIDENCE_NORM, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CONFIDENCE_T, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Uses the 254-element criteriaPairs, so the bounds here are 2 and 254, one below the
        // criteriaWithRange entries. This is the only entry that passes criteriaPairs.
        Functions.Add(BondFunctions.ATFuncNum.COUNTIFS, 2, criteriaPairs.Length, ArgumentType.Value, ArgumentType.Value, criteriaPairs);
        Functions.Add(BondFunctions.ATFuncNum.COVARIANCE_P, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.COVARIANCE_S, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CUBEKPIMEMBER, 3, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CUBEMEMBER, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CUBEMEMBERPROPERTY, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CUBERANKEDMEMBER, 3, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CUBESET, 2, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CUBESETCOUNT, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // One of the widest ranges, 1 to 255, yet it passes EmptyArgumentTypes and Value for both
        // type slots, unlike the many wide entries that use ReferenceList.
        Functions.Add(BondFunctions.ATFuncNum.CUBEVALUE, 1, 255, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ERF_PRECISE, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ERFC_PRECISE, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.EXPON_DIST, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.F_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.F_DIST_RT, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.F_INV, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.F_INV_RT, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.F_TEST, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FLOOR_PRECISE, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.GAMMA_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.GAMMA_INV, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.GAMMALN_PRECISE, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.HYPGEOM_DIST, 5, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.IFERROR, 2, 2, ArgumentType.Value, ArgumentType.Reference, conditionArg);
        Functions.Add(BondFunctions.ATFuncNum.LOGNORM_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.LOGNORM_INV, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.MODE_MULT, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.MODE_SNGL, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.NEGBINOM_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.NETWORKDAYS_INTL, 2, 4, ArgumentType.Value, ArgumentType.RangeValue, valueTriple);
        Functions.Add(BondFunctions.ATFuncNum.NORM_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.NORM_INV, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.NORM_S_DIST, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.NORM_S_INV, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.PERCENTILE_EXC, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        Functions.Add(BondFunctions.ATFuncNum.PERCENTILE_INC, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        Functions.Add(BondFunctions.ATFuncNum.PERCENTRANK_EXC, 2, 3, ArgumentType.Value, ArgumentType.Value, listArg);
        Functions.Add(BondFunctions.ATFuncNum.PERCENTRANK_INC, 2, 3, ArgumentType.Value, ArgumentType.Value, listArg);
        Functions.Add(BondFunctions.ATFuncNum.POISSON_DIST, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.QUARTILE_EXC, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        Functions.Add(BondFunctions.ATFuncNum.QUARTILE_INC, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        Functions.Add(BondFunctions.ATFuncNum.RANK_AVG, 2, 3, ArgumentType.Value, ArgumentType.Value, valueReference);
        Functions.Add(BondFunctions.ATFuncNum.RANK_EQ, 2, 3, ArgumentType.Value, ArgumentType.Value, valueReference);
        Functions.Add(BondFunctions.ATFuncNum.STDEV_P, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.STDEV_S, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.SUMIFS, 3, criteriaWithRange.Length, ArgumentType.Value, ArgumentType.Value, criteriaWithRange);
        Functions.Add(BondFunctions.ATFuncNum.T_DIST, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.T_DIST_2T, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.T_DIST_RT, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.T_INV, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.T_INV_2T, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Fixed at four arguments while rangePair holds only two positions, so the array length
        // does not have to match the argument count.
        Functions.Add(BondFunctions.ATFuncNum.T_TEST, 4, 4, ArgumentType.Value, ArgumentType.Value, rangePair);
        Functions.Add(BondFunctions.ATFuncNum.VAR_P, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.VAR_S, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.WEIBULL_DIST, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.WORKDAY_INTL, 2, 4, ArgumentType.Value, ArgumentType.RangeValue, valueTriple);
        // Takes two or three arguments with rangeArg, a one-element array, the only ATFuncNum
        // entry that passes rangeArg.
        Functions.Add(BondFunctions.ATFuncNum.Z_TEST, 2, 3, ArgumentType.Value, ArgumentType.Value, rangeArg);
        // From here through TEXTJOIN the ATFuncNum entries mostly take Value, Value and
        // EmptyArgumentTypes; the exceptions are the Reference entries FORMULATEXT, IFNA,
        // ISFORMULA, SHEET and SHEETS, the ArrayForced entry MUNIT, and the ReferenceList entries
        // SKEW_P and RTD onward.
        Functions.Add(BondFunctions.ATFuncNum.ACOT, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ACOTH, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ARABIC, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ASC, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BAHTTEXT, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BASE, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BINOM_DIST_RANGE, 3, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BITAND, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BITLSHIFT, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BITOR, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BITRSHIFT, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.BITXOR, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CEILING_MATH, 1, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.COMBINA, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.COT, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.COTH, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CSC, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CSCH, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.DAYS, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.DBCS, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.DECIMAL, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ENCODEURL, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.EUROCONVERT, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FILTERXML, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FLOOR_MATH, 1, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FORMULATEXT, 1, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.GAMMA, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.GAUSS, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.IFNA, 2, 2, ArgumentType.Value, ArgumentType.Reference, conditionArg);
        Functions.Add(BondFunctions.ATFuncNum.ISFORMULA, 1, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ISO_CEILING, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.ISOWEEKNUM, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.MUNIT, 1, 1, ArgumentType.Array, ArgumentType.ArrayForced, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.NUMBERVALUE, 1, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.PDURATION, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.PERMUTATIONA, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.PHI, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.RRI, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.SEC, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.SECH, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // SHEET and SHEETS are the only ATFuncNum entries with a lower bound of 0, allowing an
        // empty argument list; both take at most one argument, typed Reference.
        Functions.Add(BondFunctions.ATFuncNum.SHEET, 0, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.SHEETS, 0, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.SKEW_P, 1, 254, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.UNICHAR, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.UNICODE, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // RTD requires at least three arguments, which sets it apart from the 1-to-255
        // ReferenceList entries around it; IFS needs two, and MAXIFS, MINIFS, SWITCH and TEXTJOIN
        // need three.
        Functions.Add(BondFunctions.ATFuncNum.RTD, 3, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.CONCAT, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FORECAST_ETS, 3, 6, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FORECAST_ETS_CONFINT, 3, 7, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FORECAST_ETS_SEASONALITY, 2, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FORECAST_ETS_STAT, 3, 6, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.FORECAST_LINEAR, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.IFS, 2, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.MAXIFS, 3, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.MINIFS, 3, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.SWITCH, 3, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        Functions.Add(BondFunctions.ATFuncNum.TEXTJOIN, 3, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        // Integer registrations begin with key 255 rather than 0, and it is the only ReferenceList
        // entry with a lower bound of 0, so it accepts anywhere from none to 255 arguments.
        RegisterFunction(255, 0, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(0, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        // Key 1 takes two or three arguments with conditionArg, the same Reference and Condition
        // pairing IFERROR and IFNA use.
        RegisterFunction(1, 2, 3, ArgumentType.Value, ArgumentType.Reference, conditionArg);
        RegisterFunction(2, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(3, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(4, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(5, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(6, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(7, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(8, 0, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        RegisterFunction(9, 0, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        // Bounds of 0 and 0 allow no arguments at all; keys 10, 19, 34, 35, 63, 74 and 221 are
        // registered this way.
        RegisterFunction(10, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 11 pairs the ReferenceList slot with a one-element valueArg and a lower bound of 2,
        // unlike the neighbouring ReferenceList entries with EmptyArgumentTypes and a lower bound
        // of 1.
        RegisterFunction(11, 2, 255, ArgumentType.Value, ArgumentType.ReferenceList, valueArg);
        RegisterFunction(12, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(13, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 204 sits out of numeric order, between 13 and 14, and has the same bounds and types
        // as key 13.
        RegisterFunction(204, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(14, 1, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(15, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(16, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(17, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(18, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(19, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(20, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(21, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(22, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(23, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(24, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(25, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(26, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(27, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 28 pairs RangeValue in the second type slot with valueArg, and takes two or three
        // arguments.
        RegisterFunction(28, 2, 3, ArgumentType.Value, ArgumentType.RangeValue, valueArg);
        // Key 29 is the first entry whose ArgumentType pair is Reference and RawReference; keys 78
        // and 148 use the same pair with referenceArg and EmptyArgumentTypes respectively.
        RegisterFunction(29, 1, 4, ArgumentType.Reference, ArgumentType.RawReference, rangeArg);
        RegisterFunction(30, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(31, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(32, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(33, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(34, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(35, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(36, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(37, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(38, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(39, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Keys 40 to 45 and 47 all pass Reference as the second type and the shared
        // referenceArrayValue instance, with exactly three arguments each; key 46 between them is
        // a ReferenceList entry instead.
        RegisterFunction(40, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(41, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(42, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(43, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(44, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(45, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(46, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(47, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(48, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Keys 49 to 52 take one to four arguments typed Array and ArrayValue, alternating
        // rangePair and rangeTriple, so odd keys pass two range positions and even keys pass
        // three.
        RegisterFunction(49, 1, 4, ArgumentType.Array, ArgumentType.ArrayValue, rangePair);
        RegisterFunction(50, 1, 4, ArgumentType.Array, ArgumentType.ArrayValue, rangeTriple);
        RegisterFunction(51, 1, 4, ArgumentType.Array, ArgumentType.ArrayValue, rangePair);
        RegisterFunction(52, 1, 4, ArgumentType.Array, ArgumentType.ArrayValue, rangeTriple);
        // Keys 53 to 55 are not registered in this constructor; numbering resumes at 56.
        RegisterFunction(56, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(57, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(58, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(59, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(60, 3, 6, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(61, 3, 3, ArgumentType.Value, ArgumentType.Value, rangeArg);
        RegisterFunction(62, 1, 2, ArgumentType.Value, ArgumentType.Value, rangeArg);
        RegisterFunction(63, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 64 is the only entry that passes LookupReference together with a non-empty array
        // (valueList); keys 130 and 131 use LookupReference with EmptyArgumentTypes.
        RegisterFunction(64, 2, 3, ArgumentType.Value, ArgumentType.LookupReference, valueList);
        RegisterFunction(65, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(66, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(67, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(68, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(69, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(70, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(71, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(72, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(73, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(74, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(75, 1, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        RegisterFunction(76, 1, 1, ArgumentType.Value, ArgumentType.RangeValue, EmptyArgumentTypes);
        RegisterFunction(77, 1, 1, ArgumentType.Value, ArgumentType.RangeValue, EmptyArgumentTypes);
        RegisterFunction(78, 3, 5, ArgumentType.Reference, ArgumentType.RawReference, referenceArg);
        RegisterFunction(82, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(83, 1, 1, ArgumentType.Array, ArgumentType.ArrayForced, EmptyArgumentTypes);
        // The only entry in this constructor that passes AnyValue.
        RegisterFunction(86, 1, 1, ArgumentType.Value, ArgumentType.AnyValue, EmptyArgumentTypes);
        RegisterFunction(97, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(98, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(99, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 100 accepts 2 to 255 arguments with Reference and conditionArg, combining the
        // Condition position of IFERROR with a wide upper bound.
        RegisterFunction(100, 2, 255, ArgumentType.Value, ArgumentType.Reference, conditionArg);
        // Keys 101 and 102 pass the three-element valueReferencePair and accept three or four
        // arguments.
        RegisterFunction(101, 3, 4, ArgumentType.Value, ArgumentType.Value, valueReferencePair);
        RegisterFunction(102, 3, 4, ArgumentType.Value, ArgumentType.Value, valueReferencePair);
        // Key 105 uses the ReferenceList type but allows exactly one argument, unlike most
        // ReferenceList entries, which reach 254 or 255.
        RegisterFunction(105, 1, 1, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(109, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(111, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(112, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(113, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(114, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(115, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(116, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(117, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(118, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(119, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(120, 3, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(121, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(124, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(125, 1, 2, ArgumentType.Value, ArgumentType.Reference, valueArg);
        RegisterFunction(126, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(127, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(128, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(129, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(130, 1, 1, ArgumentType.Value, ArgumentType.LookupReference, EmptyArgumentTypes);
        RegisterFunction(131, 1, 1, ArgumentType.Value, ArgumentType.LookupReference, EmptyArgumentTypes);
        RegisterFunction(140, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(141, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(142, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(143, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(144, 4, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 148 takes one or two arguments with Reference and RawReference and no position
        // array.
        RegisterFunction(148, 1, 2, ArgumentType.Reference, ArgumentType.RawReference, EmptyArgumentTypes);
        RegisterFunction(150, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(162, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Keys 163 to 165 use Array for the second type slot; 164 and 165 also use Array for the
        // first slot, and 165 requires exactly two arguments.
        RegisterFunction(163, 1, 1, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(164, 1, 1, ArgumentType.Array, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(165, 2, 2, ArgumentType.Array, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(167, 4, 6, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(168, 4, 6, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(169, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(183, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(184, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(189, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(190, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(193, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(194, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(195, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(196, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(197, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(198, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(199, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(205, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(206, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(207, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(208, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(209, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(210, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(211, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(212, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(213, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(214, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(215, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(216, 2, 3, ArgumentType.Value, ArgumentType.Value, valueReference);
        RegisterFunction(219, 2, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(220, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(221, 0, 0, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(222, 5, 7, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(227, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        // Keys 228 and 330 accept 1 to 255 arguments but pass Array instead of ReferenceList for
        // the second type slot.
        RegisterFunction(228, 1, 255, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(229, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(230, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(231, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(232, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(233, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(234, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(235, 3, 3, ArgumentType.Value, ArgumentType.Reference, referenceArrayValue);
        RegisterFunction(244, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(247, 4, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 252 pairs Array and Reference with rangePair and exactly two arguments.
        RegisterFunction(252, 2, 2, ArgumentType.Array, ArgumentType.Reference, rangePair);
        RegisterFunction(261, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(267, 2, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(269, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(270, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(271, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(272, 3, 5, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(273, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(274, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(275, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(276, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(277, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(278, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(279, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(280, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(281, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(282, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(283, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(284, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(285, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(286, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(287, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(288, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(289, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(290, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(291, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(292, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(293, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(294, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(295, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(296, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(297, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(298, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(299, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(300, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(301, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(302, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Keys 303 to 315 (other than 309) each take exactly two arguments with Value and Array
        // and no position array.
        RegisterFunction(303, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(304, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(305, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(306, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(307, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(308, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        // Key 309 breaks the 303–315 run with three arguments and the shared valueArg array.
        RegisterFunction(309, 3, 3, ArgumentType.Value, ArgumentType.Array, valueArg);
        RegisterFunction(310, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(311, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(312, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(313, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(314, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(315, 2, 2, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        // Keys 316 and 317 pass the shared arrayPair; 316 is fixed at four arguments and 317
        // accepts three or four.
        RegisterFunction(316, 4, 4, ArgumentType.Value, ArgumentType.Value, arrayPair);
        RegisterFunction(317, 3, 4, ArgumentType.Value, ArgumentType.Value, arrayPair);
        // Keys 318 to 323 are consecutive 1-to-255 ReferenceList entries with identical
        // parameters.
        RegisterFunction(318, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(319, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(320, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(321, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(322, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(323, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        // Keys 324 to 331, except 330, pass the shared listArg; 324 and 329 accept two or three
        // arguments, while 325 to 328 and 331 require exactly two.
        RegisterFunction(324, 2, 3, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(325, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(326, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(327, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(328, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(329, 2, 3, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(330, 1, 255, ArgumentType.Value, ArgumentType.Array, EmptyArgumentTypes);
        RegisterFunction(331, 2, 2, ArgumentType.Value, ArgumentType.Value, listArg);
        RegisterFunction(332, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Keys 336 and 358 allow up to 255 arguments while passing Value rather than ReferenceList
        // for the second type slot; 358 also needs at least two.
        RegisterFunction(336, 1, 255, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(337, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(342, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(343, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        // Key 344 accepts 2 to 255 arguments with Reference and the one-element valueArg.
        RegisterFunction(344, 2, 255, ArgumentType.Value, ArgumentType.Reference, valueArg);
        // Key 345 shares referenceValue with AVERAGEIF and has the same bounds and types.
        RegisterFunction(345, 2, 3, ArgumentType.Value, ArgumentType.Reference, referenceValue);
        // Key 346 passes Value for both type slots yet supplies the one-element referenceArg.
        RegisterFunction(346, 2, 2, ArgumentType.Value, ArgumentType.Value, referenceArg);
        RegisterFunction(347, 1, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        RegisterFunction(350, 4, 4, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(351, 3, 3, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(352, 1, 1, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(353, 2, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(354, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(358, 2, 255, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(359, 1, 2, ArgumentType.Value, ArgumentType.Value, EmptyArgumentTypes);
        RegisterFunction(360, 1, 1, ArgumentType.Value, ArgumentType.Reference, EmptyArgumentTypes);
        // Keys 361 to 367 are another consecutive run of 1-to-255 ReferenceList entries.
        RegisterFunction(361, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(362, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(363, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(364, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(365, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(366, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        RegisterFunction(367, 1, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        // Key 379 requires at least three arguments, the same bounds and types as MAXIFS, MINIFS,
        // SWITCH and TEXTJOIN.
        RegisterFunction(379, 3, 255, ArgumentType.Value, ArgumentType.ReferenceList, EmptyArgumentTypes);
        // Keys 380 to 382 are the last integer registrations and the only ones with Reference in
        // both type slots; 382 is the highest key passed to RegisterFunction and the last index of
        // the 383-slot FunctionTable.
        RegisterFunction(380, 2, 2, ArgumentType.Reference, ArgumentType.Reference, EmptyArgumentTypes);
        RegisterFunction(381, 2, 2, ArgumentType.Reference, ArgumentType.Reference, EmptyArgumentTypes);
        RegisterFunction(382, 2, 2, ArgumentType.Reference, ArgumentType.Reference, EmptyArgumentTypes);
        // Runs after every Functions.Add above, so it receives the map with all ATFuncNum entries
        // already present. Passing by ref lets RegisterAll change or reassign the static Functions
        // field itself.
        BondFunctions.RegisterAll(ref Functions);
    }
}
