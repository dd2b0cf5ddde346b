/*
 * Builds the node that will evaluate a parsed function call. CreateFunction first checks a global
 * feature flag. It then walks down the first-child chain of the call node until it reaches a
 * cell-reference or named-range expression, whose Evaluate call fills a tokenizer. The tokenizer
 * is compiled and looked up in FormulaCompiler's static function-token table, and the token's
 * function number picks one constructor. Every constructor gets the same compiler, kind, argument
 * array and call node; most date and financial ones also get the format's Date1904 value, and a
 * few shared classes get an extra integer selector.
 */
using System;

#region Function Class

internal partial class BondFunctions
{
	#region Internal Methods

	/// <summary>
	/// Returns null in three cases: the feature flag is off, the lookup finds no token, or the
	/// function number is ASC, DBCS or has no case. Otherwise it returns a new node built from the
	/// shared inputs. The args array and self are passed on as the same references, so the new node
	/// sees the caller's array and call node rather than copies.
	/// </summary>
	internal static Argument CreateFunction(GradientFillFormat format, CalcKind.NodeKind kind, Argument[] args, Argument self)
	{
		// The compiler is read from the format before the feature-flag test, so GetCompiler runs
		// even on calls that end up returning null. The constructors below take this compiler
		// rather than the format itself.
		FormulaCompiler compiler = format.GetCompiler();

		// When the flag is off, no tree walk or lookup happens and the result is null. That is the
		// same value an unknown function gives, so the return value alone does not show which case
		// occurred.
		if (!FeatureFlags.IsEnabled)
			return null;

		// This is declared without a value, yet C# definite assignment holds. The loop below can
		// only be left through a break that directly follows an Evaluate call filling tokenizer as
		// an out argument.
		FormulaTokenizer tokenizer;
		// The walk starts at the call node itself, so if self is already a cell reference or a
		// named range it is evaluated with no descent at all.
		Argument node = self;
		{
			// At each level the node is tested against the two expression types, and any other
			// node is replaced by its child at index 0. The loop ends only when one of the two
			// types is reached. Example: for a call node whose child 0 is a wrapper, whose child 0
			// is in turn a named range, the walk takes two steps and stops at the named range.
			while (true)
			{
				{
					// The cell-reference test comes before the named-range test, so if a node
					// passed both tests the cell-reference path would be taken.
					var cellReference = node as CellReferenceExpression;
					if (cellReference != null)
					{
						// The break leaves the walk at once, so nothing below the first matching
						// node is visited.
						cellReference.Evaluate(out tokenizer);
						break;
					}
				}
				{
					// Reached only when the current node is not a cell reference; handled the same
					// way, with Evaluate filling the tokenizer before the break.
					var namedRange = node as NamedRangeExpression;
					if (namedRange != null)
					{
						namedRange.Evaluate(out tokenizer);
						break;
					}
				}
				// Only child 0 is followed, so other children of each node are never looked at
				// during this walk.
				node = node.GetChild(0);
			}
		}

		// This runs on the tokenizer that Evaluate returned, before it is used as the lookup key.
		// The lookup below therefore always receives a tokenizer on which _Compile has already
		// been called.
		tokenizer._Compile();
		// FunctionTokens is reached through the FormulaCompiler type, not through the compiler
		// instance taken from the format. The result therefore depends only on the tokenizer, not
		// on which format was passed in.
		FunctionToken token = FormulaCompiler.FunctionTokens.Lookup(tokenizer);
		// A tokenizer with no matching entry ends here with null, before any function number is
		// examined.
		if (token == null)
			return null;

		// Each case builds a fresh node. Several function numbers share one class; where they do,
		// they are told apart either not at all or by a trailing integer argument. Numbers that
		// match no case fall to default and return null.
		switch (token.GetFunctionNumber())
		{
			#region Math Functions

			// Math cases pass only the four shared inputs, with no Date1904 value and no selector.
			case ATFuncNum.RANDBETWEEN:
				return new RandBetweenFunction(compiler, kind, args, self);
			case ATFuncNum.QUOTIENT:
				return new QuotientFunction(compiler, kind, args, self);
			case ATFuncNum.SQRTPI:
				return new SqrtPiFunction(compiler, kind, args, self);
			case ATFuncNum.FACTDOUBLE:
				return new FactDoubleFunction(compiler, kind, args, self);
			case ATFuncNum.MROUND:
				return new MRoundFunction(compiler, kind, args, self);
			case ATFuncNum.ISEVEN:
				return new IsEvenFunction(compiler, kind, args, self);
			case ATFuncNum.ISODD:
				return new IsOddFunction(compiler, kind, args, self);
			case ATFuncNum.GCD:
				return new GcdFunction(compiler, kind, args, self);
			case ATFuncNum.LCM:
				return new LcmFunction(compiler, kind, args, self);
			case ATFuncNum.SERIESSUM:
				return new SeriesSumFunction(compiler, kind, args, self);
			case ATFuncNum.MULTINOMIAL:
				return new MultinomialFunction(compiler, kind, args, self);
			// CEILING_PRECISE and ISO_CEILING fall through to one constructor call with identical
			// arguments, so nothing passed at construction tells the two apart.
			case ATFuncNum.CEILING_PRECISE:
			case ATFuncNum.ISO_CEILING:
				return new CeilingPreciseFunction(compiler, kind, args, self);
			case ATFuncNum.FLOOR_PRECISE:
				return new FloorPreciseFunction(compiler, kind, args, self);
			case ATFuncNum.CEILING_MATH:
				return new CeilingMathFunction(compiler, kind, args, self);
			case ATFuncNum.FLOOR_MATH:
				return new FloorMathFunction(compiler, kind, args, self);
			case ATFuncNum.AGGREGATE:
				return new AggregateFunction(compiler, kind, args, self);
			case ATFuncNum.COT:
				return new CotFunction(compiler, kind, args, self);
			case ATFuncNum.SEC:
				return new SecFunction(compiler, kind, args, self);
			case ATFuncNum.CSC:
				return new CscFunction(compiler, kind, args, self);
			case ATFuncNum.ACOT:
				return new AcotFunction(compiler, kind, args, self);
			case ATFuncNum.COTH:
				return new CothFunction(compiler, kind, args, self);
			case ATFuncNum.CSCH:
				return new CschFunction(compiler, kind, args, self);
			case ATFuncNum.SECH:
				return new SechFunction(compiler, kind, args, self);
			case ATFuncNum.ACOTH:
				return new AcothFunction(compiler, kind, args, self);
			case ATFuncNum.BASE:
				return new BaseConversion(compiler, kind, args, self);
			case ATFuncNum.DECIMAL:
				return new ArrayFormulaFunction(compiler, kind, args, self);
			case ATFuncNum.ARABIC:
				return new ArabicFunction(compiler, kind, args, self);
			case ATFuncNum.GAMMA:
				return new GammaFunction(compiler, kind, args, self);
			case ATFuncNum.GAUSS:
				return new GaussFunction(compiler, kind, args, self);
			case ATFuncNum.COMBINA:
				return new CombinaFunction(compiler, kind, args, self);
			case ATFuncNum.PERMUTATIONA:
				return new PermutationAFunction(compiler, kind, args, self);
			case ATFuncNum.PHI:
				return new PhiFunction(compiler, kind, args, self);
			case ATFuncNum.MUNIT:
				return new MUnitFunction(compiler, kind, args, self);

			#endregion

			#region Date Functions

			// Each date case receives format.Date1904 as a fifth argument, read at creation time.
			// Apart from its compiler, it is the only part of the format that reaches any node.
			case ATFuncNum.EDATE:
				return new EDateFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.EOMONTH:
				return new EOMonthFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.YEARFRAC:
				return new DayCountContext(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.WEEKNUM:
				return new WeekNumFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.NETWORKDAYS:
				return new NetworkDaysFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.WORKDAY:
				return new WorkDayFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.NETWORKDAYS_INTL:
				return new NetworkDaysIntlFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.WORKDAY_INTL:
				return new WorkDayIntlFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ISOWEEKNUM:
				return new IsoWeekNumFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.DAYS:
				return new DaysFunction(compiler, kind, args, self, format.Date1904);

			#endregion

			#region Financial Functions

			// Most financial cases take Date1904 too. CUMIPMT, CUMPRINC, EFFECT, NOMINAL,
			// DOLLARDE, DOLLARFR, FVSCHEDULE, PDURATION and RRI are built without it, like the
			// math cases.
			case ATFuncNum.XIRR:
				return new XirrFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.XNPV:
				return new XnpvFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ACCRINT:
				return new AccrIntFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ACCRINTM:
				return new AccrIntMFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.COUPDAYBS:
				return new CoupDaysBsFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.COUPDAYS:
				return new CoupDaysFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.COUPDAYSNC:
				return new CoupDaysNcFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.COUPNCD:
				return new CoupNcdFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.COUPNUM:
				return new CoupNumFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.COUPPCD:
				return new CoupPcdFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.CUMIPMT:
				return new CumIpmtFunction(compiler, kind, args, self);
			case ATFuncNum.CUMPRINC:
				return new CumPrincFunction(compiler, kind, args, self);
			case ATFuncNum.TBILLEQ:
				return new TBillEqFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.TBILLPRICE:
				return new TBillPriceFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.TBILLYIELD:
				return new TBillYieldFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.EFFECT:
				return new EffectFunction(compiler, kind, args, self);
			case ATFuncNum.NOMINAL:
				return new NominalFunction(compiler, kind, args, self);
			case ATFuncNum.DOLLARDE:
				return new DollarDeFunction(compiler, kind, args, self);
			case ATFuncNum.DOLLARFR:
				return new DollarFrFunction(compiler, kind, args, self);
			case ATFuncNum.PRICE:
				return new PriceFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.YIELD:
				return new YieldFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ODDFPRICE:
				return new OddFPriceFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ODDFYIELD:
				return new OddFYieldFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ODDLPRICE:
				return new EvenFirstPeriodFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.ODDLYIELD:
				return new OddFirstPeriodFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.PRICEMAT:
				return new OddLastPeriodFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.PRICEDISC:
				return new DiscountPriceFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.YIELDMAT:
				return new OddLastPeriodRateFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.YIELDDISC:
				return new DiscountYieldFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.INTRATE:
				return new IntRateFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.DISC:
				return new DiscFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.RECEIVED:
				return new ReceivedFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.DURATION:
				return new DurationFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.MDURATION:
				return new MDurationFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.AMORDEGRC:
				return new AmorDegrcFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.AMORLINC:
				return new AmorLincFunction(compiler, kind, args, self, format.Date1904);
			case ATFuncNum.FVSCHEDULE:
				return new FvScheduleFunction(compiler, kind, args, self);
			case ATFuncNum.PDURATION:
				return new PDurationFunction(compiler, kind, args, self);
			case ATFuncNum.RRI:
				return new RriFunction(compiler, kind, args, self);

			#endregion

			#region Engineering Functions

			// Engineering cases take no Date1904; only the ERF pair below adds an integer
			// selector.
			case ATFuncNum.BESSELI:
				return new BesselIFunction(compiler, kind, args, self);
			case ATFuncNum.BESSELJ:
				return new BesselJFunction(compiler, kind, args, self);
			case ATFuncNum.BESSELK:
				return new BesselKFunction(compiler, kind, args, self);
			case ATFuncNum.BESSELY:
				return new BesselYFunction(compiler, kind, args, self);
			case ATFuncNum.BIN2DEC:
				return new Bin2DecFunction(compiler, kind, args, self);
			case ATFuncNum.BIN2HEX:
				return new Bin2HexFunction(compiler, kind, args, self);
			case ATFuncNum.BIN2OCT:
				return new Bin2OctFunction(compiler, kind, args, self);
			case ATFuncNum.DEC2BIN:
				return new Dec2BinFunction(compiler, kind, args, self);
			case ATFuncNum.DEC2HEX:
				return new Dec2HexFunction(compiler, kind, args, self);
			case ATFuncNum.DEC2OCT:
				return new Dec2OctFunction(compiler, kind, args, self);
			case ATFuncNum.HEX2BIN:
				return new Hex2BinFunction(compiler, kind, args, self);
			case ATFuncNum.HEX2DEC:
				return new Hex2DecFunction(compiler, kind, args, self);
			case ATFuncNum.HEX2OCT:
				return new Hex2OctFunction(compiler, kind, args, self);
			case ATFuncNum.OCT2BIN:
				return new Oct2BinFunction(compiler, kind, args, self);
			case ATFuncNum.OCT2DEC:
				return new Oct2DecFunction(compiler, kind, args, self);
			case ATFuncNum.OCT2HEX:
				return new Oct2HexFunction(compiler, kind, args, self);
			// ERF and ERF_PRECISE share ErfFunction and differ only in the trailing integer passed
			// to the constructor: 81 here and 82 in the next case.
			case ATFuncNum.ERF:
				return new ErfFunction(compiler, kind, args, self, 81);
			case ATFuncNum.ERF_PRECISE:
				return new ErfFunction(compiler, kind, args, self, 82);
			// Unlike the ERF pair, ERFC and ERFC_PRECISE share one constructor call with no
			// selector, so both receive identical arguments.
			case ATFuncNum.ERFC:
			case ATFuncNum.ERFC_PRECISE:
				return new ErfcFunction(compiler, kind, args, self);
			case ATFuncNum.DELTA:
				return new DeltaFunction(compiler, kind, args, self);
			case ATFuncNum.GESTEP:
				return new GeStepFunction(compiler, kind, args, self);
			case ATFuncNum.CONVERT:
				return new ConvertFunction(compiler, kind, args, self);
			case ATFuncNum.BITAND:
				return new BitAndFunction(compiler, kind, args, self);
			case ATFuncNum.BITOR:
				return new BitOrFunction(compiler, kind, args, self);
			case ATFuncNum.BITXOR:
				return new BitXorFunction(compiler, kind, args, self);
			case ATFuncNum.BITLSHIFT:
				return new BitLShiftFunction(compiler, kind, args, self);
			case ATFuncNum.BITRSHIFT:
				return new BitRShiftFunction(compiler, kind, args, self);

			#endregion

			#region Complex Number Functions

			// Each complex-number case builds its own class from the four shared inputs; none
			// takes Date1904 or a selector.
			case ATFuncNum.COMPLEX:
				return new ComplexFunction(compiler, kind, args, self);
			case ATFuncNum.IMABS:
				return new ComplexRealFunction(compiler, kind, args, self);
			case ATFuncNum.IMAGINARY:
				return new ComplexImaginaryFunction(compiler, kind, args, self);
			case ATFuncNum.IMARGUMENT:
				return new ComplexReciprocalFunction(compiler, kind, args, self);
			case ATFuncNum.IMCONJUGATE:
				return new ComplexSquareFunction(compiler, kind, args, self);
			case ATFuncNum.IMCOS:
				return new ComplexExpFunction(compiler, kind, args, self);
			case ATFuncNum.IMDIV:
				return new ComplexDivideFunction(compiler, kind, args, self);
			case ATFuncNum.IMEXP:
				return new ComplexSqrtFunction(compiler, kind, args, self);
			case ATFuncNum.IMLN:
				return new ComplexNegateFunction(compiler, kind, args, self);
			case ATFuncNum.IMLOG10:
				return new ComplexConjugateFunction(compiler, kind, args, self);
			case ATFuncNum.IMLOG2:
				return new ComplexHalfFunction(compiler, kind, args, self);
			case ATFuncNum.IMPOWER:
				return new ComplexPowerFunction(compiler, kind, args, self);
			case ATFuncNum.IMPRODUCT:
				return new ComplexSumFunction(compiler, kind, args, self);
			case ATFuncNum.IMREAL:
				return new ImRealFunction(compiler, kind, args, self);
			case ATFuncNum.IMSIN:
				return new ImSinFunction(compiler, kind, args, self);
			case ATFuncNum.IMSQRT:
				return new ImSqrtFunction(compiler, kind, args, self);
			case ATFuncNum.IMSUB:
				return new ImSubFunction(compiler, kind, args, self);
			case ATFuncNum.IMSUM:
				return new ImSumFunction(compiler, kind, args, self);
			case ATFuncNum.IMCOSH:
				return new ArrayReferenceFunctionOne(compiler, kind, args, self);
			case ATFuncNum.IMCOT:
				return new ArrayReferenceFunctionTwo(compiler, kind, args, self);
			case ATFuncNum.IMCSC:
				return new ArrayReferenceFunctionThree(compiler, kind, args, self);
			case ATFuncNum.IMCSCH:
				return new ArrayReferenceFunctionFour(compiler, kind, args, self);
			case ATFuncNum.IMSEC:
				return new ArrayReferenceFunctionFive(compiler, kind, args, self);
			case ATFuncNum.IMSECH:
				return new ArrayReferenceFunctionSix(compiler, kind, args, self);
			case ATFuncNum.IMSINH:
				return new ArrayReferenceFunctionSeven(compiler, kind, args, self);
			case ATFuncNum.IMTAN:
				return new ArrayReferenceFunctionEight(compiler, kind, args, self);

			#endregion

			#region Statistical Functions

			// Most statistical cases have one class per number. The covariance group, the
			// standard-deviation and variance group, the percentile and quartile group, the
			// percent-rank pair and the rank pair instead each share a class and pass an integer
			// selector.
			case ATFuncNum.AVERAGEIF:
				return new AverageIfFunction(compiler, kind, args, self);
			case ATFuncNum.AVERAGEIFS:
				return new AverageIfsFunction(compiler, kind, args, self);
			case ATFuncNum.COUNTIFS:
				return new CountIfsFunction(compiler, kind, args, self);
			case ATFuncNum.SUMIFS:
				return new SumIfsFunction(compiler, kind, args, self);
			case ATFuncNum.BETA_DIST:
				return new BetaDistFunction(compiler, kind, args, self);
			case ATFuncNum.BETA_INV:
				return new BetaInvFunction(compiler, kind, args, self);
			case ATFuncNum.BINOM_DIST:
				return new BinomDistFunction(compiler, kind, args, self);
			case ATFuncNum.BINOM_INV:
				return new BinomInvFunction(compiler, kind, args, self);
			case ATFuncNum.BINOM_DIST_RANGE:
				return new BinomDistRangeFunction(compiler, kind, args, self);
			case ATFuncNum.CHISQ_DIST:
				return new ChiSqDistFunction(compiler, kind, args, self);
			case ATFuncNum.CHISQ_DIST_RT:
				return new ChiSqDistRtFunction(compiler, kind, args, self);
			case ATFuncNum.CHISQ_INV:
				return new ChiSqInvFunction(compiler, kind, args, self);
			case ATFuncNum.CHISQ_INV_RT:
				return new ChiSqInvRtFunction(compiler, kind, args, self);
			case ATFuncNum.CHISQ_TEST:
				return new ChiSqTestFunction(compiler, kind, args, self);
			case ATFuncNum.CONFIDENCE_NORM:
				return new ConfidenceNormFunction(compiler, kind, args, self);
			case ATFuncNum.CONFIDENCE_T:
				return new ConfidenceTFunction(compiler, kind, args, self);
			// The two covariance numbers share CovarianceFunction and are told apart by the
			// trailing value: 53 for COVARIANCE_P and 54 for COVARIANCE_S.
			case ATFuncNum.COVARIANCE_P:
				return new CovarianceFunction(compiler, kind, args, self, 53);
			case ATFuncNum.COVARIANCE_S:
				return new CovarianceFunction(compiler, kind, args, self, 54);
			case ATFuncNum.EXPON_DIST:
				return new ExponDistFunction(compiler, kind, args, self);
			case ATFuncNum.F_DIST:
				return new FDistFunction(compiler, kind, args, self);
			case ATFuncNum.F_DIST_RT:
				return new FDistRtFunction(compiler, kind, args, self);
			case ATFuncNum.F_INV:
				return new FInvFunction(compiler, kind, args, self);
			case ATFuncNum.F_INV_RT:
				return new FInvRtFunction(compiler, kind, args, self);
			case ATFuncNum.GAMMA_DIST:
				return new GammaDistFunction(compiler, kind, args, self);
			case ATFuncNum.GAMMA_INV:
				return new GammaInvFunction(compiler, kind, args, self);
			case ATFuncNum.GAMMALN_PRECISE:
				return new GammaLnPreciseFunction(compiler, kind, args, self);
			case ATFuncNum.HYPGEOM_DIST:
				return new HypGeomDistFunction(compiler, kind, args, self);
			case ATFuncNum.LOGNORM_DIST:
				return new LogNormDistFunction(compiler, kind, args, self);
			case ATFuncNum.LOGNORM_INV:
				return new LogNormInvFunction(compiler, kind, args, self);
			case ATFuncNum.NEGBINOM_DIST:
				return new NegBinomDistFunction(compiler, kind, args, self);
			case ATFuncNum.NORM_DIST:
				return new NormDistFunction(compiler, kind, args, self);
			case ATFuncNum.NORM_INV:
				return new NormInvFunction(compiler, kind, args, self);
			case ATFuncNum.NORM_S_DIST:
				return new NormSDistFunction(compiler, kind, args, self);
			case ATFuncNum.NORM_S_INV:
				return new NormSInvFunction(compiler, kind, args, self);
			case ATFuncNum.POISSON_DIST:
				return new PoissonDistFunction(compiler, kind, args, self);
			case ATFuncNum.T_DIST:
				return new TDistFunction(compiler, kind, args, self);
			case ATFuncNum.T_DIST_2T:
				return new TDist2TFunction(compiler, kind, args, self);
			case ATFuncNum.T_DIST_RT:
				return new TDistRtFunction(compiler, kind, args, self);
			case ATFuncNum.T_INV:
				return new TInvFunction(compiler, kind, args, self);
			case ATFuncNum.T_INV_2T:
				return new TInv2TFunction(compiler, kind, args, self);
			case ATFuncNum.WEIBULL_DIST:
				return new WeibullDistFunction(compiler, kind, args, self);
			// STDEV_P, STDEV_S, VAR_P and VAR_S all build StDevPFunction. They differ only in the
			// trailing values 203, 204, 219 and 220, in that order.
			case ATFuncNum.STDEV_P:
				return new StDevPFunction(compiler, kind, args, self, 203);
			case ATFuncNum.STDEV_S:
				return new StDevPFunction(compiler, kind, args, self, 204);
			case ATFuncNum.VAR_P:
				return new StDevPFunction(compiler, kind, args, self, 219);
			case ATFuncNum.VAR_S:
				return new StDevPFunction(compiler, kind, args, self, 220);
			case ATFuncNum.F_TEST:
				return new FTestFunction(compiler, kind, args, self);
			case ATFuncNum.T_TEST:
				return new TTestFunction2(compiler, kind, args, self);
			case ATFuncNum.Z_TEST:
				return new ZTestFunction2(compiler, kind, args, self);
			case ATFuncNum.MODE_SNGL:
				return new ModeSnglFunction(compiler, kind, args, self);
			case ATFuncNum.MODE_MULT:
				return new ModeMultFunction(compiler, kind, args, self);
			// Four numbers share PercentileQuartileFunction: 177 and 176 for the inclusive and
			// exclusive percentile, and 187 and 186 for the inclusive and exclusive quartile. In
			// each pair the INC value is one higher than the EXC value.
			case ATFuncNum.PERCENTILE_INC:
				return new PercentileQuartileFunction(compiler, kind, args, self, 177);
			case ATFuncNum.PERCENTILE_EXC:
				return new PercentileQuartileFunction(compiler, kind, args, self, 176);
			case ATFuncNum.QUARTILE_INC:
				return new PercentileQuartileFunction(compiler, kind, args, self, 187);
			case ATFuncNum.QUARTILE_EXC:
				return new PercentileQuartileFunction(compiler, kind, args, self, 186);
			// PercentRankFunction follows the same pattern: 179 for PERCENTRANK_INC and 178 for
			// PERCENTRANK_EXC.
			case ATFuncNum.PERCENTRANK_INC:
				return new PercentRankFunction(compiler, kind, args, self, 179);
			case ATFuncNum.PERCENTRANK_EXC:
				return new PercentRankFunction(compiler, kind, args, self, 178);
			// The shared RankFunction gets 191 for RANK_EQ here and 190 for RANK_AVG in the next
			// case.
			case ATFuncNum.RANK_EQ:
				return new RankFunction(compiler, kind, args, self, 191);
			case ATFuncNum.RANK_AVG:
				return new RankFunction(compiler, kind, args, self, 190);
			case ATFuncNum.SKEW_P:
				return new SkewPFunction(compiler, kind, args, self);

			#endregion

			#region Information, Logical and Text Functions

			// Information, logical and text cases each build a distinct class from the four shared
			// inputs, without Date1904 or a selector.
			case ATFuncNum.IFERROR:
				return new IfErrorFunction(compiler, kind, args, self);
			case ATFuncNum.IFNA:
				return new IfNaFunction(compiler, kind, args, self);
			case ATFuncNum.XOR:
				return new XorFunction(compiler, kind, args, self);
			case ATFuncNum.ISFORMULA:
				return new IsFormulaFunction(compiler, kind, args, self);
			case ATFuncNum.NUMBERVALUE:
				return new NumberValueFunction(compiler, kind, args, self);
			case ATFuncNum.UNICODE:
				return new UnicodeFunction(compiler, kind, args, self);
			case ATFuncNum.UNICHAR:
				return new UniCharFunction(compiler, kind, args, self);
			case ATFuncNum.SHEET:
				return new SheetFunction(compiler, kind, args, self);
			case ATFuncNum.SHEETS:
				return new SheetsFunction(compiler, kind, args, self);
			case ATFuncNum.FILTERXML:
				return new FilterXmlFunction(compiler, kind, args, self);
			case ATFuncNum.ENCODEURL:
				return new EncodeUrlFunction(compiler, kind, args, self);
			case ATFuncNum.WEBSERVICE:
				return new WebServiceFunction(compiler, kind, args, self);

			#endregion

			#region Unsupported Functions

			// All of these numbers build an UnsupportedFunction node. Unlike an unknown number,
			// they give the caller a non-null node.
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
				return new UnsupportedFunction(compiler, kind, args, self);

			#endregion

			#region Unknown Function

			// ASC and DBCS are named here but share the default branch, so they get the same null
			// as a number with no case. Moving them into the group above would make them return an
			// UnsupportedFunction node instead.
			case ATFuncNum.ASC:
			case ATFuncNum.DBCS:
			default:
				// As with the two earlier null returns, this signals that no function node was
				// created for the call.
				return null;

			#endregion
		}
	}

	#endregion
}

#endregion
