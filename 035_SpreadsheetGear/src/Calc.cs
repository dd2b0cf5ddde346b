partial class Calc
{
	/// <summary>
	/// Builds the evaluation node for one function call. The function is identified not by funcNum
	/// but by the FunctionInfo looked up from the nearest cell dependency in the parent chain. The
	/// returned node receives funcNum, args and parent unchanged. Date-based functions also get the
	/// workbook's Date1904 flag, and classes shared by several ids get a fixed integer. Null comes
	/// back in three cases: tracing is off, no FunctionInfo is found for the dependency, or the id
	/// is not listed below. Callers must treat null as "not built here".
	/// </summary>
	internal static EvalResult Create(Workbook2 workbook, FormulaEvaluator.NodeKind funcNum, EvalResult[] args, EvalResult parent)
	{
		// The context is fetched before the flag check, even though only the constructors in the
		// switch use it. So GetEvalContext runs on every call, including those that return null
		// right after.
		EvalContext context = workbook.GetEvalContext();
		// FormulaParsingAndTracing is a static flag on CellContext, so whether any node is built
		// depends on process-wide state rather than on this workbook. When it is false nothing
		// below runs, and no dependency is marked as used.
		if (!CellContext.FormulaParsingAndTracing)
			return null;
		// Stays null until the loop finds a node that can report its dependency; the loop exits
		// only through the two breaks, each of which sets it through an out parameter.
		TextCursor thisCellDep = null;
		// Cursor for the downward walk. It starts at parent, so parent itself is checked first and
		// must not be null: a null node passes neither cast and would then reach the GetArg call.
		EvalResult firstFunc = parent;
		// Follows first arguments only: each pass either stops at a node that supplies a
		// dependency or moves to GetArg(0). For example, if parent is neither type but its first
		// argument is a FormulaTokenSource, the first pass descends once and the second pass reads
		// the dependency and breaks. There is no depth limit, so the chain must end at such a
		// node.
		while (true)
		{
			// The interface check comes first, so a node that matches both kinds is read through
			// IFormulaTokenProvider.
			IFormulaTokenProvider arg = firstFunc as IFormulaTokenProvider;
			if (arg != null)
			{
				// Reads the dependency through the out parameter and ends the walk; whatever it
				// yields is used unchanged by the rest of the method.
				arg.GetCellDependency(out thisCellDep);
				break;
			}
			// Second kind of node that carries a dependency; it is tested only after the interface
			// test fails for the same node.
			FormulaTokenSource param = firstFunc as FormulaTokenSource;
			if (param != null)
			{
				// Same read through the concrete type; the loop ends with the dependency from the
				// qualifying node closest to parent.
				param.GetCellDependency(out thisCellDep);
				break;
			}
			// Descends into the first argument only; no other argument of the current node is
			// inspected.
			firstFunc = firstFunc.GetArg(0);
		}
		// Marks the dependency as used before the lookup, so the mark stays even when the lookup
		// or the switch below returns null. The dependency reported by the provider must be
		// non-null for this call.
		thisCellDep.SetFunctionUsed();
		// The FunctionInfo comes from the shared static FunctionObjects table, looked up by
		// passing the dependency. The id switched on below therefore comes from the dependency,
		// not from funcNum.
		FunctionInfo funcObj = EvalContext.FunctionObjects.GetFunctionObject(thisCellDep);
		// No FunctionInfo for this dependency: nothing is built, although the dependency has
		// already been marked as used.
		if (funcObj == null)
			return null;
		// Each case maps one id to one node class. Several classes serve more than one id. They
		// are told apart either by an extra integer argument or, where none is passed, not at all
		// by this method.
		switch (funcObj.GetId())
		{
			// Cases of this form pass only the context and the three call inputs, and the new node
			// is returned directly with no further setup here.
			case ATFuncNum.RANDBETWEEN: return new RandBetween(context, funcNum, args, parent);
			case ATFuncNum.QUOTIENT: return new Quotient(context, funcNum, args, parent);
			case ATFuncNum.SQRTPI: return new SqrtPi(context, funcNum, args, parent);
			case ATFuncNum.FACTDOUBLE: return new DoubleFactorial(context, funcNum, args, parent);
			case ATFuncNum.MROUND: return new FloorMath(context, funcNum, args, parent);
			case ATFuncNum.ISEVEN: return new IsEven(context, funcNum, args, parent);
			case ATFuncNum.ISODD: return new IsOdd(context, funcNum, args, parent);
			// Date-based cases also pass workbook.Date1904, the workbook's date-system flag, so
			// the node works with serial numbers in the system the workbook uses. Inside the
			// switch, these are the only cases that read the workbook.
			case ATFuncNum.XIRR: return new PairedRangeFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.XNPV: return new XnpvFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.GCD: return new GcdFunction(context, funcNum, args, parent);
			case ATFuncNum.LCM: return new LcmFunction(context, funcNum, args, parent);
			case ATFuncNum.SERIESSUM: return new SeriesSumFunction(context, funcNum, args, parent);
			case ATFuncNum.EDATE: return new EDate(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.EOMONTH: return new EOMonth(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.YEARFRAC: return new YearFracFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.WEEKNUM: return new WeekNum(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.NETWORKDAYS: return new NetWorkdaysFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.WORKDAY: return new WorkDayFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.ACCRINT: return new BondPriceFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.ACCRINTM: return new AccrintMFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.COUPDAYBS: return new CoupDaysBsFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.COUPDAYS: return new CoupDaysFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.COUPDAYSNC: return new CoupDaysNcFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.COUPNCD: return new CoupNcdFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.COUPNUM: return new CoupNumFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.COUPPCD: return new AccrualDaysFunction(context, funcNum, args, parent, workbook.Date1904);
			// Not every financial id gets the date flag. CUMIPMT and CUMPRINC here, like EFFECT
			// and NOMINAL further down, pass only the common four arguments.
			case ATFuncNum.CUMIPMT: return new CumIPmtFunction(context, funcNum, args, parent);
			case ATFuncNum.CUMPRINC: return new CumPrincFunction(context, funcNum, args, parent);
			case ATFuncNum.BESSELI: return new BesselIFunction(context, funcNum, args, parent);
			case ATFuncNum.BESSELJ: return new BesselJFunction(context, funcNum, args, parent);
			case ATFuncNum.BESSELK: return new BesselKFunction(context, funcNum, args, parent);
			case ATFuncNum.BESSELY: return new BesselYFunction(context, funcNum, args, parent);
			case ATFuncNum.COMPLEX: return new ComplexFromTextFunction(context, funcNum, args, parent);
			case ATFuncNum.IFERROR: return new IfErrorFunction(context, funcNum, args, parent);
			case ATFuncNum.IMABS: return new ComplexModulusFunction(context, funcNum, args, parent);
			case ATFuncNum.IMAGINARY: return new ComplexImaginaryFunction(context, funcNum, args, parent);
			case ATFuncNum.IMARGUMENT: return new ComplexInverseFunction(context, funcNum, args, parent);
			case ATFuncNum.IMCONJUGATE: return new ComplexConjugateFunction(context, funcNum, args, parent);
			case ATFuncNum.IMCOS: return new ComplexExponentialFunction(context, funcNum, args, parent);
			case ATFuncNum.IMDIV: return new ComplexSumFunction(context, funcNum, args, parent);
			case ATFuncNum.IMEXP: return new ComplexLogarithmFunction(context, funcNum, args, parent);
			case ATFuncNum.IMLN: return new ComplexSquareRootFunction(context, funcNum, args, parent);
			case ATFuncNum.IMLOG10: return new ComplexSquareFunction(context, funcNum, args, parent);
			case ATFuncNum.IMLOG2: return new ComplexSineFunction(context, funcNum, args, parent);
			case ATFuncNum.IMPOWER: return new ComplexPowerFunction(context, funcNum, args, parent);
			case ATFuncNum.IMPRODUCT: return new ComplexSumRangeFunction(context, funcNum, args, parent);
			case ATFuncNum.IMREAL: return new ImRealFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSIN: return new ImSinFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSQRT: return new ImSqrtFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSUB: return new ImSubFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSUM: return new ImSumFunction(context, funcNum, args, parent);
			case ATFuncNum.BIN2DEC: return new Bin2DecFunction(context, funcNum, args, parent);
			case ATFuncNum.BIN2HEX: return new Base16Function(context, funcNum, args, parent);
			case ATFuncNum.BIN2OCT: return new Base8Function(context, funcNum, args, parent);
			case ATFuncNum.DEC2BIN: return new Base2Function(context, funcNum, args, parent);
			case ATFuncNum.DEC2HEX: return new Dec2HexFunction(context, funcNum, args, parent);
			case ATFuncNum.DEC2OCT: return new Dec2OctFunction(context, funcNum, args, parent);
			case ATFuncNum.HEX2BIN: return new Hex2BinFunction(context, funcNum, args, parent);
			case ATFuncNum.HEX2DEC: return new Hex2DecFunction(context, funcNum, args, parent);
			case ATFuncNum.HEX2OCT: return new Hex2OctFunction(context, funcNum, args, parent);
			case ATFuncNum.OCT2BIN: return new Oct2BinFunction(context, funcNum, args, parent);
			case ATFuncNum.OCT2DEC: return new Oct2DecFunction(context, funcNum, args, parent);
			case ATFuncNum.OCT2HEX: return new Oct2HexFunction(context, funcNum, args, parent);
			case ATFuncNum.TBILLEQ: return new BondYieldFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.TBILLPRICE: return new BillPriceFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.TBILLYIELD: return new BillYieldFunction(context, funcNum, args, parent, workbook.Date1904);
			// ERF and ERF.PRECISE share ErfFunction and are told apart only by the trailing
			// integer: 81 here and 82 on the next line. What each value selects is decided inside
			// ErfFunction.
			case ATFuncNum.ERF: return new ErfFunction(context, funcNum, args, parent, 81);
			case ATFuncNum.ERF_PRECISE: return new ErfFunction(context, funcNum, args, parent, 82);
			// ERFC and ERFC.PRECISE build the same class with the same arguments. This method
			// gives them nothing to tell them apart beyond what funcNum, args and parent already
			// carry.
			case ATFuncNum.ERFC: return new ErfcFunction(context, funcNum, args, parent);
			case ATFuncNum.ERFC_PRECISE: return new ErfcFunction(context, funcNum, args, parent);
			case ATFuncNum.EFFECT: return new EffectFunction(context, funcNum, args, parent);
			case ATFuncNum.NOMINAL: return new NominalFunction(context, funcNum, args, parent);
			case ATFuncNum.DELTA: return new DeltaFunction(context, funcNum, args, parent);
			case ATFuncNum.GESTEP: return new GeStepFunction(context, funcNum, args, parent);
			case ATFuncNum.DOLLARDE: return new CeilingDigitsFunction(context, funcNum, args, parent);
			case ATFuncNum.DOLLARFR: return new DollarFrFunction(context, funcNum, args, parent);
			case ATFuncNum.CONVERT: return new ConvertFunction(context, funcNum, args, parent);
			case ATFuncNum.PRICE: return new PriceFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.YIELD: return new YieldFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.ODDFPRICE: return new LongFirstPriceFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.ODDFYIELD: return new LongFirstYieldFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.ODDLPRICE: return new OddLPriceFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.ODDLYIELD: return new OddLYieldFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.PRICEMAT: return new AccrualRateFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.PRICEDISC: return new DiscountRateFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.YIELDMAT: return new RateReturnFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.INTRATE: return new IntRateFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.YIELDDISC: return new SimpleReturnFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.DISC: return new DiscFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.RECEIVED: return new DurationFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.DURATION: return new Duration(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.MDURATION: return new MDurationFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.AMORDEGRC: return new AmorDegrcFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.AMORLINC: return new AmorLincFunction(context, funcNum, args, parent, workbook.Date1904);
			// MULTINOMIAL, FVSCHEDULE and the statistical block that follows pass the common four
			// arguments. Within that block, only the classes shared by several ids take an extra
			// integer.
			case ATFuncNum.MULTINOMIAL: return new Factorial(context, funcNum, args, parent);
			case ATFuncNum.FVSCHEDULE: return new CompoundedValue(context, funcNum, args, parent);
			case ATFuncNum.AVERAGEIFS: return new AverageIfsFunction(context, funcNum, args, parent);
			case ATFuncNum.COUNTIFS: return new CountIfsFunction(context, funcNum, args, parent);
			case ATFuncNum.SUMIFS: return new SumIfsFunction(context, funcNum, args, parent);
			case ATFuncNum.AVERAGEIF: return new AverageIfFunction(context, funcNum, args, parent);
			case ATFuncNum.BETA_DIST: return new BetaDistFunction(context, funcNum, args, parent);
			case ATFuncNum.BETA_INV: return new BetaInvFunction(context, funcNum, args, parent);
			case ATFuncNum.BINOM_DIST: return new BinomDistFunction(context, funcNum, args, parent);
			case ATFuncNum.BINOM_INV: return new BinomInvFunction(context, funcNum, args, parent);
			case ATFuncNum.CHISQ_DIST: return new ChiSqDistFunction(context, funcNum, args, parent);
			case ATFuncNum.CHISQ_DIST_RT: return new ChiSqDistRtFunction(context, funcNum, args, parent);
			case ATFuncNum.CHISQ_INV: return new ChiSqInvFunction(context, funcNum, args, parent);
			case ATFuncNum.CHISQ_INV_RT: return new ChiSqInvRtFunction(context, funcNum, args, parent);
			case ATFuncNum.CHISQ_TEST: return new ChiSqTestFunction(context, funcNum, args, parent);
			case ATFuncNum.CONFIDENCE_NORM: return new ConfidenceNormFunction(context, funcNum, args, parent);
			case ATFuncNum.CONFIDENCE_T: return new ConfidenceTFunction(context, funcNum, args, parent);
			// COVARIANCE.P and COVARIANCE.S share CovarianceFunction and receive 53 and 54
			// respectively.
			case ATFuncNum.COVARIANCE_P: return new CovarianceFunction(context, funcNum, args, parent, 53);
			case ATFuncNum.COVARIANCE_S: return new CovarianceFunction(context, funcNum, args, parent, 54);
			case ATFuncNum.EXPON_DIST: return new ExponDistFunction(context, funcNum, args, parent);
			case ATFuncNum.F_DIST: return new FDistFunction(context, funcNum, args, parent);
			case ATFuncNum.F_DIST_RT: return new FDistRtFunction(context, funcNum, args, parent);
			case ATFuncNum.F_INV: return new FInvFunction(context, funcNum, args, parent);
			case ATFuncNum.F_INV_RT: return new FInvRtFunction(context, funcNum, args, parent);
			case ATFuncNum.GAMMA_DIST: return new FDistRightFunction(context, funcNum, args, parent);
			case ATFuncNum.GAMMA_INV: return new FInvRightFunction(context, funcNum, args, parent);
			case ATFuncNum.GAMMALN_PRECISE: return new GammaLnPreciseFunction(context, funcNum, args, parent);
			case ATFuncNum.HYPGEOM_DIST: return new HypGeomDistFunction(context, funcNum, args, parent);
			case ATFuncNum.LOGNORM_DIST: return new LogNormDistFunction(context, funcNum, args, parent);
			case ATFuncNum.LOGNORM_INV: return new BinaryLogNormFunction(context, funcNum, args, parent);
			case ATFuncNum.NEGBINOM_DIST: return new BinomialInverseFunction(context, funcNum, args, parent);
			case ATFuncNum.NORM_DIST: return new ChiSquareFunction(context, funcNum, args, parent);
			case ATFuncNum.NORM_INV: return new BinaryScalarFunction(context, funcNum, args, parent);
			case ATFuncNum.NORM_S_DIST: return new BooleanSelectFunction(context, funcNum, args, parent);
			case ATFuncNum.NORM_S_INV: return new NormSInvFunction(context, funcNum, args, parent);
			case ATFuncNum.POISSON_DIST: return new PoissonDistFunction(context, funcNum, args, parent);
			case ATFuncNum.T_DIST: return new TDistFunction(context, funcNum, args, parent);
			case ATFuncNum.T_DIST_2T: return new TDist2TFunction(context, funcNum, args, parent);
			case ATFuncNum.T_DIST_RT: return new TDistRtFunction(context, funcNum, args, parent);
			case ATFuncNum.T_INV: return new TInvFunction(context, funcNum, args, parent);
			case ATFuncNum.T_INV_2T: return new TInv2TFunction(context, funcNum, args, parent);
			case ATFuncNum.WEIBULL_DIST: return new WeibullDistFunction(context, funcNum, args, parent);
			// Four ids share StdevVarFunction: STDEV.P gets 203, STDEV.S 204, VAR.P 219 and VAR.S
			// 220. Changing one of these integers changes which variant that id receives.
			case ATFuncNum.STDEV_P: return new StdevVarFunction(context, funcNum, args, parent, 203);
			case ATFuncNum.STDEV_S: return new StdevVarFunction(context, funcNum, args, parent, 204);
			case ATFuncNum.VAR_P: return new StdevVarFunction(context, funcNum, args, parent, 219);
			case ATFuncNum.VAR_S: return new StdevVarFunction(context, funcNum, args, parent, 220);
			case ATFuncNum.F_TEST: return new FTestFunction2(context, funcNum, args, parent);
			case ATFuncNum.T_TEST: return new TTestFunction2(context, funcNum, args, parent);
			case ATFuncNum.Z_TEST: return new ZTestFunction(context, funcNum, args, parent);
			case ATFuncNum.MODE_SNGL: return new ModeSnglFunction(context, funcNum, args, parent);
			case ATFuncNum.MODE_MULT: return new ModeMultFunction(context, funcNum, args, parent);
			// PercentileQuartileFunction serves four ids through 177, 176, 187 and 186. In each
			// pair the inclusive id passes a value one higher than the exclusive id.
			case ATFuncNum.PERCENTILE_INC: return new PercentileQuartileFunction(context, funcNum, args, parent, 177);
			case ATFuncNum.PERCENTILE_EXC: return new PercentileQuartileFunction(context, funcNum, args, parent, 176);
			case ATFuncNum.QUARTILE_INC: return new PercentileQuartileFunction(context, funcNum, args, parent, 187);
			case ATFuncNum.QUARTILE_EXC: return new PercentileQuartileFunction(context, funcNum, args, parent, 186);
			// PercentRankFunction likewise takes 179 for the inclusive id and 178 for the
			// exclusive one.
			case ATFuncNum.PERCENTRANK_INC: return new PercentRankFunction(context, funcNum, args, parent, 179);
			case ATFuncNum.PERCENTRANK_EXC: return new PercentRankFunction(context, funcNum, args, parent, 178);
			// RANK.EQ and RANK.AVG both build MatchFunction and are told apart only by 191 and
			// 190.
			case ATFuncNum.RANK_EQ: return new MatchFunction(context, funcNum, args, parent, 191);
			case ATFuncNum.RANK_AVG: return new MatchFunction(context, funcNum, args, parent, 190);
			// The INTL forms of NETWORKDAYS and WORKDAY use separate classes from their plain
			// forms above, but receive Date1904 in the same way.
			case ATFuncNum.NETWORKDAYS_INTL: return new NetworkDaysIntlFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.WORKDAY_INTL: return new WorkDayIntlFunction(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.FLOOR_PRECISE: return new DivisionFunction(context, funcNum, args, parent);
			case ATFuncNum.CEILING_PRECISE: return new CeilingFunction(context, funcNum, args, parent);
			case ATFuncNum.AGGREGATE: return new AggregateFunction(context, funcNum, args, parent);
			case ATFuncNum.COT: return new CotFunction(context, funcNum, args, parent);
			case ATFuncNum.SEC: return new SecFunction(context, funcNum, args, parent);
			case ATFuncNum.CSC: return new CscFunction(context, funcNum, args, parent);
			case ATFuncNum.ACOT: return new AcotFunction(context, funcNum, args, parent);
			case ATFuncNum.COTH: return new CothFunction(context, funcNum, args, parent);
			case ATFuncNum.CSCH: return new CschFunction(context, funcNum, args, parent);
			case ATFuncNum.SECH: return new SechFunction(context, funcNum, args, parent);
			case ATFuncNum.ACOTH: return new AcothFunction(context, funcNum, args, parent);
			case ATFuncNum.IMCOSH: return new ImCosHFunction(context, funcNum, args, parent);
			case ATFuncNum.IMCOT: return new ImCotFunction(context, funcNum, args, parent);
			case ATFuncNum.IMCSC: return new ImCscFunction(context, funcNum, args, parent);
			case ATFuncNum.IMCSCH: return new ImCschFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSEC: return new ImSecFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSECH: return new ImSechFunction(context, funcNum, args, parent);
			case ATFuncNum.IMSINH: return new ImSinHFunction(context, funcNum, args, parent);
			case ATFuncNum.IMTAN: return new ImTanFunction(context, funcNum, args, parent);
			case ATFuncNum.BITAND: return new BitAndFunction(context, funcNum, args, parent);
			case ATFuncNum.BITOR: return new BitOrFunction(context, funcNum, args, parent);
			case ATFuncNum.BITXOR: return new BitXorFunction(context, funcNum, args, parent);
			case ATFuncNum.BITLSHIFT: return new BitLShiftFunction(context, funcNum, args, parent);
			case ATFuncNum.BITRSHIFT: return new BitRShiftFunction(context, funcNum, args, parent);
			case ATFuncNum.BASE: return new BaseFunction(context, funcNum, args, parent);
			case ATFuncNum.DECIMAL: return new BaseToDecimal(context, funcNum, args, parent);
			case ATFuncNum.FILTERXML: return new FilterXmlFunction(context, funcNum, args, parent);
			case ATFuncNum.ARABIC: return new ArabicFunction(context, funcNum, args, parent);
			case ATFuncNum.CEILING_MATH: return new CeilingMathFunction(context, funcNum, args, parent);
			case ATFuncNum.FLOOR_MATH: return new FloorMathFunction(context, funcNum, args, parent);
			// ISO.CEILING builds the same class as CEILING.PRECISE with identical arguments, so
			// this method does not distinguish the two.
			case ATFuncNum.ISO_CEILING: return new CeilingFunction(context, funcNum, args, parent);
			case ATFuncNum.ISOWEEKNUM: return new IsoWeekNumFunction(context, funcNum, args, parent, workbook.Date1904);
			// DAYS, together with ISOWEEKNUM just above, is among the last cases that need the
			// date-system flag; every case after this passes the common four arguments only.
			case ATFuncNum.DAYS: return new DateDifference(context, funcNum, args, parent, workbook.Date1904);
			case ATFuncNum.UNICODE: return new CodePoint(context, funcNum, args, parent);
			case ATFuncNum.UNICHAR: return new CharacterFromCode(context, funcNum, args, parent);
			case ATFuncNum.BINOM_DIST_RANGE: return new BinomDistRangeFunction(context, funcNum, args, parent);
			case ATFuncNum.GAMMA: return new FirstArgumentValue(context, funcNum, args, parent);
			case ATFuncNum.GAUSS: return new GaussFunction(context, funcNum, args, parent);
			case ATFuncNum.COMBINA: return new CombinaFunction(context, funcNum, args, parent);
			case ATFuncNum.PERMUTATIONA: return new PermutationAFunction(context, funcNum, args, parent);
			case ATFuncNum.PHI: return new PhiFunction(context, funcNum, args, parent);
			case ATFuncNum.SKEW_P: return new MomentAccumulator(context, funcNum, args, parent);
			case ATFuncNum.PDURATION: return new LogBase(context, funcNum, args, parent);
			case ATFuncNum.RRI: return new CompoundGrowthRate(context, funcNum, args, parent);
			case ATFuncNum.MUNIT: return new IdentityMatrix(context, funcNum, args, parent);
			case ATFuncNum.SHEET: return new RowNumber(context, funcNum, args, parent);
			case ATFuncNum.SHEETS: return new RowCount(context, funcNum, args, parent);
			case ATFuncNum.ENCODEURL: return new EncodeUrlFunction(context, funcNum, args, parent);
			case ATFuncNum.WEBSERVICE: return new WebServiceFunction(context, funcNum, args, parent);
			case ATFuncNum.IFNA: return new IfNaFunction(context, funcNum, args, parent);
			case ATFuncNum.XOR: return new XorFunction(context, funcNum, args, parent);
			case ATFuncNum.ISFORMULA: return new IsFormulaFunction(context, funcNum, args, parent);
			case ATFuncNum.NUMBERVALUE: return new NumberValueFunction(context, funcNum, args, parent);
			// These ids fall through to one shared result. Because they are listed, they get a
			// NameErrorOperand node instead of null, which lets a caller tell them apart from
			// unlisted ids.
			case ATFuncNum.BAHTTEXT:
			case ATFuncNum.CONCAT:
			case ATFuncNum.CUBEKPIMEMBER:
			case ATFuncNum.CUBEMEMBER:
			case ATFuncNum.CUBEMEMBERPROPERTY:
			case ATFuncNum.CUBERANKEDMEMBER:
			case ATFuncNum.CUBESET:
			case ATFuncNum.CUBESETCOUNT:
			case ATFuncNum.CUBEVALUE:
			case ATFuncNum.EUROCONVERT:
			case ATFuncNum.FORECAST_ETS:
			case ATFuncNum.FORECAST_ETS_CONFINT:
			case ATFuncNum.FORECAST_ETS_SEASONALITY:
			case ATFuncNum.FORECAST_ETS_STAT:
			case ATFuncNum.FORECAST_LINEAR:
			case ATFuncNum.FORMULATEXT:
			case ATFuncNum.IFS:
			case ATFuncNum.MAXIFS:
			case ATFuncNum.MINIFS:
			case ATFuncNum.RTD:
			case ATFuncNum.SQL_REQUEST:
			case ATFuncNum.SWITCH:
			case ATFuncNum.TEXTJOIN:
				// The operand is given the same context, funcNum, args and parent as every other
				// node built here.
				return new NameErrorOperand(context, funcNum, args, parent);
			// Any id not listed ends here with null, the same result as a disabled flag or a
			// missing FunctionInfo.
			default:
				return null;
		}
	}
}
