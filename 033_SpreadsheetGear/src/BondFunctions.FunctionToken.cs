internal partial class BondFunctions
{
    internal partial class FunctionToken : BondFunctions.FunctionInfo
    {
        /// <summary>
        /// Static constructor that fills the shared name table. The runtime runs it once, before
        /// the first FunctionToken instance is created or any of its static members is used, so
        /// FunctionInfo's constructor and FunctionMap.Add can read names from the table. The order
        /// of the calls does not matter, because each call writes into the slot chosen by its enum
        /// value instead of appending. A second call with the same enum value would overwrite the
        /// first name.
        /// </summary>
        static FunctionToken()
        {
            // The table has 234 slots, so every ATFuncNum value passed to RegisterName must be in
            // 0..233. A value of 234 or more throws IndexOutOfRangeException. Inside a static
            // constructor that surfaces as TypeInitializationException, and the type can no longer
            // be used. Slots that no call names stay null.
            functionNames = new string[234];
            // Each string is the exact text stored for that function, including any dots such as
            // "BETA.DIST". FunctionMap.Add hashes these strings to choose a bucket, so editing a
            // name here changes which bucket its token lands in.
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.AVERAGEIF, "AVERAGEIF");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.AVERAGEIFS, "AVERAGEIFS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BETA_DIST, "BETA.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BETA_INV, "BETA.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BINOM_DIST, "BINOM.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BINOM_INV, "BINOM.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CHISQ_DIST, "CHISQ.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CHISQ_DIST_RT, "CHISQ.DIST.RT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CHISQ_INV, "CHISQ.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CHISQ_INV_RT, "CHISQ.INV.RT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CHISQ_TEST, "CHISQ.TEST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CONFIDENCE_NORM, "CONFIDENCE.NORM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CONFIDENCE_T, "CONFIDENCE.T");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUNTIFS, "COUNTIFS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COVARIANCE_P, "COVARIANCE.P");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COVARIANCE_S, "COVARIANCE.S");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBEKPIMEMBER, "CUBEKPIMEMBER");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBEMEMBER, "CUBEMEMBER");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBEMEMBERPROPERTY, "CUBEMEMBERPROPERTY");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBERANKEDMEMBER, "CUBERANKEDMEMBER");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBESET, "CUBESET");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBESETCOUNT, "CUBESETCOUNT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUBEVALUE, "CUBEVALUE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ERF_PRECISE, "ERF.PRECISE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ERFC_PRECISE, "ERFC.PRECISE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.EXPON_DIST, "EXPON.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.F_DIST, "F.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.F_DIST_RT, "F.DIST.RT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.F_INV, "F.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.F_INV_RT, "F.INV.RT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.F_TEST, "F.TEST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FLOOR_PRECISE, "FLOOR.PRECISE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GAMMA_DIST, "GAMMA.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GAMMA_INV, "GAMMA.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GAMMALN_PRECISE, "GAMMALN.PRECISE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.HYPGEOM_DIST, "HYPGEOM.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IFERROR, "IFERROR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.LOGNORM_DIST, "LOGNORM.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.LOGNORM_INV, "LOGNORM.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MODE_MULT, "MODE.MULT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MODE_SNGL, "MODE.SNGL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NEGBINOM_DIST, "NEGBINOM.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NETWORKDAYS_INTL, "NETWORKDAYS.INTL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NORM_DIST, "NORM.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NORM_INV, "NORM.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NORM_S_DIST, "NORM.S.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NORM_S_INV, "NORM.S.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PERCENTILE_EXC, "PERCENTILE.EXC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PERCENTILE_INC, "PERCENTILE.INC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PERCENTRANK_EXC, "PERCENTRANK.EXC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PERCENTRANK_INC, "PERCENTRANK.INC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.POISSON_DIST, "POISSON.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.QUARTILE_EXC, "QUARTILE.EXC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.QUARTILE_INC, "QUARTILE.INC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.RANK_AVG, "RANK.AVG");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.RANK_EQ, "RANK.EQ");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.STDEV_P, "STDEV.P");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.STDEV_S, "STDEV.S");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SUMIFS, "SUMIFS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.T_DIST, "T.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.T_DIST_2T, "T.DIST.2T");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.T_DIST_RT, "T.DIST.RT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.T_INV, "T.INV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.T_INV_2T, "T.INV.2T");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.T_TEST, "T.TEST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.VAR_P, "VAR.P");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.VAR_S, "VAR.S");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.WEIBULL_DIST, "WEIBULL.DIST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.WORKDAY_INTL, "WORKDAY.INTL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.Z_TEST, "Z.TEST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ACOT, "ACOT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ACOTH, "ACOTH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ARABIC, "ARABIC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ASC, "ASC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BAHTTEXT, "BAHTTEXT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BASE, "BASE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BINOM_DIST_RANGE, "BINOM.DIST.RANGE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BITAND, "BITAND");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BITLSHIFT, "BITLSHIFT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BITOR, "BITOR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BITRSHIFT, "BITRSHIFT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BITXOR, "BITXOR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CEILING_MATH, "CEILING.MATH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COMBINA, "COMBINA");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COT, "COT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COTH, "COTH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CSC, "CSC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CSCH, "CSCH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DAYS, "DAYS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DBCS, "DBCS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DECIMAL, "DECIMAL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ENCODEURL, "ENCODEURL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.EUROCONVERT, "EUROCONVERT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FILTERXML, "FILTERXML");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FLOOR_MATH, "FLOOR.MATH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FORMULATEXT, "FORMULATEXT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GAMMA, "GAMMA");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GAUSS, "GAUSS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IFNA, "IFNA");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ISFORMULA, "ISFORMULA");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ISO_CEILING, "ISO.CEILING");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ISOWEEKNUM, "ISOWEEKNUM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MUNIT, "MUNIT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NUMBERVALUE, "NUMBERVALUE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PDURATION, "PDURATION");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PERMUTATIONA, "PERMUTATIONA");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PHI, "PHI");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.RRI, "RRI");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SEC, "SEC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SECH, "SECH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SHEET, "SHEET");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SHEETS, "SHEETS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SKEW_P, "SKEW.P");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.UNICHAR, "UNICHAR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.UNICODE, "UNICODE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ACCRINT, "ACCRINT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ACCRINTM, "ACCRINTM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.AGGREGATE, "AGGREGATE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.AMORDEGRC, "AMORDEGRC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.AMORLINC, "AMORLINC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BESSELI, "BESSELI");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BESSELJ, "BESSELJ");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BESSELK, "BESSELK");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BESSELY, "BESSELY");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BIN2DEC, "BIN2DEC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BIN2HEX, "BIN2HEX");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.BIN2OCT, "BIN2OCT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COMPLEX, "COMPLEX");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CONVERT, "CONVERT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUPDAYBS, "COUPDAYBS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUPDAYS, "COUPDAYS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUPDAYSNC, "COUPDAYSNC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUPNCD, "COUPNCD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUPNUM, "COUPNUM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.COUPPCD, "COUPPCD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUMIPMT, "CUMIPMT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CUMPRINC, "CUMPRINC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DEC2BIN, "DEC2BIN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DEC2HEX, "DEC2HEX");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DEC2OCT, "DEC2OCT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DELTA, "DELTA");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DISC, "DISC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DOLLARDE, "DOLLARDE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DOLLARFR, "DOLLARFR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.DURATION, "DURATION");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.EDATE, "EDATE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.EFFECT, "EFFECT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.EOMONTH, "EOMONTH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ERF, "ERF");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ERFC, "ERFC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FACTDOUBLE, "FACTDOUBLE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FVSCHEDULE, "FVSCHEDULE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GCD, "GCD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.GESTEP, "GESTEP");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.HEX2BIN, "HEX2BIN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.HEX2DEC, "HEX2DEC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.HEX2OCT, "HEX2OCT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMABS, "IMABS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMAGINARY, "IMAGINARY");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMARGUMENT, "IMARGUMENT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMCONJUGATE, "IMCONJUGATE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMCOS, "IMCOS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMDIV, "IMDIV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMEXP, "IMEXP");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMLN, "IMLN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMLOG10, "IMLOG10");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMLOG2, "IMLOG2");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMPOWER, "IMPOWER");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMPRODUCT, "IMPRODUCT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMREAL, "IMREAL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSIN, "IMSIN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSQRT, "IMSQRT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSUB, "IMSUB");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSUM, "IMSUM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.INTRATE, "INTRATE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ISEVEN, "ISEVEN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ISODD, "ISODD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.LCM, "LCM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MDURATION, "MDURATION");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MROUND, "MROUND");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MULTINOMIAL, "MULTINOMIAL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NETWORKDAYS, "NETWORKDAYS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.NOMINAL, "NOMINAL");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.OCT2BIN, "OCT2BIN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.OCT2DEC, "OCT2DEC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.OCT2HEX, "OCT2HEX");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ODDFPRICE, "ODDFPRICE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ODDFYIELD, "ODDFYIELD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ODDLPRICE, "ODDLPRICE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.ODDLYIELD, "ODDLYIELD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PRICE, "PRICE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PRICEDISC, "PRICEDISC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.PRICEMAT, "PRICEMAT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.QUOTIENT, "QUOTIENT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.RANDBETWEEN, "RANDBETWEEN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.RECEIVED, "RECEIVED");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SERIESSUM, "SERIESSUM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SQL_REQUEST, "SQL.REQUEST");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SQRTPI, "SQRTPI");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.TBILLEQ, "TBILLEQ");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.TBILLPRICE, "TBILLPRICE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.TBILLYIELD, "TBILLYIELD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.WEBSERVICE, "WEBSERVICE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.WEEKNUM, "WEEKNUM");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.WORKDAY, "WORKDAY");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.XIRR, "XIRR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.XNPV, "XNPV");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.YEARFRAC, "YEARFRAC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.YIELD, "YIELD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.YIELDDISC, "YIELDDISC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.YIELDMAT, "YIELDMAT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMCOSH, "IMCOSH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMCOT, "IMCOT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMCSC, "IMCSC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMCSCH, "IMCSCH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSEC, "IMSEC");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSECH, "IMSECH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMSINH, "IMSINH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IMTAN, "IMTAN");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CEILING_PRECISE, "CEILING.PRECISE");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.XOR, "XOR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.RTD, "RTD");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.CONCAT, "CONCAT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FORECAST_ETS, "FORECAST.ETS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FORECAST_ETS_CONFINT, "FORECAST.ETS.CONFINT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FORECAST_ETS_SEASONALITY, "FORECAST.ETS.SEASONALITY");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FORECAST_ETS_STAT, "FORECAST.ETS.STAT");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.FORECAST_LINEAR, "FORECAST.LINEAR");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.IFS, "IFS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MINIFS, "MINIFS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.MAXIFS, "MAXIFS");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.SWITCH, "SWITCH");
            BondFunctions.FunctionToken.RegisterName(BondFunctions.ATFuncNum.TEXTJOIN, "TEXTJOIN");
        }

        /// <summary>
        /// Stores one name at the index equal to the enum's numeric value. For example, an enum
        /// value of 5 puts the name in functionNames[5]. There is no duplicate check, so a repeated
        /// value silently replaces the earlier name.
        /// </summary>
        private static void RegisterName(BondFunctions.ATFuncNum function, string name)
        {
            // The enum-to-int cast keeps the underlying number as is, so the enum values
            // themselves are the array indices. Changing an ATFuncNum value moves its name to a
            // different slot.
            int index = (int)function;
            // The table must already be allocated here. Calls made before the static constructor's
            // allocation would fail, which is why the allocation comes first in the constructor.
            functionNames[index] = name;
        }

        /// <summary>
        /// Converts this token's FunctionCode back into the enum used to register names and build
        /// maps.
        /// </summary>
        internal BondFunctions.ATFuncNum GetFunctionNumber()
        {
            // The cast does no range check. A code with no matching enum member comes back as an
            // unnamed numeric enum value rather than an error.
            return (BondFunctions.ATFuncNum)this.FunctionCode;
        }

        /// <summary>
        /// Hash table that maps function names to tokens. It has 256 buckets, and each bucket is a
        /// singly linked chain threaded through the tokens' NextToken field. Because FunctionMap is
        /// a struct, it must be held in a field or variable and called in place. An Add on a copy
        /// made before the first Add would create the bucket array only on that copy, and the
        /// original would stay empty.
        /// </summary>
        internal struct FunctionMap
        {
            /// <summary>
            /// Created lazily by the first Add. A lookup through the indexer before any Add would
            /// dereference null, so at least one Add must come first.
            /// </summary>
            private BondFunctions.FunctionToken[] buckets;

            /// <summary>
            /// Must stay a power of two so that BucketMask can stand in for a modulo.
            /// </summary>
            private const int BucketCount = 256;

            /// <summary>
            /// Equals 255, which selects the eight low bits of a hash. For example, a hash of
            /// 0x1234 lands in bucket 0x34. The same mask is applied when adding and when looking
            /// up, so both sides agree on the bucket.
            /// </summary>
            private const int BucketMask = BondFunctions.FunctionToken.FunctionMap.BucketCount - 1;

            /// <summary>
            /// Looks up the function name at the tokenizer's current position. It returns the
            /// matching token, or null if the name is not in the map. On success the tokenizer is
            /// left where the matched entry's TryMatch left it.
            /// </summary>
            internal BondFunctions.FunctionToken this[FormulaTokenizer tokenizer]
            {
                get
                {
                    // The bucket comes from the tokenizer's own hash of the text. That hash must
                    // equal HashOps.GetHash of the same registered name, as used by Add, or the
                    // search looks in the wrong chain and misses.
                    var entry = this.buckets[tokenizer.GetTokenHash() & BondFunctions.FunctionToken.FunctionMap.BucketMask];
                    // Saves the start position so that a candidate which matches but is then
                    // rejected can be undone before the next candidate is tried.
                    int position = tokenizer.GetPosition();
                    // Walks the chain from the head, and the head holds the most recently added
                    // token. If two tokens in a chain match the same text, the one added last is
                    // found first.
                    for (; entry != null; entry = entry.NextToken)
                    {
                        // TryMatch compares entry.Name with the input at the current position.
                        // Only the successful-but-rejected path is rewound below.
                        if (tokenizer.TryMatch(entry.Name))
                        {
                            // A successful TryMatch alone is not enough: the entry is returned
                            // only when IsAtNameEnd also holds. Otherwise the loop keeps searching
                            // with the next entry in the chain.
                            if (tokenizer.IsAtNameEnd())
                            {
                                // Returns without restoring the position, so the caller continues
                                // from the point TryMatch reached.
                                return entry;
                            }
                            // Rewinds to the saved start so the next entry is compared from the
                            // same place. Without this, the next TryMatch would begin after the
                            // text the rejected entry consumed.
                            tokenizer.SetPosition(position);
                        }
                    }
                    // Reached when the bucket is empty or no entry both matched and ended at a
                    // name end. Any match that was rejected has already been rewound to the saved
                    // position.
                    return null;
                }
            }

            /// <summary>
            /// Builds a token from its parts and links it in through Add(FunctionToken). The
            /// function number here must be registered in functionNames, because that Add hashes
            /// the registered name.
            /// </summary>
            internal void Add(BondFunctions.ATFuncNum function, int minArgCount, int maxArgCount, ArgumentType returnClass, ArgumentType paramClass, ArgumentType[] paramClasses)
            {
                this.Add(new BondFunctions.FunctionToken(function, minArgCount, maxArgCount, returnClass, paramClass, paramClasses));
            }

            /// <summary>
            /// Shortest form, where only the minimum and maximum argument counts vary. The other
            /// parts are filled with fixed defaults.
            /// </summary>
            internal void Add(BondFunctions.ATFuncNum function, int minArgCount, int maxArgCount)
            {
                // The defaults are a Value return class, Any as the parameter class, and
                // FormulaCompiler.DefaultArgumentTypes for the per-parameter classes. Every token
                // built this way shares that one array object.
                this.Add(function, minArgCount, maxArgCount, ArgumentType.Value, ArgumentType.Any, FormulaCompiler.DefaultArgumentTypes);
            }

            /// <summary>
            /// Pushes the token onto the head of its bucket's chain, so adding takes constant time
            /// whatever the chain length. The token's NextToken is overwritten, so a token object
            /// may be added to only one map, and only once. Adding the same token twice to one
            /// bucket would make its NextToken point to itself, and a lookup that never matches it
            /// would then loop forever.
            /// </summary>
            internal void Add(BondFunctions.FunctionToken token)
            {
                // The first Add allocates all 256 buckets. Later calls reuse them, since this
                // struct has no resize step.
                if (this.buckets == null)
                {
                    this.buckets = new BondFunctions.FunctionToken[BucketCount];
                }
                // The bucket index comes from hashing the name registered for the token's
                // FunctionCode. It is masked to 0..255 exactly like the lookup's hash, which is
                // what lets the indexer find the token again later.
                int index = HashOps.GetHash(BondFunctions.FunctionToken.functionNames[(int)token.FunctionCode]) & BondFunctions.FunctionToken.FunctionMap.BucketMask;
                // This step must come before the bucket is overwritten: NextToken has to take the
                // old head first. In the opposite order the token would point to itself, and the
                // rest of the chain would be lost.
                token.NextToken = this.buckets[index];
                // The new token becomes the head of the chain, so it is the first one the indexer
                // compares in this bucket.
                this.buckets[index] = token;
            }
        }
    }

    internal partial class FunctionInfo
    {
        /// <summary>
        /// Shared, process-wide table of function names, indexed by function id and filled by
        /// FunctionToken's static constructor. It is null until that constructor runs.
        /// </summary>
        internal static string[] functionNames;

        /// <summary>
        /// Stored as a short. The constructor's cast keeps only the low 16 bits of the id it
        /// receives.
        /// </summary>
        internal readonly short FunctionId;

        /// <summary>
        /// A byte holds only 0..255. In an unchecked context the constructor's cast wraps larger
        /// counts, so 300 would become 44.
        /// </summary>
        internal readonly byte MinArgCount;

        /// <summary>
        /// Same byte range and wrapping as MinArgCount. The code shown here does not check that
        /// this value is at least MinArgCount.
        /// </summary>
        internal readonly byte MaxArgCount;

        internal readonly ArgumentType ReturnClass;

        internal readonly ArgumentType ParamClass;

        /// <summary>
        /// Keeps the array reference exactly as passed, without a copy. The short Add overload
        /// gives every token the same FormulaCompiler.DefaultArgumentTypes array, so changing that
        /// array's elements would affect all of those tokens at once.
        /// </summary>
        internal readonly ArgumentType[] ParamClasses;

        internal BondFunctions.FunctionInfo NextEntry;

        /// <summary>
        /// Unlike the fields above, this one is not readonly. The constructor copies it from
        /// functionNames, and it is null when the id was never registered.
        /// </summary>
        internal string Name;

        /// <summary>
        /// Reads functionNames, so the name table must be filled before any FunctionInfo is built.
        /// Creating a FunctionToken guarantees this, because its static constructor runs before its
        /// instance constructor and therefore before this base constructor.
        /// </summary>
        internal FunctionInfo(int functionId, int minArgCount, int maxArgCount, ArgumentType returnClass, ArgumentType paramClass, ArgumentType[] paramClasses)
        {
            // The truncated short is stored here, while the name lookup below still uses the
            // original int id.
            this.FunctionId = (short)functionId;
            // Narrowing casts; the argument counts are expected to fit in 0..255 before they reach
            // this constructor.
            this.MinArgCount = (byte)minArgCount;
            this.MaxArgCount = (byte)maxArgCount;
            this.ReturnClass = returnClass;
            this.ParamClass = paramClass;
            this.ParamClasses = paramClasses;
            // Any functionId outside 0..233 throws IndexOutOfRangeException here. This happens
            // after the readonly fields are set, so construction fails as a whole and no object is
            // returned.
            this.Name = BondFunctions.FunctionInfo.functionNames[functionId];
        }
    }
}
