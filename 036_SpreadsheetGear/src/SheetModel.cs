internal partial class SheetModel
{
	/// <summary>
	/// Builds the evaluator node for one function call found while reading a formula. It first
	/// finds the reference that names the function by walking down from functionNode. It then looks
	/// that reference up in the shared FunctionRegistry and maps the registered function number to
	/// a new evaluator object. Every evaluator receives the same formula reader, context, argument
	/// bindings and call node. Three outcomes are possible: a concrete evaluator, an
	/// UnsupportedFunction for a fixed group of recognized names, or null when calculation is off,
	/// the name is unregistered or no case handles the number.
	/// </summary>
	internal static ObjectBinding CreateFunction(GradientModel model, FormulaContextHolder.FunctionContext context, ObjectBinding[] arguments, ObjectBinding functionNode)
	{
		// The reader comes from the model and is passed unchanged to every constructor below. It
		// is fetched before the calculation check, so GetFormulaReader runs even on calls that
		// then return null at the next line.
		FormulaReader formulaReader = model.GetFormulaReader();
		// isCalculationEnabled is a static field on CalculationJob, so this gate is shared by
		// every model rather than set per model. While it is false, no function node is built for
		// any name, and the reference walk and registry lookup below are skipped entirely.
		if (!CalculationJob.isCalculationEnabled)
			return null;

		// Walk down the first children until the reference naming the function is found.
		ReferenceParser reference;
		// The walk starts at the call node itself, so a functionNode that is already a CellRefNode
		// or AreaRefNode is used directly with no descent at all.
		ObjectBinding node = functionNode;
		// The loop has only two exits, one for each reference node type. Any other node type leads
		// to one more step down through its first child.
		while (true)
		{
			// Each pass tests the current node as a cell reference first and as an area reference
			// second. Only a node that matches neither type takes the descent at the bottom of the
			// loop.
			CellRefNode cellRef = node as CellRefNode;
			if (cellRef != null)
			{
				// GetReference fills the out variable. Both exits of the loop assign reference,
				// which is why the compiler accepts its use after the loop even though it is
				// declared without a value.
				cellRef.GetReference(out reference);
				break;
			}
			// An area reference ends the walk in the same way as a single cell reference. Both
			// kinds produce the same ReferenceParser, and the code after the loop cannot tell
			// which kind was found.
			AreaRefNode areaRef = node as AreaRefNode;
			if (areaRef != null)
			{
				areaRef.GetReference(out reference);
				break;
			}
			// Only child 0 is ever followed, and siblings are never inspected, so the naming
			// reference must lie on the first-child chain. For example, call node, then a wrapper,
			// then a CellRefNode ends the loop after one descent, with the reference taken from
			// the CellRefNode.
			node = node.GetChild(0);
		}
		// Normalize is applied before the lookup, so the registry always sees the normalized form
		// of the reference. Cell and area references both pass through this step, whichever one
		// ended the walk.
		reference.Normalize();

		// FunctionRegistry is static on FormulaReader, so every reader shares one registry. Find
		// takes the whole parsed reference, not a plain name string.
		FunctionInfo info = FormulaReader.FunctionRegistry.Find(reference);
		// An unregistered reference returns the same null as disabled calculation. Callers
		// therefore cannot tell the two cases apart from the result alone.
		if (info == null)
			return null;

		// The switch maps the registry's function number to a constructor. Date-based functions
		// get model.Date1904 as an extra fifth argument. A few classes serve several labels and
		// receive a distinguishing integer instead.
		switch (info.GetFunctionNumber())
		{
			case ATFuncNum.ACCRINT:
				// ACCRINT is the first case that also passes model.Date1904. Every case with that
				// fifth argument reads the flag from the model at the moment this node is built.
				return new AccrintFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ACCRINTM:
				return new AccrintmFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ACOT:
				return new AcotFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ACOTH:
				return new AcothFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.AGGREGATE:
				return new AggregateFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.AMORDEGRC:
				return new AmorDegrcFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.AMORLINC:
				return new AmorLincFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ARABIC:
				return new ArabicFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ASC:
				// ASC breaks out of the switch instead of returning, so it reaches the final
				// return null. It gets no node at all, unlike the names grouped at the end that
				// receive an UnsupportedFunction.
				break;
			case ATFuncNum.AVERAGEIF:
				return new AverageIfFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.AVERAGEIFS:
				return new AverageIfsFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BASE:
				return new BaseFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BESSELI:
				return new BesselIFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BESSELJ:
				return new BesselJFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BESSELK:
				return new BesselKFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BESSELY:
				return new BesselYFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BETA_DIST:
				return new BetaDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BETA_INV:
				return new BetaInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BIN2DEC:
				return new Bin2DecFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BIN2HEX:
				return new Bin2HexFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BIN2OCT:
				return new Bin2OctFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BINOM_DIST:
				return new BinomDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BINOM_INV:
				return new BinomInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BINOM_DIST_RANGE:
				return new BinomDistRangeFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BITAND:
				return new BitAndFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BITLSHIFT:
				return new BitLShiftFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BITOR:
				return new BitOrFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BITRSHIFT:
				return new BitRShiftFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.BITXOR:
				return new BitXorFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CEILING_MATH:
				return new CeilingMathFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CEILING_PRECISE:
				return new CeilingPreciseFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CHISQ_DIST:
				return new ChisqDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CHISQ_DIST_RT:
				return new ChisqDistRtFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CHISQ_INV:
				return new ChisqInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CHISQ_INV_RT:
				return new ChisqInvRtFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CHISQ_TEST:
				return new ChisqTestFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.COMBINA:
				return new CombinaFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.COMPLEX:
				return new ComplexFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CONFIDENCE_NORM:
				return new ConfidenceNormFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CONFIDENCE_T:
				return new ConfidenceTFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CONVERT:
				return new ConvertFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.COT:
				return new CotFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.COTH:
				return new CothFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.COUNTIFS:
				return new CountIfsFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.COUPDAYBS:
				return new CoupDaysBsFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.COUPDAYS:
				return new CoupDaysFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.COUPDAYSNC:
				return new CoupDaysNcFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.COUPNCD:
				return new CoupNcdFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.COUPNUM:
				return new CoupNumFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.COUPPCD:
				return new CoupPcdFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.COVARIANCE_P:
				// COVARIANCE_P and COVARIANCE_S share CovarianceFunction. The only difference this
				// call makes between them is the integer passed last, 53 here and 54 for the next
				// case.
				return new CovarianceFunction(formulaReader, context, arguments, functionNode, 53);
			case ATFuncNum.COVARIANCE_S:
				return new CovarianceFunction(formulaReader, context, arguments, functionNode, 54);
			case ATFuncNum.CSC:
				return new CscFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CSCH:
				return new CschFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CUMIPMT:
				return new CumIpmtFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.CUMPRINC:
				return new CumPrincFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DAYS:
				// DAYS is one of the date-serial functions that takes model.Date1904. Other
				// functions in the same date-and-time group, such as EDATE, EOMONTH, WEEKNUM and
				// ISOWEEKNUM, get it the same way.
				return new DaysFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.DBCS:
				// DBCS, like ASC, leaves the switch through break and falls to the null return at
				// the end.
				break;
			case ATFuncNum.DEC2BIN:
				return new Dec2BinFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DEC2HEX:
				return new Dec2HexFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DEC2OCT:
				return new Dec2OctFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DECIMAL:
				return new DecimalFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DELTA:
				return new DeltaFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DISC:
				return new DiscFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.DOLLARDE:
				return new DollarDeFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DOLLARFR:
				return new DollarFrFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.DURATION:
				return new DurationFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.EDATE:
				return new EdateFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.EFFECT:
				return new EffectFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ENCODEURL:
				return new EncodeUrlFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.EOMONTH:
				return new EomonthFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ERF:
				// ERF and ERF_PRECISE share ErfFunction and are told apart only by the integer
				// passed last, 81 here and 82 in the next case.
				return new ErfFunction(formulaReader, context, arguments, functionNode, 81);
			case ATFuncNum.ERF_PRECISE:
				return new ErfFunction(formulaReader, context, arguments, functionNode, 82);
			case ATFuncNum.ERFC:
				return new ErfcFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ERFC_PRECISE:
				// ERFC_PRECISE builds exactly the same ErfcFunction as ERFC, with no extra
				// argument. Nothing in this call lets the two cases behave differently.
				return new ErfcFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.EXPON_DIST:
				return new AggregateNode(formulaReader, context, arguments, functionNode);
			case ATFuncNum.FACTDOUBLE:
				return new FactDoubleFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.F_DIST:
				return new BinomialFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.F_DIST_RT:
				return new BetaDistributionFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.F_INV:
				return new FInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.F_INV_RT:
				return new BetaInverseFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.F_TEST:
				return new FTestFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.FILTERXML:
				return new FilterXmlFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.FLOOR_MATH:
				return new FloorMathFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.FLOOR_PRECISE:
				return new FloorPreciseFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.FVSCHEDULE:
				return new FvScheduleFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GAMMA:
				return new GammaFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GAMMA_DIST:
				return new ChiSquareFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GAMMA_INV:
				return new FDistributionFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GAMMALN_PRECISE:
				return new ErrorFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GAUSS:
				return new GaussFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GCD:
				return new GcdFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.GESTEP:
				return new GeStepFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.HEX2BIN:
				return new Hex2BinFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.HEX2DEC:
				return new Hex2DecFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.HEX2OCT:
				return new Hex2OctFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.HYPGEOM_DIST:
				return new HypergeometricFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IFERROR:
				return new IfErrorFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IFNA:
				return new IfNaFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMABS:
				return new ImAbsFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMAGINARY:
				return new ImaginaryFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMARGUMENT:
				return new ImArgumentFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMCONJUGATE:
				return new ImConjugateFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMCOS:
				return new ImCosFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMCOSH:
				return new ImCoshFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMCOT:
				return new ImCotFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMCSC:
				return new ImCscFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMCSCH:
				return new ImCschFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMDIV:
				return new ImDivFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMEXP:
				return new ImExpFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMLN:
				return new ImLnFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMLOG10:
				return new ImLog10Function(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMLOG2:
				return new ImLog2Function(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMPOWER:
				return new ImPowerFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMPRODUCT:
				return new ImProductFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMREAL:
				return new ImRealFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSEC:
				return new ImSecFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSECH:
				return new ImSechFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSIN:
				return new ImSinFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSINH:
				return new ImSinhFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSQRT:
				return new ImSqrtFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSUB:
				return new ImSubFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMSUM:
				return new ImSumFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.IMTAN:
				return new ImTanFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.INTRATE:
				return new IntRateFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ISEVEN:
				return new IsEvenFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ISFORMULA:
				return new IsFormulaFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ISO_CEILING:
				// ISO_CEILING builds the same CeilingPreciseFunction as CEILING_PRECISE with
				// identical arguments. From this method's side the two names are therefore
				// interchangeable.
				return new CeilingPreciseFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ISODD:
				return new IsOddFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ISOWEEKNUM:
				return new IsoWeekNumFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.LCM:
				return new LcmFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.LOGNORM_DIST:
				return new LognormDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.LOGNORM_INV:
				return new GammaDistributionFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.MDURATION:
				return new MDurationFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.MODE_MULT:
				return new ModeMultFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.MODE_SNGL:
				return new ModeSnglFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.MROUND:
				return new MRoundFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.MULTINOMIAL:
				return new MultinomialFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.MUNIT:
				return new MUnitFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NEGBINOM_DIST:
				return new BinomialTailFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NETWORKDAYS:
				// NETWORKDAYS and NETWORKDAYS_INTL use separate classes, but both take
				// model.Date1904, as do WORKDAY and WORKDAY_INTL below.
				return new NetworkDaysFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.NETWORKDAYS_INTL:
				return new NetworkDaysIntlFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.NOMINAL:
				return new NominalFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NORM_DIST:
				return new NormDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NORM_INV:
				return new NormInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NORM_S_DIST:
				return new NormSDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NORM_S_INV:
				return new NormSInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.NUMBERVALUE:
				return new NumberValueFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.OCT2BIN:
				return new Oct2BinFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.OCT2DEC:
				return new Oct2DecFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.OCT2HEX:
				return new Oct2HexFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.ODDFPRICE:
				return new OddFPriceFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ODDFYIELD:
				return new OddFYieldFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ODDLPRICE:
				return new OddLPriceFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.ODDLYIELD:
				return new OddLYieldFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.PDURATION:
				return new PDurationFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.PERCENTILE_EXC:
				// QuartilePercentileFunction serves four labels: PERCENTILE_EXC, PERCENTILE_INC,
				// QUARTILE_EXC and QUARTILE_INC. Each gets its own integer, 176, 177, 186 or 187,
				// and that integer is the only thing that differs between them here.
				return new QuartilePercentileFunction(formulaReader, context, arguments, functionNode, 176);
			case ATFuncNum.PERCENTILE_INC:
				return new QuartilePercentileFunction(formulaReader, context, arguments, functionNode, 177);
			case ATFuncNum.PERCENTRANK_EXC:
				// PERCENTRANK_EXC and PERCENTRANK_INC share PercentRankFunction and are told apart
				// by 178 and 179.
				return new PercentRankFunction(formulaReader, context, arguments, functionNode, 178);
			case ATFuncNum.PERCENTRANK_INC:
				return new PercentRankFunction(formulaReader, context, arguments, functionNode, 179);
			case ATFuncNum.PERMUTATIONA:
				return new PermutationAFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.PHI:
				return new PhiFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.POISSON_DIST:
				return new PoissonDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.PRICE:
				return new PriceFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.PRICEDISC:
				return new PriceDiscFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.PRICEMAT:
				return new PriceMatFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.QUARTILE_EXC:
				return new QuartilePercentileFunction(formulaReader, context, arguments, functionNode, 186);
			case ATFuncNum.QUARTILE_INC:
				return new QuartilePercentileFunction(formulaReader, context, arguments, functionNode, 187);
			case ATFuncNum.QUOTIENT:
				return new QuotientFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.RANDBETWEEN:
				return new RandBetweenFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.RANK_AVG:
				// RANK_AVG and RANK_EQ share RankFunction and are told apart by 190 and 191.
				return new RankFunction(formulaReader, context, arguments, functionNode, 190);
			case ATFuncNum.RANK_EQ:
				return new RankFunction(formulaReader, context, arguments, functionNode, 191);
			case ATFuncNum.RECEIVED:
				return new ReceivedFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.RRI:
				return new RriFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SEC:
				return new SecFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SECH:
				return new SechFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SERIESSUM:
				return new SeriesSumFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SHEET:
				return new SheetFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SHEETS:
				return new SheetsFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SKEW_P:
				return new SkewPFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.SQRTPI:
				return new SqrtPiFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.STDEV_P:
				// DescriptiveStatFunction serves STDEV_P, STDEV_S, VAR_P and VAR_S. Each receives
				// a different integer, 203, 204, 219 or 220, and no other argument differs between
				// them.
				return new DescriptiveStatFunction(formulaReader, context, arguments, functionNode, 203);
			case ATFuncNum.STDEV_S:
				return new DescriptiveStatFunction(formulaReader, context, arguments, functionNode, 204);
			case ATFuncNum.SUMIFS:
				return new SumIfsFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.TBILLEQ:
				return new TBillEqFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.TBILLPRICE:
				return new TBillPriceFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.TBILLYIELD:
				return new TBillYieldFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.T_DIST:
				return new TDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.T_DIST_2T:
				return new TDist2TFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.T_DIST_RT:
				return new TDistRtFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.T_INV:
				return new TInvFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.T_INV_2T:
				return new TInv2TFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.T_TEST:
				return new TTestFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.UNICHAR:
				return new UnicharFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.UNICODE:
				return new UnicodeFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.VAR_P:
				return new DescriptiveStatFunction(formulaReader, context, arguments, functionNode, 219);
			case ATFuncNum.VAR_S:
				return new DescriptiveStatFunction(formulaReader, context, arguments, functionNode, 220);
			case ATFuncNum.WEBSERVICE:
				return new WebServiceFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.WEEKNUM:
				return new WeekNumFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.WEIBULL_DIST:
				return new WeibullDistFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.WORKDAY:
				return new WorkdayFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.WORKDAY_INTL:
				return new WorkdayIntlFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.XIRR:
				// XIRR and XNPV receive model.Date1904 alongside their arguments, matching the
				// other date-aware financial constructors such as PRICE, YIELD and the TBILL
				// group.
				return new XirrFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.XNPV:
				return new XnpvFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.XOR:
				return new XorFunction(formulaReader, context, arguments, functionNode);
			case ATFuncNum.YEARFRAC:
				return new YearFracFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.YIELD:
				return new YieldFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.YIELDDISC:
				return new YieldDiscFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.YIELDMAT:
				return new YieldMatFunction(formulaReader, context, arguments, functionNode, model.Date1904);
			case ATFuncNum.Z_TEST:
				return new ZTestFunction(formulaReader, context, arguments, functionNode);

			// Functions that are recognized but not evaluated.
			case ATFuncNum.BAHTTEXT:
			// These stacked labels have no statements between them, so each name falls through to
			// the single constructor call at the end of the group.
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
				// This group receives an actual node rather than null, built with the same four
				// arguments as every evaluator. A formula calling one of these names therefore
				// still gets an object in the tree.
				return new UnsupportedFunction(formulaReader, context, arguments, functionNode);
		}
		// This point is reached only for ASC, DBCS, and any registered function number that has no
		// case in the switch. All of them produce null, just like the early returns above.
		return null;
	}
}
