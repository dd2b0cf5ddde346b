/*
 * Holds a patient's body measures, lab values and chosen kidney-function formula, and derives
 * body-size measures and clearance values from them. Callers set the input properties and then
 * call Calculate. Calculate first clamps the inputs against the static MinValues and MaxValues
 * instances and picks a formula that fits the age via ValidRFunc. It then fills Lbm, Lbmc, Bsa,
 * Bmi, Ffm, Vcr, Pcr and CLcr through the static Calc helpers. Those helpers can also be called
 * alone; they repeat the sign conversion and clamping and read the shared Standard, MinValues and
 * MaxValues instances, which the static constructor builds first. The Def methods return age- or
 * size-based reference values, partly by interpolating the reference tables at the end.
 */
using System;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.PatLib;

/// <summary>
/// <para>CLASS Patient</para>
/// <para></para>
/// <para>Das Objekt wird vom Generator generiert und stellt einerseits alle patientenspezifischen Größen 
/// wie Gewicht, Größe, Alter usw. zur Verfügung andererseits auch alle Medikamenten-Unabhängigen 
/// Größen wie BSA, CLCR usw. Nach der Erzeugung ist der Patient immer Normwertig.</para>
///
/// <para>Der Patient kann jederzeit mittels Calculate() neu Kalkuliert werden.</para>
///
/// <para>HINWEIS: Die Kalkulation von Größen verändert keine Eigenschaften des Patienten 
/// (nur temp. Variable im Calculate())</para>
/// <para>Wenn Klone des Patienten geändert werden müssen Clone-Schritt und Kalkulationsschritt getrennt erfolgen.</para>
/// </summary>
public class Patient
{
    public const double CREAT_MOL = 113.12;
    /// <summary>
    /// Scale for creatinine values given with a negative sign: Validate and every Calc method turn
    /// a negative Ccr into Math.Abs(value) * CREAT_COR, so -70 becomes 7.9184, which is the default
    /// Ccr1 and Ccr0 set in Initialize.
    /// </summary>
    public const double CREAT_COR = 0.11312;

    /// <summary>
    /// Default patient built by the static constructor. Its RFunc, dt and Pcr are fallbacks in
    /// ValidRFunc and CalcCLcrEx, its CLcr feeds the USER branch of CalcPcr, and its Bh and Bw cap
    /// DefAge, DefBh and both DefBw overloads.
    /// </summary>
    public static Patient Standard { get; private set; }

    /// <summary>
    /// Upper limits read by Validate and the Calc helpers for clamping; its CLcr is set to 10.0
    /// only after its own Calculate has run.
    /// </summary>
    public static Patient MaxValues { get; private set; }

    /// <summary>
    /// Lower limits for the same clamping: Age 0, Bh and Bw 0.1, Ccr 1.1312 and dt 1, with CLcr
    /// fixed to 0.0 after Calculate.
    /// </summary>
    public static Patient MinValues { get; private set; }

    /// <summary>
    /// PROPERTY H, R/W, DOUBLE
    /// Max: 2.5 m , Min: 0.01 m , Default: 1.75 m
    /// <para>PROPERTY H</para>
    /// <para></para>
    /// <para>Die Körpergrösse des Patienten in Meter.</para>
    /// <para></para>
    /// </summary>
    public double Bh { get; set; }

    /// <summary>
    /// PROPERTY BW, R/W, DOUBLE.
    /// Max: 200.0 kg , Min: 0.1 kg , Default: 70.0 kg
    /// <para>PROPERTY BW</para>
    /// <para></para>
    /// <para>Das Körpergewicht des Patienten in kg.</para>
    /// <para></para>
    /// </summary>
    public double Bw { get; set; }

    /// <summary>
    /// PROPERTY ALTER, R/W, DOUBLE.
    /// Max: 120.0 Jahre , Min: 0.0 Jahre , Default: 55.0 Jahre 
    /// <para>PROPERTY ALTER</para>
    /// <para></para>
    /// <para>Das Alter des Patienten in Jahren.</para>
    /// <para></para>
    /// </summary>
    public double Age { get; set; }

    /// <summary>
    /// The formulas branch on this value. CalcFfm and DefBw use the female constants for any value
    /// other than MALE, while the other formulas apply their female factor only for FEMALE.
    /// </summary>
    public enum ESex
    {
        MALE = 0,

        FEMALE = 1,
    }

    /// <summary>
    /// PROPERTY SEX, R/W, PATIENT.ESEX
    /// Default: MALE
    /// <para>PROPERTY SEX</para>
    /// <para></para>
    /// <para>Konstanter Wert, bestimmt das Geschlecht des Patienten.</para>
    /// <para></para>
    /// </summary>
    public ESex Sex { get; set; }

    /// <summary>
    /// Only NEGROID changes any result, through race factors in the MDRD, CKD_EPI and
    /// CKD_EPI_CR_CYS branches; RefValues and RefValuesCy accept a race but choose their table by
    /// sex alone.
    /// </summary>
    public enum ERace
    {
        CAUCASIAN = 0,

        NEGROID = 1,

        MONGOLOID = 2,
    }

    /// <summary>
    /// PROPERTY RACE, R/W, PATIENT.ERACE
    /// Default: Caucasian
    /// <para>PROPERTY RACE</para>
    /// <para></para>
    /// <para>Konstanter Wert, bestimmt die Rasse des Patienten.</para>
    /// <para></para>
    /// </summary>
    public ERace Race { get; set; }

    /// <summary>
    /// PROPERTY CLCREX3, R/W, DOUBLE
    /// Max: 10.0 l/h , Min: 0.0 l/h , Default: 0.0 l/h 
    /// <para>PROPERTY CLCREX3</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert
    /// RFunc CAPA, CKD_EPI_CYS, BRICON</para>
    /// <para>Die wirklichen Kreatinin-Werte durch create C1 und C2 Inkrement fliessen in RFunc CKD_EPI_CR_CYS-Berechnung
    /// und bestimmen so die Korrektur der Originalfunktion</para>
    /// <para>Auf die Gesamtclearance Pcr haben die Creatinin-Inkrement keinen Einfluss</para>
    /// <para></para>
    /// </summary>
    public double Ccy { get; set; }

    /// <summary>
    /// BOOL PROPERTY CREAT1, R/W, DOUBLE
    /// Max: 9.048 g/l , Min: 0.011 g/l , Default: 0.88 g/l 
    /// <para>BOOL PROPERTY CREAT2</para>
    /// <para></para>
    /// <para>Das Serum-Creatinin des Patienten in Molaren Einheiten (bei Eingabe < 0 Einheit mg/dl).
    /// Wird PROPERTY CLCR verändert wird dieser nach Überschreitung der Limits aktualisiert.</para>
    /// <para></para>
    /// </summary>
    public double Ccr1 { get; set; }

    /// <summary>
    /// BOOL PROPERTY CREAT1, R/W, DOUBLE
    /// Max: 9.048 g/l , Min: 0.011 g/l , Default: 0.88 g/l 
    /// <para>BOOL PROPERTY CREAT1</para>
    /// <para></para>
    /// <para>Das Serum-Creatinin des Patienten in Molaren Einheiten (bei Eingabe < 0 Einheit mg/dl)
    /// Wird PROPERTY CLCR verändert wird dieser nach Überschreitung der Limits aktualisiert.</para>
    /// <para></para>
    /// </summary>
    public double Ccr0 { get; set; }

    /// <summary>
    /// PROPERTY DT, R/W, DOUBLE
    /// Max: 168.0 h , Min: 1.0 h , Default: 24.0 h 
    /// <para>PROPERTY DT</para>
    /// <para></para>
    /// <para>Distanz in Stunden zwischen Erst- und Folge-Creatinin-Bestimmung (nur bei RFunc = JELLIFFE22 relevant).</para>
    /// <para></para>
    /// </summary>
    public double dt { get; set; }

    /// <summary>
    /// The numeric order works as a range test. Values below CAPA (20) take the creatinine path
    /// through CalcPcr and CalcCLcrEx, CAPA and above take the cystatin path through CalcCLcy, and
    /// USER bypasses both, so a new member's number decides its path. UNKNOWN is replaced in
    /// Validate.
    /// </summary>
    public enum ERFunc
    {
        UNKNOWN = -1,

        MDRD = 0,

        COCKCROFT = 1,

        JELLIFFE1 = 2,

        JELLIFFE21 = 3,

        JELLIFFE22 = 4,

        SCHWARTZ = 5,

        USER = 6,

        MDRD_IDMS = 7,

        CKD_EPI = 8,

        LM_R = 9,

        LM_LBM_R = 10,

        SCHWARTZ_IDMS = 11,

        SCHWARTZ_USER = 12,

        CAPA = 20,

        CKD_EPI_CYS = 21,

        BRICON = 22,

        CKD_EPI_CR_CYS = 30,
    }

    /// <summary>
    /// PROPERTY FORMULA, R/W, PAT.ERFUNC
    /// Default: JELLIFFE21
    /// <para>PROPERTY FORMULA</para>
    /// <para></para>
    /// <para>Konstanter Wert, bestimmt die Berechnung der glomerulären Filtrationsrate für alle Medikamente.
    /// Bei Einstellung auf USER wird PROPERTY CLCR und CCR0 ignoriert und der Gesamtausscheidungs-
    /// wert entspricht der Eingabe (ist konstant, kann jedoch durch Zuweisung an einzelne Medikamente
    /// überschrieben werden).
    /// Wird ein Patient mit RFunc=USER initialisiert gilt diese Einstellung dann auch für alle
    /// anderen Medikamente (Schwartz entspricht QSep 2002).</para>
    /// <para></para>
    /// <para>Die Werte SCHWARTZ_IDMS und SCWARTZ_USER sind angepasste Schwartzkorrekturen an QSep03 </para>
    /// <para>RFunc <15J U18 -> Schwartz 41.3, CAPA, CKD-EPI_CYS, BRICON</para>
    /// <para>RFunc > 18J O18 -> CKD-EPI_CYS</para>
    /// <para>RFunc <18J U18 -> CKD-EPI_CYS 41.3, CAPA, CKD-EPI_CYS, BRICON</para>
    /// <para></para>
    /// </summary>
    public ERFunc RFunc { get; set; }

    /// <summary>
    /// Selects the reference weight in CalcPcr and CalcCLcrEx: LBM comes from CalcLbm, BW is the
    /// raw weight, FFM comes from CalcFfm and LBMC from CalcLbmc with Fd.
    /// </summary>
    public enum ERFuncW
    {
        LBM = 0,

        BW = 1,

        FFM = 2,

        LBMC = 3,
    }

    /// <summary>
    /// FORMULA WEIGTH, R/W, PATIENT.ERFUNCW
    /// Default: LBM
    /// <para>PROPERTY RFUNCW</para>
    /// <para></para>
    /// <para>Konstanter Wert, bestimmt das von der gewählten Nierenfunktions-Formel (PROPERTY RFUNC) geforderte 
    /// Referenzgewicht (LBM, BW, FFM). Die Abhängigkeit besteht nur für die Formel 
    /// Kockcroft, Jelliffee und Jelliffee 2.2 
    /// Für alle anderen Funktionen ist diese Property ohne Wirkung. </para>
    /// <para></para>
    /// </summary>
    public ERFuncW RFuncW { get; set; }

    /// <summary>
    /// PROPERTY KSCHILD, R/W, DOUBLE
    /// Max: 1.0 , Min: 0.2 , Default: 0.55 
    /// <para>PROPERTY KSCHILD</para>
    /// <para></para>
    /// <para>Proportionalitätsfaktor, bestimmt die Berechnung der glomerulären Filtrationsrate (CLCR) nach Schwartz</para>
    /// <para>Bei Einstellung von PROPERTY RFUNC=SCHWARTZ_USER</para>
    /// <para></para>
    /// </summary>
    public double KChild { get; set; }

    /// <summary>
    /// PROPERTY NF_RECAL, R/W, DOUBLE
    /// Max: 2.0 , Min: 0.0 , Default: 1.0 
    /// <para>PROPERTY NF_RECAL</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double RF { get; set; }

    /// <summary>
    /// PROPERTY LI_RECAL, R/W, DOUBLE
    /// Max: 2.0 , Min: 0.0 , Default: 1.0 
    /// <para>PROPERTY LI_RECAL</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double LF { get; set; }

    /// <summary>
    /// PROPERTY LUNGE_RECAL, R/W, DOUBLE
    /// Max: 2.0 , Min: 0.0 , Default: 1.0 
    /// <para>PROPERTY LUNGE_RECAL</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double VF { get; set; }

    /// <summary>
    /// PROPERTY FD, R/W, DOUBLE
    /// Max: 1.0 , Min: 0.0 , Default: 0.0 
    /// <para>PROPERTY FD</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para>Dosing Factor f&uuml;r die Berechnung des LBMc, Lean body mass corrected</para>
    /// <para></para> 
    /// </summary>
    public double Fd { get; set; }

    /// <summary>
    /// PROPERTY CLCR, R/W, DOUBLE	
    /// Max: 10.0 l/h , Min: 0.0 l/h , Default: 0.0 l/h 
    /// <para>PROPERTY CLCR</para>
    /// <para></para>
    /// <para>Setzt man die Nierenfunktion von außen auf einen festen Wert, erhält man einen Nierenfunktions-bezogenen 
    /// Gesamtausscheidungswert. Will man die Richchfactors auf diesen Wert wirken lassen muß man
    /// PROPERTY RFUNC auf USER setzen</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double CLcr { get; set; }

    /// <summary>
    /// PROPERTY LBM, R/W, DOUBLE	
    /// <para>PROPERTY LBM</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double Lbm { get; private set; }

    /// <summary>
    /// DOUBLE PROPERTY LBMC
    /// READONLY
    /// <para>DOUBLE PROPERTY LBMC</para>
    /// <para></para>
    /// <para>LBMc: Fd(Weight - LBM) + LBM</para>
    /// <para></para>
    /// </summary>
    public double Lbmc { get; private set; }

    /// <summary>
    /// PROPERTY FFM, R/W, DOUBLE	
    /// Max: 200.0 kg , Min: 0.0 kg 
    /// <para>PROPERTY FFM</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double Ffm { get; private set; }

    /// <summary>
    /// PROPERTY OFL, R/W, DOUBLE	
    /// <para>PROPERTY OFL</para>
    /// <para></para>
    /// <para>Oberflächenbezogene Nierenfunktion</para>
    /// <para></para>
    /// </summary>
    public double Bsa { get; private set; }

    /// <summary>
    /// PROPERTY BMI, R/W, DOUBLE	
    /// <para>PROPERTY BMI</para>
    /// <para></para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// </summary>
    public double Bmi { get; private set; }

    /// <summary>
    /// PROPERTY PCR, R/W, DOUBLE	
    /// Max: 10.0 l/h , Min: 0.0 l/h, Default: 0.0 l/h 
    /// <para>PROPERTY PCR</para>
    /// <para></para>
    /// <para>Kreatinin-Clearance + Volumen-bezogener Ausscheidung (IOPT_FUNC=JELLIFFE22)</para>
    /// <para>Keine Limitierung des Wertes, Normwert wird nicht aktualisiert</para>
    /// <para></para>
    /// <para>PROPERTY VCR, R/W, DOUBLE, Max: 10.0 l/h , Min: 0.0 l/h, Default: 0.0 l/h
    /// Volumen-bezogene Ausscheidung (IOPT_FUNC=JELLIFFE22)</para> 
    /// </summary>
    public double Pcr { get; private set; }

    /// <summary>
    /// Set by Calculate to CalcVcr(Lbm), 0.4 times Lbm. The standard 70 kg, 1.75 m patient gets
    /// 28.0, because its Lbm is its own weight: 70 is below the 70.46 from DefBw.
    /// </summary>
    public double Vcr { get; private set; }

    /// <summary>
    /// With init true the instance gets the default inputs from Initialize and is calculated at
    /// once. With init false every property stays zero, which the static constructor relies on
    /// before it fills Standard, MinValues and MaxValues itself.
    /// </summary>
    public Patient(bool init = true)
    {
        if (init)
        {
            Initialize(this);
            Calculate();
        }
    }

    /// <summary>
    /// Builds the three shared instances in a fixed order. All three must be initialized before any
    /// Calculate, because Validate clamps against MinValues and MaxValues. Standard must be
    /// calculated first, because ValidRFunc and CalcCLcrEx can read Standard.RFunc and Standard.Pcr
    /// while the other two are calculated.
    /// </summary>
    static Patient()
    {
        // Created with init false so that no Validate runs while the limit instances are still
        // empty.
        Standard = new Patient(false);
        MinValues = new Patient(false);
        MaxValues = new Patient(false);

        Initialize(Standard);
        // Positional arguments follow Initialize's order: Bh, Bw, Age, sex, Race, Ccr1, Ccr0, dt,
        // RFunc, RFuncW, KChild, RF, LF, VF, Fd. Ccr 1.1312 equals 10 * CREAT_COR, so an input of
        // -10 converted in Validate lands exactly on the lower limit.
        Initialize(MinValues, 0.1, 0.1, 0.0, ESex.MALE, ERace.CAUCASIAN, 1.1312, 1.1312, 1.0, ERFunc.JELLIFFE21, ERFuncW.LBM, 0.0, 0.0, 0.0, 0.01, 0.0);
        // Ccr 904.96 equals 8000 * CREAT_COR; RF, LF and VF may reach 100.0 here, and Fd may reach
        // 1.0.
        Initialize(MaxValues, 2.5, 200.0, 120.0, ESex.MALE, ERace.CAUCASIAN, 904.96, 904.96, 168.0, ERFunc.JELLIFFE21, ERFuncW.LBM, 1.0, 100.0, 100.0, 100.0, 1.0);

        // Ccy is not an Initialize parameter, so it is set here, giving limits of 0.08 and 80.0
        // around the standard 0.8.
        Standard.Ccy = 0.8;
        MinValues.Ccy = 0.1 * Standard.Ccy;
        MaxValues.Ccy = 100.0 * Standard.Ccy;

        // At this point MinValues.CLcr and MaxValues.CLcr are both 0, so Validate clamps each
        // input CLcr to 0. With the JELLIFFE21 default, CLcr is then recomputed anyway.
        Standard.Calculate();
        MinValues.Calculate();
        MaxValues.Calculate();

        //Sonderreglung Min-Wert < 0 in Originalsystem wohl über Calc, z.B. 0 bei Metabakt
        MinValues.CLcr = 0.0;
        // The CLcr limits are set only after the Calculate calls above, because Calculate writes a
        // computed CLcr into each instance. From now on Validate keeps every CLcr between 0.0 and
        // 10.0.
        MaxValues.CLcr = 10.0;
    }

    /// <summary>
    /// Writes only the input properties; the derived values stay untouched until Calculate runs.
    /// The default Ccr1 and Ccr0 of 7.9184 are -70 converted with CREAT_COR.
    /// </summary>
    private static void Initialize(Patient P, double Bh = 1.75, double Bw = 70.0, double Age = 55.0, ESex sex = ESex.MALE, ERace Race = ERace.CAUCASIAN,
        double Ccr1 = 7.9184, double Ccr0 = 7.9184, double dt = 24.0, ERFunc RFunc = ERFunc.JELLIFFE21, ERFuncW RFuncW = ERFuncW.LBM,
        double KChild = 0.55, double RF = 1.0, double LF = 1.0, double VF = 1.0, double Fd = 0.0)
    {
        P.Bh = Bh;
        P.Bw = Bw;
        P.Age = Age;
        P.Sex = sex;
        P.Race = Race;

        P.Ccr1 = Ccr1; /* 0.88 mg/dl */
        P.Ccr0 = Ccr0; /* 0.88 mg/dl */
        P.dt = dt;
        P.RFunc = RFunc;
        P.RFuncW = RFuncW;
        P.KChild = KChild;
        P.RF = RF;
        P.LF = LF;
        P.VF = VF;
        P.Fd = Fd;
    }

    /// <summary>
    /// NEW CLONE OF THE PATIENT
    /// </summary>
    public Patient Clone()
    {
        /* NEW CLONE OF THE PATIENT */
        Patient res = new Patient();

        // new Patient() has already run Initialize and Calculate with the defaults. Every input
        // property, including CLcr and Ccy, is then overwritten with this instance's value, while
        // the derived values are not copied.
        res.Age = Age;
        res.Bw = Bw;
        res.Bh = Bh;
        res.KChild = KChild;
        res.VF = VF;
        res.LF = LF;
        res.RF = RF;
        res.Fd = Fd;
        res.dt = dt;
        res.Ccr1 = Ccr1;
        res.Ccr0 = Ccr0;
        res.CLcr = CLcr;
        res.Ccy = Ccy;
        res.Sex = Sex;
        res.Race = Race;
        res.RFuncW = RFuncW;
        res.RFunc = RFunc;
        // Rebuilds Lbm, Bsa, Pcr and the rest from the copied inputs; for any RFunc except USER
        // this also replaces the copied CLcr.
        res.Calculate();

        return res;
    }

    /// <summary>
    /// <para>BOOL FUNCTION CALCULATE</para>
    /// <para>RESULT=FALSE: PATIENT-PROPERTIES OUT OF RANGE, NEW CALCULATION</para>
    /// <para>CALL VALUES BOUNDARIES (PATIENT-MODULE, MAXVALUES)</para>
    /// 
    /// <para>CALCULATE THE DEPENDANT PATIENT-VALUES (IN MOLAR UNITS)</para>
    /// <para></para>
    /// <para>07.12.02: Kockcroft + Jelliffe</para>
    /// <para>Auswahl des Referenzgewichts</para>
    /// <para></para>
    /// </summary>
    public void Calculate()
    {
        // Clamping and formula selection run first, so every derived value below comes from
        // limited inputs and an age-appropriate RFunc. Validate also writes the corrected inputs
        // back into the properties.
        Validate();

        // Lbm is the smaller of body weight and the height-based weight from DefBw, so Lbmc, Vcr
        // and the LBM reference weight all cap at that value.
        Lbm = CalcLbm(Bw, Bh, Sex);
        Lbmc = CalcLbmc(Bw, Bh, Sex, Fd);
        Bsa = CalcBsa(Bw, Bh);
        Bmi = CalcBmi(Bw, Bh);
        // Bmi must already be set, because CalcFfm takes it as input instead of recomputing it.
        Ffm = CalcFfm(Bw, Bmi, Sex);

        /* creatinine clearance = cr_filtered_pre    Vcr = vol_cr_no_dial     */
        Vcr = CalcVcr(Lbm);

        // USER keeps the CLcr set from outside, already limited to 0..10 by Validate, and only
        // derives Pcr from it; every other formula recomputes CLcr.
        if (RFunc != ERFunc.USER)
        {
            // Creatinine formulas: CalcPcr gives Pcr, and CalcCLcrEx divides it by the creatinine
            // level, subtracting a volume term for JELLIFFE22. The standard patient gets Pcr ≈
            // 24.6 and CLcr ≈ 24.6 / 7.9184 ≈ 3.1.
            if (RFunc < ERFunc.CAPA)
            {
                Pcr = CalcPcr(Bw, Bh, Age, Sex, Ccr1, Ccr0, RFunc, RFuncW, KChild, Race, Fd);
                CLcr = CalcCLcrEx(Bw, Bh, Sex, Pcr, Ccr1, Ccr0, dt, RFunc, RFuncW, Fd);
            }
            else
            {
                // Cystatin formulas run the other way: CalcCLcr dispatches to CalcCLcy for CLcr,
                // and Pcr is then derived from it.
                CLcr = CalcCLcr(Bw, Bh, Age, Sex, Ccr1, Ccr0, dt, RFunc, RFuncW, KChild, Race, Fd, Ccy); //Creatinin-Incement drin
                Pcr = CLcr * Ccr1; //Externe CIn-Inkrement nicht im Pfad
            }

            // Negative results are floored at zero. CLcr is the last value written, so the return
            // only ends the method early.
            if (Pcr < 0.0) Pcr = 0.0;
            if (CLcr < 0.0) { CLcr = 0; return; }
        }
        else
        {
            // A user clearance of 2.0 with Ccr1 7.9184 gives Pcr 15.84.
            Pcr = CLcr * Ccr1;
        }
    }

    /// <summary>
    /// <para>BOOL PRIVATE SUB VALIDATE</para>
    /// <para></para>
    /// <para>07.12.02: Kockcroft + Jelliffee</para>
    /// <para>Auswahl des Referenzgewichts</para>
    /// <para></para>
    /// </summary>
    private void Validate()
    {
        // Each line clamps with Math.Max(Math.Min(x, max), min), so Age 130 becomes 120 and Bw 0
        // becomes 0.1. Sex, Race, RFuncW, KChild and Fd are passed through without limits.
        Age = Math.Max(Math.Min(Age, MaxValues.Age), MinValues.Age);
        Bh = Math.Max(Math.Min(Bh, MaxValues.Bh), MinValues.Bh);
        Bw = Math.Max(Math.Min(Bw, MaxValues.Bw), MinValues.Bw);
        CLcr = Math.Max(Math.Min(CLcr, MaxValues.CLcr), MinValues.CLcr);
        // Negative creatinine is converted before clamping. Clamping first would turn every
        // negative input into the lower limit 1.1312, instead of turning, say, -88 into 9.95456.
        if (Ccr1 < 0.0) Ccr1 = Math.Abs(Ccr1) * CREAT_COR;
        if (Ccr0 < 0.0) Ccr0 = Math.Abs(Ccr0) * CREAT_COR;
        Ccr1 = Math.Max(Math.Min(Ccr1, MaxValues.Ccr1), MinValues.Ccr1);
        Ccr0 = Math.Max(Math.Min(Ccr0, MaxValues.Ccr0), MinValues.Ccr0);
        Ccy = Math.Max(Math.Min(Ccy, MaxValues.Ccy), MinValues.Ccy);
        dt = Math.Max(Math.Min(dt, MaxValues.dt), MinValues.dt);
        // UNKNOWN must become a real formula first, because ValidRFunc keeps values it does not
        // reclassify and CalcPcr returns 0 for UNKNOWN through its default branch.
        if (RFunc == ERFunc.UNKNOWN) RFunc = ERFunc.JELLIFFE21;
        // ValidRFunc sees the already clamped Age. A 10-year-old set to MDRD is switched to
        // SCHWARTZ, and the property keeps that choice.
        RFunc = ValidRFunc(RFunc, Age);
        RF = Math.Max(Math.Min(RF, MaxValues.RF), MinValues.RF);
        LF = Math.Max(Math.Min(LF, MaxValues.LF), MinValues.LF);
        VF = Math.Max(Math.Min(VF, MaxValues.VF), MinValues.VF);
    }

    /// <summary>
    /// INTERNAL DEFSIDEWEIGHT (00.11.02)
    /// </summary>
    public static double DefAge(double Bh = 1.75)
    {
        // Inverts DefBh by solving Bh = (50 + 24 * Age^0.575) / 100 for Age. Heights up to 0.5 m
        // return 0 before a logarithm of a non-positive number is taken, and heights from
        // Standard.Bh up return 18. For 1.0 m: (100 - 50) / 24 = 2.083, ln 0.734, / 0.575 = 1.277,
        // exp ≈ 3.59 years.
        if (Bh <= 0.5) return 0.0;
        if (Bh >= Standard.Bh) return 18.0;
        return Math.Exp(Math.Log((Bh * 100.0 - 50.0) / 24.0) / 0.575);
    }

    /// <summary>
    /// Height grows as 50 + 24 * Age^0.575, divided by 100 and capped at Standard.Bh. An age of
    /// 3.59 gives 1.0, while 55 would give 2.90 and is capped to 1.75.
    /// </summary>
    public static double DefBh(double Age = 55.0)
    {
        // Ages under 1/372, including every negative age, become 0. This keeps Math.Pow away from
        // a negative base, which would give NaN, and Age 0 yields 0.5.
        if (Age < 1d / 372) Age = 0;

        return Math.Min((50.0 + 24.0 * Math.Pow(Age, 0.575)) / 100.0, Standard.Bh);
    }

    public static double DefBw(double Age = 55.0)
    {
        // Ages under 1/372, including negative ones, are treated as 0, so the polynomial returns
        // its constant 3.5.
        if (Age < 1d / 372) Age = 0;

        // Fifth-degree polynomial in Horner form, capped at Standard.Bw (70). Age 1 gives 3.5 +
        // 7.84 - 1.87 + 0.239 - 0.0125 + 0.0002346 ≈ 9.70.
        return Math.Min(3.5 + Age * (7.84 + Age * (-1.87 + Age * (0.239 + Age * (-0.0125 + Age * 0.0002346)))), Standard.Bw);
    }

    /// <summary>
    /// Weight from height alone, linear in Bh * 100 * 2.30 / 2.54 minus 88 for MALE or 92.5
    /// otherwise. A height of 1.75 gives 70.46 for male and 65.96 for female.
    /// </summary>
    public static double DefBw(double Bh = 1.75, ESex Sex = ESex.MALE)
    {
        double Bw = 0.0, Age = 0.0, MinBw = 0.0;

        if (Sex == ESex.MALE) Bw = Bh * 100.0 * 2.30 / 2.54 - 88;
        else Bw = Bh * 100.0 * 2.30 / 2.54 - 92.5;

        // Below 1.524 the linear value falls toward and below zero, so it is raised to at least
        // the polynomial weight for the age that DefAge assigns to the height. At 1.0 the male
        // linear value of 2.55 is replaced by about 16.7, the weight for age 3.59.
        if (Bh < 1.524)
        {
            // Heights of 0.5 or less skip DefAge, which would return age 0 anyway, and use the
            // polynomial's value at age 0, 3.5, directly.
            if (Bh > 0.5)
            {
                Age = DefAge(Bh);
                // Same polynomial and cap as DefBw(Age), repeated inline.
                MinBw = 3.5 + Age * (7.84 + Age * (-1.87 + Age * (0.239 + Age * (-0.0125 + Age * 0.0002346))));
                MinBw = Math.Min(MinBw, Standard.Bw);
            }
            else MinBw = 3.5;

            Bw = Math.Max(MinBw, Bw);
        }

        return Bw;
    }

    /// <summary>
    /// INTERNAL DEFCO (09.11.2000)
    /// </summary>
    public static double DefCO(double Lbm = 70.0)
    {
        // Scales 300 by the 0.75 power of Lbm relative to 70: Lbm 70 gives 300 and Lbm 35 gives
        // about 178.4.
        return 300 * Math.Pow(Lbm / 70.0, 0.75);
    }

    /// <summary>
    /// <para>INTERNAL DEFCCR (09.11.2000)</para>
    /// <para></para>
    /// <para>CALCULATE DEFAULT CRESTINFINE CLEARANCE</para>
    /// <para></para>
    /// </summary>
    public static double DefCcr(double Age, ESex Sex = ESex.MALE, ERace Race = ERace.CAUCASIAN)
    {
        // Looks up the sex-specific creatinine table by age. A 25-year-old male falls between rows
        // 22.5 → 78 and 27.5 → 79 and gets 78.5.
        return Interpolate(Age, RefValues(Sex, Race));
    }

    /// <summary>
    /// <para>Internal Function during Defccr, DefCcY</para>
    /// <para></para>
    /// <para>Returns inter/extrapolated Values for Standard Serum-Creatinin and Standard Serum Cystatin extracted from the original reference Tables</para>
    /// <para></para>
    /// </summary>
    private static double Interpolate(double Age, double[,] table)
    {
        // Requires column 0 sorted ascending. The loop stops at the first row whose age is not
        // below Age. Before the first row the first value is returned, an exact hit returns that
        // row, and otherwise the value is interpolated linearly with the row before. With
        // RefValuesCyMale, 17.5 lies between 15 → 0.72 and 20 → 0.76 and gives 0.72 + 2.5 / 5 *
        // 0.04 = 0.74.
        int j = table.GetLength(0);
        for (int i = 0; i < j; i++)
        {
            if (table[i, 0] >= Age) //sobald Age-Wert von Tabelle gefunden
            {
                // Reached for any Age at or below the first row, including negative ages.
                if (i == 0) return table[0, 1]; //Borderline 1 laut Tabelle
                if (Age == table[i, 0]) return table[i, 1]; //genau getroffen
                double X1 = table[i - 1, 0];
                double X2 = table[i, 0];
                double Y1 = table[i - 1, 1];
                double Y2 = table[i, 1];
                return Y1 + (Age - X1) / (X2 - X1) * (Y2 - Y1); //zwischendrin interpoliert
            }
        }

        // Ages beyond the last row, such as 120 with RefValuesCyMale, return the last value (0.89)
        // without extrapolation.
        return table[j - 1, 1]; //Borderline 2 laut Tabelle
    }

    /// <summary>
    /// INTERNAL DEFCCY (05.01.2001)
    /// Korrigierte Flüchtigkeitsfehler 03.08.2001
    /// </summary>
    public static double DefCcy(double Age, ESex Sex = ESex.MALE, ERace Race = ERace.CAUCASIAN)
    {
        // Same lookup on the cystatin tables. These start at age 0 with 1.63 and end at 100, so
        // every age from 100 on returns 0.89 for male and 0.93 for female.
        return Interpolate(Age, RefValuesCy(Sex, Race));
    }

    /// <summary>
    /// INTERNAL LBM OR FFM
    /// </summary>
    public static double CalcLbm(double Bw = 70.0, double Bh = 1.75, ESex Sex = ESex.MALE)
    {
        // Weight capped by the height-based DefBw value: 90 kg at 1.75 m, male, gives 70.46, while
        // 60 kg stays 60.
        return Math.Min(Bw, DefBw(Bh, Sex));
    }

    public static double CalcLbmc(double Bw = 70.0, double Bh = 1.75, ESex Sex = ESex.MALE, double Fd = 0.0)
    {
        double Lbm = CalcLbm(Bw, Bh, Sex);
        // Blends linearly between Lbm (Fd 0) and full weight (Fd 1). Bw 90, Lbm 70.46 and Fd 0.4
        // give 19.54 * 0.4 + 70.46 ≈ 78.28.
        return (Bw - Lbm) * Fd + Lbm;
    }

    /// <summary>
    /// SUB CALCFFM
    /// </summary>
    public static double CalcFfm(double Bw = 70.0, double Bmi = 22.8, ESex Sex = ESex.MALE)
    {
        // For 70 kg and BMI 22.86, the male branch gives 9270 * 70 / (6680 + 216 * 22.86) ≈ 55.9.
        // Callers must pass the BMI that belongs to Bw.
        if (Sex == ESex.MALE) return 9270.0 * Bw / (6680.0 + 216.0 * Bmi);
        else return 9270.0 * Bw / (8780.0 + 244.0 * Bmi);
    }

    public static double CalcBsa(double Bw = 70.0, double Bh = 1.75)
    {
        // Non-positive weight or height returns 0 instead of being raised to fractional powers.
        // For 70 and 1.75: 70^0.425 * 175^0.725 * 0.007184 ≈ 6.084 * 42.28 * 0.007184 ≈ 1.85.
        if (Bw > 0.0 & Bh > 0.0)
        {
            return Math.Pow(Bw, 0.425) * Math.Pow(Bh * 100.0, 0.725) * 0.007184;
        }
        else return 0.0;
    }

    public static double CalcBmi(double Bw = 70.0, double Bh = 1.75)
    {
        // Same guard; 70 at 1.75 gives 70 / 3.0625 ≈ 22.86.
        if (Bw > 0.0 & Bh > 0.0)
        {
            return Bw / (Bh * Bh);
        }
        else return 0.0;
    }

    /// <summary>
    /// Static counterpart of the CLcr part of Calculate, without Validate: only the sign conversion
    /// and formula selection happen here, and the called helpers clamp the values. USER has no
    /// formula here and returns 0.0. The defaults of -70 for Ccr1 and Ccr0 mean 7.9184 after
    /// conversion.
    /// </summary>
    public static double CalcCLcr(double Bw = 70.0, double Bh = 1.75, double Age = 55.0, ESex Sex = ESex.MALE,
        double Ccr1 = -70.0, double Ccr0 = -70.0, double dt = 24.0, ERFunc RFunc = ERFunc.JELLIFFE21, ERFuncW RFuncW = ERFuncW.LBM,
        double KChild = 0.55, ERace Race = ERace.CAUCASIAN, double Fd = 0.0, double Ccy = 0.8)
    {
        if (Ccr1 < 0.0) Ccr1 = Math.Abs(Ccr1) * CREAT_COR;
        if (Ccr0 < 0.0) Ccr0 = Math.Abs(Ccr0) * CREAT_COR;
        // ValidRFunc never moves a formula across the CAPA boundary, so the branch below always
        // follows the family the caller chose.
        RFunc = ValidRFunc(RFunc, Age);

        if (RFunc != ERFunc.USER)
        {
            if (RFunc < ERFunc.CAPA)
            {
                double Pcr1 = CalcPcr(Bw, Bh, Age, Sex, Ccr1, Ccr0, RFunc, RFuncW, KChild, Race, Fd);
                return CalcCLcrEx(Bw, Bh, Sex, Pcr1, Ccr1, Ccr0, dt, RFunc, RFuncW, Fd);
            }
            else
            {
                // Only Ccr1 is passed on, so Ccr0, dt, RFuncW, KChild and Fd have no effect on the
                // cystatin formulas.
                return CalcCLcy(Age, Sex, Ccy, Ccr1, RFunc, Race);
            }
        }

        return 0.0;
    }

    /// <summary>
    /// <para>CALCULATE CRETININ CLEARANCE IN ABSOLUT FORM</para>
    /// <para></para>
    /// </summary>
    public static double CalcCLcrAbs(double Bw = 70.0, double Bh = 1.75, double Age = 55.0, ESex Sex = ESex.MALE, double Ccr1 = -70.0, double Ccr0 = -70.0,
        double dt = 24.0, ERFunc RFunc = ERFunc.JELLIFFE21, ERFuncW RFuncW = ERFuncW.LBM, double KChild = 0.55, ERace Race = ERace.CAUCASIAN,
        double Fd = 0.0, double Ccy = 0.8)
    {
        // Multiplies the clearance by the body surface from CalcBsa, about 1.85 for the standard
        // body size. The result is 0 for USER or for a non-positive weight or height.
        var CLcr1 = CalcCLcr(Bw, Bh, Age, Sex, Ccr1, Ccr0, dt, RFunc, RFuncW, KChild, Race, Fd, Ccy);
        double Bsa = CalcBsa(Bw, Bh);
        return CLcr1 * Bsa;
    }

    /// <summary>
    /// <para>FUNCTION CALCCLCY</para>
    /// <para>INTERNAL CALCCLCY (09.11.2000)</para>
    /// <para>IMPLEMENTS RFC_USER</para>
    /// <para>RESULT IS VALID ONLY FOR RFC_CAPA, RFC_CKD_EPI_CYS, RFC_BRICON</para>
    /// <para></para>
    /// <para>31.07.2001: ÄNDERUNG AGE < 18 (kind statt erwachsen)</para>
    /// </summary>
    private static double CalcCLcy(double Age = 55.0, ESex Sex = ESex.MALE, double Ccy = 0.8, double Ccr = -70.0,
        ERFunc RFunc = ERFunc.JELLIFFE21, ERace Race = ERace.CAUCASIAN)
    {
        // Each branch yields a value that is scaled by 60 / 1000 / 1.73 (about 0.03468) at the
        // end. Ccr is clamped to the Ccr1 limits and divided by 10, so the default 7.9184 becomes
        // 0.79184, and Ccy is clamped to 0.08..80. Formulas without a case, including USER, leave
        // KCys at 0 and return 0.
        int KCreatinin;
        double CreInk;
        double CysInk;

        if (Ccr < 0) Ccr = Math.Abs(Ccr) * CREAT_COR;
        Ccr = Math.Max(Math.Min(Ccr, MaxValues.Ccr1), MinValues.Ccr1) / 10.0;
        Ccy = Math.Max(Math.Min(Ccy, MaxValues.Ccy), MinValues.Ccy);

        double KCys = 0.0;

        switch (RFunc)
        {
            // Ccy 0.8 gives 78 / 0.8 + 4 = 101.5, which becomes ≈ 3.52 after the final scaling.
            case ERFunc.BRICON:
                //Bricon-Schwartz=BULLKUT_CKD
                KCys = 78 / Ccy + 4;
                break;
            // Age enters as a power base. For Ccy 0.8 and Age 55: 130 * 1.269 * 0.626 - 7 ≈ 96.2
            // before scaling.
            case ERFunc.CAPA:
                //Capa-Andersen=BULLKUT
                KCys = 130.0 * Math.Pow(Ccy, -1.068) * Math.Pow(Age, -0.117) - 7.0;
                break;
            // The exponent switches at Ccy 0.8, where the ratio is 1 and both branches agree. A
            // 55-year-old male at Ccy 0.8 gets A = 133 * 0.996^55 ≈ 106.7, which scales to ≈ 3.70;
            // FEMALE multiplies by 0.932.
            case ERFunc.CKD_EPI_CYS:
                //CKD-EPI=REBOUCHKUT
                double A = 133.0 * Math.Pow(0.996, Age);
                double b = Sex == ESex.FEMALE ? 0.932 : 1.0;
                if (Ccy <= 0.8)
                {
                    KCys = Math.Pow(Ccy / 0.8, -0.499) * A * b;
                }
                else
                {
                    KCys = Math.Pow(Ccy / 0.8, -1.328) * A * b;
                }
                break;
            // Multiplies a creatinine term and a cystatin term. Each has a milder exponent below
            // its threshold (Ccr 0.7 for FEMALE, 0.9 otherwise; Ccy 0.8) and -0.601 or -0.711
            // above it. The product is then multiplied by 0.995^Age, by the base 130 or 135 and by
            // 1.08 for NEGROID.
            case ERFunc.CKD_EPI_CR_CYS:
                //CKD-EPI kombiniert=ALTBULLKUT
                KCreatinin = Sex == ESex.FEMALE ? 130 : 135;
                double KAlter = Math.Pow(0.995, Age);
                double KFarbe = Race == ERace.NEGROID ? 1.08 : 1.0;
                CysInk = Ccy <= 0.8 ? Math.Pow(Ccy / 0.8, -0.375) : Math.Pow(Ccy / 0.8, -0.711);
                if (Sex == ESex.FEMALE)
                {
                    CreInk = Ccr <= 0.7 ? Math.Pow(Ccr / 0.7, -0.248) : Math.Pow(Ccr / 0.7, -0.601);
                }
                else
                {
                    CreInk = Ccr <= 0.9 ? Math.Pow(Ccr / 0.9, -0.207) : Math.Pow(Ccr / 0.9, -0.601);
                }
                KCys = CreInk * CysInk * KAlter * KCreatinin * KFarbe;
                break;

            case ERFunc.USER:
                break;
        }

        // Common scaling for every branch; CalcPcr applies the same 60 / 1.73 but divides by 100
        // instead of 1000.
        return KCys * 60 / 1000.0 / 1.73;
    }

    /// <summary>
    /// <para>07.12.2002: Kockcroft + Jelliffee</para>
    /// <para>Auswahl des Referenzgewichts</para>
    /// </summary>
    public static double CalcCLcrEx(double Bw = 70.0, double Bh = 1.75, ESex Sex = ESex.MALE, double Pcr = 0.0, double Ccr1 = -70.0,
        double Ccr0 = -70.0, double dt = 24.0, ERFunc RFunc = ERFunc.JELLIFFE21, ERFuncW RFuncW = ERFuncW.LBM, double Fd = 0.0)
    {
        // Turns Pcr into a clearance by dividing it by the creatinine level. Ccr values are
        // clamped here but, unlike in CalcPcr, not divided by 10, so Pcr 24.6 with Ccr1 7.9184
        // gives about 3.1.
        double OFL, Vol = 0.0, Ccrn;

        //Wenn Ccr in mg/dl wird auf mol/l korrigiert
        if (Ccr1 < 0.0) Ccr1 = Math.Abs(Ccr1) * CREAT_COR;
        if (Ccr0 < 0.0) Ccr0 = Math.Abs(Ccr0) * CREAT_COR;

        if (RFunc == ERFunc.USER) return 0.0;
        // A Pcr of exactly 0 is replaced by Standard.Pcr, which is why Standard has to be
        // calculated before any other instance.
        if (Pcr == 0.0) Pcr = Standard.Pcr;

        Ccr1 = Math.Max(Math.Min(Ccr1, MaxValues.Ccr1), MinValues.Ccr1);
        Ccr0 = Math.Max(Math.Min(Ccr0, MaxValues.Ccr0), MinValues.Ccr0);

        OFL = CalcBsa(Bw, Bh);

        //Auswahl des Referenzgewichts
        double L = 0.0;
        // Identical choice to the switch in CalcPcr; an RFuncW outside the four members leaves L
        // at 0, which makes Vol 0.
        switch (RFuncW)
        {
            case ERFuncW.LBM:
                L = CalcLbm(Bw, Bh, Sex);
                break;

            case ERFuncW.BW:
                L = Bw;
                break;

            case ERFuncW.FFM:
                L = CalcFfm(Bw, CalcBmi(Bw, Bh), Sex);
                break;

            case ERFuncW.LBMC:
                L = CalcLbmc(Bw, Bh, Sex, Fd);
                break;
        }

        //Wenn Jelliffe 2.2 wird ein 2. Term gerechnet
        if (RFunc == ERFunc.JELLIFFE22)
        {
            // A dt of exactly 0 falls back to Standard.dt (24) before the division; Validate
            // already keeps Calculate's dt at 1 or more.
            if (dt == 0.0) dt = Standard.dt;
            // Volume term for a changing creatinine level: 0.4 * L times the change per hour,
            // divided by body surface. L 70, Ccr1 9, Ccr0 7, dt 24 and BSA 1.85 give 28 * 2 / 24 /
            // 1.85 ≈ 1.26, and the divisor becomes the mean, 8. A falling level makes Vol negative
            // and raises the result.
            Vol = CalcVcr(L) * (Ccr1 - Ccr0) / dt / OFL;
            Ccrn = (Ccr1 + Ccr0) / 2.0;
        }
        else
        {
            Vol = 0.0;
            Ccrn = Ccr1;
        }
        // Without the JELLIFFE22 term this reduces to Pcr / Ccr1.
        return (Pcr - Vol) / Ccrn;
    }

    /// <summary>
    /// <para>FUNCTION CALCPCR (09.11.2000)</para>
    /// <para>PUBLIC CALCPCR</para>
    /// <para></para>
    /// <para>30.07.2001: Anpassung des Precondition-Statements an die neuen Original-Grenzen</para>
    /// <para>07.12.2002 Kockcroft + Jelliffee: Auswahl des Referenzgewichts</para>
    /// <para></para>
    /// </summary>
    public static double CalcPcr(double Bw = 70.0, double Bh = 1.75, double Age = 55.0, ESex Sex = ESex.MALE,
        double Ccr1 = -70.0, double Ccr0 = -70.0, ERFunc RFunc = ERFunc.JELLIFFE21, ERFuncW RFuncW = ERFuncW.LBM,
        double KChild = 0.55, ERace Race = ERace.CAUCASIAN, double Fd = 0.0)
    {
        // Computes the chosen formula's raw value and then scales it by / 100 * 60 / 1.73.
        // Creatinine inputs are converted from negative form, clamped and divided by 10, so the
        // default 7.9184 enters the formulas as 0.79184. Formulas the switch does not handle, such
        // as UNKNOWN or the cystatin ones, give 0.
        double Pcr = 0.0; //Rename from Ausscheidung
        if (Ccr1 < 0.0) Ccr1 = Math.Abs(Ccr1) * CREAT_COR; //Wenn Ccr in mg/dl wird auf mol/l korrigiert
        if (Ccr0 < 0.0) Ccr0 = Math.Abs(Ccr0) * CREAT_COR;

        Ccr1 = Math.Max(Math.Min(Ccr1, MaxValues.Ccr1), MinValues.Ccr1) / 10;
        Ccr0 = Math.Max(Math.Min(Ccr0, MaxValues.Ccr0), MinValues.Ccr0) / 10; //Wegen Einheitenumrechnung (Originalsystem)

        // Re-running the selection lets direct callers pass any RFunc; a child under 18 with
        // JELLIFFE21 is computed with SCHWARTZ.
        RFunc = ValidRFunc(RFunc, Age);

        double CreFlow = Ccr1;
        // JELLIFFE22 uses the mean of both levels; every other formula uses only Ccr1 and ignores
        // Ccr0.
        if (RFunc == ERFunc.JELLIFFE22) CreFlow = (Ccr1 + Ccr0) / 2.0;

        double Bsa = CalcBsa(Bw, Bh);

        //Auswahl des Referenzgewichts
        double Lbm = 0.0;
        // An RFuncW outside the four members leaves Lbm at 0, which zeroes COCKCROFT and the
        // JELLIFFE2 formulas.
        switch (RFuncW)
        {
            case ERFuncW.LBM:
                Lbm = CalcLbm(Bw, Bh, Sex);
                break;

            case ERFuncW.BW:
                Lbm = Bw;
                break;

            case ERFuncW.FFM:
                Lbm = CalcFfm(Bw, CalcBmi(Bw, Bh), Sex);
                break;

            case ERFuncW.LBMC:
                Lbm = CalcLbmc(Bw, Bh, Sex, Fd);
                break;
        }

        switch (RFunc)
        {
            // MDRD and MDRD_IDMS differ only in the base, 186 or 175. The result is multiplied by
            // 0.742 for FEMALE and 1.210 for NEGROID.
            case ERFunc.MDRD:
            case ERFunc.MDRD_IDMS:
                double Mdrdvar = 175;
                if (RFunc == ERFunc.MDRD) Mdrdvar = 186;

                Pcr = CreFlow * Mdrdvar * Math.Pow(CreFlow, -1.154) * Math.Pow(Age, -0.203);

                if (Sex == ESex.FEMALE) Pcr *= 0.742;
                if (Race == ERace.NEGROID) Pcr *= 1.210;
                break;

            case ERFunc.COCKCROFT:
                // Reference weight over 72, scaled by 1.73 / Bsa. Age 55 with Lbm 70 and Bsa 1.85
                // gives 85 * 0.972 * 0.936 ≈ 77.4 before scaling.
                Pcr = (140 - Age) * (Lbm / 72.0) * (1.73 / Bsa);

                if (Sex == ESex.FEMALE) Pcr *= 0.85;
                break;

            case ERFunc.JELLIFFE1:
                // Depends only on age and sex: age 55 gives 98 - 28 = 70, times 0.9 for FEMALE.
                Pcr = 98.0 - 0.8 * (Age - 20.0);
                if (Sex == ESex.FEMALE) Pcr *= 0.9;
                break;

            case ERFunc.JELLIFFE21:
            case ERFunc.JELLIFFE22:
                // For the standard patient (age 55, CreFlow 0.79184, Lbm 70, Bsa 1.848), Jel_a is
                // 11.165 and Jel_b ≈ 1.0104. That gives 0.85 * 18.14 * 70 * 1.0104 / 14.4 * 0.936
                // ≈ 70.9, or about 24.6 after the final scaling.
                double Jel_a = 0.203 * Age;
                double Jel_b = (1344.3 - 43.76 * CreFlow) / 1296.164;
                Pcr = 0.85 * (29.305 - Jel_a) * Lbm * Jel_b / 14.4 * (1.73 / Bsa);
                if (Sex == ESex.FEMALE) Pcr *= 0.9;
                break;

            case ERFunc.SCHWARTZ:
                // Height-only formulas: the factor 0.55 here, 41.3 for SCHWARTZ_IDMS or KChild for
                // SCHWARTZ_USER, times Bh * 100. A height of 1.2 gives 66 before scaling.
                Pcr = 0.55 * 100 * Bh;
                break;

            case ERFunc.SCHWARTZ_IDMS:
                Pcr = 41.3 * Bh;
                break;

            case ERFunc.SCHWARTZ_USER:
                Pcr = KChild * 100 * Bh;
                break;

            case ERFunc.USER:
                // Pre-multiplied by the inverse of the final scaling, so the returned Pcr works
                // out to Standard.CLcr * Ccr1 after clamping, the same relation as Pcr = CLcr *
                // Ccr1 in Calculate.
                Pcr = Standard.CLcr * 100 / 60 * 1.73 * (CreFlow * 10);
                break;

            case ERFunc.CKD_EPI:
                // The base is 141, 144, 163 or 166 by sex and race. The exponent switches at
                // CreFlow 0.7 for FEMALE or 0.9 otherwise, and the age factor is 0.993^Age. The
                // result is then multiplied by CreFlow, as in the MDRD and LM branches.
                if (Race == ERace.NEGROID)
                {
                    if (Sex == ESex.FEMALE)
                    {
                        if (CreFlow <= 0.7) Pcr = 166 * Math.Pow(CreFlow / 0.7, -0.329) * Math.Pow(0.993, Age);
                        else Pcr = 166 * Math.Pow(CreFlow / 0.7, -1.209) * Math.Pow(0.993, Age);
                    }
                    else
                    {
                        if (CreFlow <= 0.9) Pcr = 163 * Math.Pow(CreFlow / 0.9, -0.411) * Math.Pow(0.993, Age);
                        else Pcr = 163 * Math.Pow(CreFlow / 0.9, -1.209) * Math.Pow(0.993, Age);
                    }
                }
                else
                {
                    if (Sex == ESex.FEMALE)
                    {
                        if (CreFlow <= 0.7) Pcr = 144 * Math.Pow(CreFlow / 0.7, -0.329) * Math.Pow(0.993, Age);
                        else Pcr = 144 * Math.Pow(CreFlow / 0.7, -1.209) * Math.Pow(0.993, Age);
                    }
                    else
                    {
                        if (CreFlow <= 0.9) Pcr = 141 * Math.Pow(CreFlow / 0.9, -0.411) * Math.Pow(0.993, Age);
                        else Pcr = 141 * Math.Pow(CreFlow / 0.9, -1.209) * Math.Pow(0.993, Age);
                    }
                }
                Pcr *= CreFlow;
                break;

            case ERFunc.LM_R:
                // Crom undoes both the division by 10 and the CREAT_COR scaling: 0.79184 * 10 /
                // 0.11312 = 70. The sex constant rises linearly below 150 for FEMALE or 180
                // otherwise, and falls logarithmically above.
                double Crom = CreFlow * 10.0 / CREAT_COR;
                double KGeschl;
                if (Sex == ESex.FEMALE)
                {
                    if (Crom < 150.0) KGeschl = 2.50 + 0.0121 * (150 - Crom);
                    else KGeschl = 2.50 - 0.926 * Math.Log(Crom / 150.0);
                }
                else
                {
                    if (Crom < 180.0) KGeschl = 2.56 + 0.00968 * (180 - Crom);
                    else KGeschl = 2.56 - 0.926 * Math.Log(Crom / 180.0);
                }
                // A 55-year-old male with Crom 70: 2.56 + 0.00968 * 110 = 3.625, then 3.625 -
                // 0.869 + 1.755 ≈ 4.511, exp ≈ 91.0, and times CreFlow ≈ 72.1.
                Pcr = Math.Exp(KGeschl - 0.0158 * Age + 0.438 * Math.Log(Age));
                Pcr *= CreFlow;
                break;

            case ERFunc.LM_LBM_R:
                // Same structure as LM_R with larger base constants, a smaller age slope and a
                // term 0.00694 * Lbm in place of the logarithmic age term.
                double Crom1 = CreFlow * 10.0 / CREAT_COR;
                double Geschl1;
                if (Sex == ESex.FEMALE)
                {
                    if (Crom1 < 150.0) Geschl1 = 3.43 + 0.0121 * (150 - Crom1);
                    else Geschl1 = 3.43 - 0.926 * Math.Log(Crom1 / 150.0);
                }
                else
                {
                    if (Crom1 < 180.0) Geschl1 = 3.37 + 0.00968 * (180 - Crom1);
                    else Geschl1 = 3.37 - 0.926 * Math.Log(Crom1 / 180.0);
                }
                Pcr = Math.Exp(Geschl1 - 0.0070 * Age + 0.00694 * Lbm);
                Pcr *= CreFlow;
                break;

            default:
                Pcr = 0.0;
                break;
        }

        //Berechnung von absoluten clcr (mol/l) auf Volumen-bezogene Ausscheidung (l/h)
        Pcr = Pcr / 100.0 * 60.0 / 1.73;

        // Pcr has been scaled by 60 / 100 / 1.73 ≈ 0.3468 at this point; the standard patient's
        // 70.9 becomes about 24.6.
        return Pcr;
    }

    /// <summary>
    /// <para>FUNCTION CALCVCR (09.11.2000)</para>
    /// <para>PUBLIC CALCVCR</para>
    /// </summary>
    public static double CalcVcr(double Lbm = 70.0)
    {
        // Linear in the reference weight: 70 gives 28.
        return 0.4 * Lbm;
    }

    /// <summary>
    /// <para>INTERNAL VALIDRFUNC (09.11.2000)</para>
    /// <para></para>
    /// <para>LOGIC FOR DEFAULT CREATININ CLEARANCE FUNCTION SELECTION</para>
    /// <para>Determining RFunc if set on UNKNOWN per demo mode and at madam by agewise selection</para>
    /// <para>BUG FIXED: Kreatinin-Clearance muß für Erwachsene bei Eingabe Schwartz qith deafult</para>
    /// <para>QSEP erfolgen. 09.11.2000</para>
    /// <para>BUG FIXED: Kreatinin-Clearance muß für Erwachsene bei Eingabe RFUNC = U18 wi der default bestimmt werden</para>
    /// </summary>
    public static ERFunc ValidRFunc(ERFunc RFunc = ERFunc.JELLIFFE21, double Age = 55.0)
    {
        // USER is always returned unchanged. Creatinine formulas: under 18, anything but the three
        // Schwartz variants becomes SCHWARTZ; from 20 on, a Schwartz variant becomes
        // Standard.RFunc (JELLIFFE21 by default). Cystatin formulas: under 18, every one,
        // including CKD_EPI_CR_CYS, becomes BRICON; from 20 on, BRICON becomes CKD_EPI_CYS.
        // Between 18 and 20 the choice is kept. For example, age 10 with MDRD gives SCHWARTZ.
        ERFunc res = RFunc;

        if (RFunc != ERFunc.USER)
        {
            if (RFunc < ERFunc.CAPA)
            {
                if (Age < 18.0) //Kind
                {
                    if (res != ERFunc.SCHWARTZ & res != ERFunc.SCHWARTZ_IDMS
                        & res != ERFunc.SCHWARTZ_USER) res = ERFunc.SCHWARTZ;
                }
                else if (Age >= 20.0) //Erwachsen
                {
                    //Bug fixed: Kreatinin-Clearance muß für Erwachsene bei Eingabe Schwartz qith deafult
                    //QSEP erfolgen. 09.11.2000
                    //Bug fixed:Kreatinin-Clearance muß für Erwachsene bei Eingabe RFUNC = U18 wi der default bestimmt werden
                    if (RFunc == ERFunc.SCHWARTZ | RFunc == ERFunc.SCHWARTZ_IDMS | RFunc == ERFunc.SCHWARTZ_USER)
                        res = Standard.RFunc;
                }
            }
            else
            {
                if (Age < 18.0)
                {
                    if (res != ERFunc.BRICON) res = ERFunc.BRICON;
                }
                else if (Age >= 20.0) if (RFunc == ERFunc.BRICON) res = ERFunc.CKD_EPI_CYS;
            }
        }

        return res;
    }

    /// <summary>
    /// <para>INTERNAL CALCAGE, CALCBIRTHDATE (11.12.2001)</para>
    /// <para>Berechnung von Alter in Abh. von Birthdate oder Aldd</para>
    /// <para></para>
    /// <para>Datum           Tage</para>
    /// <para>01.01.2001      366</para>
    /// <para>01.01.2002      365</para>
    /// <para>01.01.2003      365</para>
    /// <para>Alter           1/2002+2003 * 365.25 - 366 = 364.75+365-366=364</para>
    /// <para>							1/12*364=30.33</para>
    /// <para>Monate    							30.33 * 12   = 364</para>
    /// <para>Tage      							365  - 364 tage = 1</para>
    /// </summary>
    public static double CalcAge(DateTime birthdate, DateTime refdate = default, DateExt.EDateDiffUnit unit = DateExt.EDateDiffUnit.Year)
    {
        // Forwards unchanged to DateExt.DateDiff, so both the result and the handling of the
        // default refdate come from that method.
        return DateExt.DateDiff(birthdate, refdate, unit);
    }

    /// <summary>
    /// <para>INTERNAL FORMATAGE (12.12.2001)</para>
    /// <para>Berechnung von Alter in Abh. von Birthdate oder Aldd</para>
    /// <para></para>
    /// <para>Führende Blanks werden abgeschnitten (sh. TRIM)</para>
    /// <para></para>
    /// <para>IN NSEP03, "A" benutzt, wenn Alter < 18, "B" sonst</para>
    /// <para>01-01-2003 - 01-04-2003 = 90 Tage, also um 1 Tag zu kurz</para>
    /// <para>um eine Monats-Differenz von 3 Monaten zu erhalten, Mindest-Tagesanzahl pro Monat raufsetzen auf 31 für März.</para>
    /// <para>Jetzt gilt:</para>
    /// <para>    < 62   Tage: anzeigen in Tagen</para>
    /// <para>  > 61 Tage, < 62 Monaten: anzeigen in Monaten</para>
    /// <para>sonst anzeigen in Jahren</para>
    /// </summary>
    public static string FormatAge(DateTime birthdate, DateTime refdate = default)
    {
        // All three differences are computed up front, and a negative day count yields "n.d.".
        // Below 2 months the days are shown, below 2 years the months, and otherwise the years,
        // each cut toward zero by the int cast.
        double age_days = DateExt.DateDiff(birthdate, refdate, DateExt.EDateDiffUnit.Day);
        double age_months = DateExt.DateDiff(birthdate, refdate, DateExt.EDateDiffUnit.Month);
        double age_years = DateExt.DateDiff(birthdate, refdate, DateExt.EDateDiffUnit.Year);

        if (age_days < 0) return "n.d.";

        if (age_months < 2) return $"{(int)age_days:0} days";
        if (age_years < 2) return $"{(int)age_months:0} months";
        return $"{(int)age_years:0} years";
    }

    /// <summary>
    /// Takes an age in years. Below 2 months (age * 12 &lt; 2) it shows days as age * 365, below 10
    /// months it shows months with one decimal, and below 2 years whole months. From 10 years it
    /// shows whole years, so 0.5 gives "6.0 months" and 1.5 gives "18 months"; here the format
    /// string rounds instead of truncating.
    /// </summary>
    public static string FormatAge(double age)
    {
        if (age < 0) return "n.d.";

        if (age * 12 < 2) return $"{age * 365:0} days";
        if (age * 12 < 10) return $"{age * 12:0.0} months";
        if (age < 2) return $"{age * 12:0} months";
        if (age < 10) return $"{age:0.0 years} ";
        return $"{age:0} years";
    }

    /// <summary>
    /// <para>010/2007: Integration of more recent and genderized ReferenzValuesSerum-Creatinin Tables </para>
    /// <para>010/2007: Integration of more recent and genderized ReferenzValuesSerum-Cystatin Tables </para>
    /// </summary>
    private static double[,] RefValues(ESex Sex = ESex.MALE, ERace Race = ERace.CAUCASIAN)
    {
        // Picks the creatinine table by sex only, whatever Race is; each call builds a new array.
        if (Sex == ESex.FEMALE) return RefValuesFemale();
        else return RefValuesMale();
    }

    /// <summary>
    /// Internal or Private Function 010/2007: Integration of more recent ReferenzValues and
    /// of reference tables divided into genders
    /// </summary>
    private static double[,] RefValuesCy(ESex Sex = ESex.MALE, ERace Race = ERace.CAUCASIAN)
    {
        // Picks the cystatin table by sex only, whatever Race is; each call builds a new array.
        if (Sex == ESex.FEMALE) return RefValuesCyFemale();
        else return RefValuesCyMale();
    }

    /// <summary>
    /// <para>FUNCTION RefValuesMale</para>
    /// <para>010/2007: Integration of more recent Creatinin Referenz Table male</para>
    /// </summary>
    private static double[,] RefValuesMale()
    {
        // Rows are {age in years, reference value}, strictly ascending in age as Interpolate
        // requires; the first rows are day counts divided by 365. Values match the female table up
        // to age 12 and differ from 13 on.
        return new double[,] {
            {0.5d/365, 77},
            {2d/365, 68},
            {3d/365, 55},
            {4d/365, 50},
            {6d/365, 40},
            {9.5d/365, 34},
            {13.5d/365, 32},
            {20d/365, 26},
            {28d/365, 23},
            {0.5416666666666666, 20},              {1, 21},      {2, 23},      {3, 27},      {4, 29},
            { 5, 32},      {6, 34}, {7, 37},      {8, 39},      {9, 42},      {10, 44},     {11, 46},
            {12, 47},      {13, 52},      {14, 59},      {15, 65},      {16, 70},      {17, 72},
            {17.5, 74},    {18.5, 75},    {19.5, 77},    {22.5, 78},    {27.5, 79},    {32.5, 78},
            {37.5, 79},    {42.5, 78},    {47.5, 77},    {52.5, 79},    {57.5, 78},    {62.5, 82},
            {67.5, 81},    {72.5, 83},    {77.5, 86},    {82.5, 87},    {87.5, 90},    {92.5, 92}};
    }

    /// <summary>
    /// <para>FUNCTION RefValuesFemale</para>
    /// <para>010/2007: Integration of more recent Creatinin Referenz Table female</para>
    /// </summary>
    private static double[,] RefValuesFemale()
    {
        // Same layout as the male table; the last row is at 97.5 years, so every later age returns
        // 76.
        return new double[,] {
            {0.5d/365,77},
            {2d/365,68},
            {3d/365,55},
            {4d/365,50},
            {6d/365,40},
            {9.5d/365,34},
            {13.5d/365,32},
            {20d/365,26},
            {28d/365,23},
            {0.5416666666666666,20},{1,21},{2,23},{3,27},{4,29},
            {5,32},{6,34},{7,37},{8,39},{9,42},{10,44},{11,46},
            {12,47},{13,51},{14,54},{15,57},{16,58},{17,59},
            {17.5,62},{18.5,61},{19.5,61},{22.5,59},{27.5,57},{32.5,58},
            {37.5,59},{42.5,60},{47.5,61},{52.5,62},{57.5,62},{62.5,63},
            {67.5,64},{72.5,64},{77.5,65},{82.5,69},{87.5,71},{92.5,73},{97.5,76}};
    }

    /// <summary>
    /// <para>FUNCTION RefValuesCyMale 010/2007 Integration Cystatin_C References per gender</para>
    /// <para>In the AD Puller table they are listed differently in the white paper</para>
    /// </summary>
    private static double[,] RefValuesCyMale()
    {
        // Rows are {age, value}, ascending in age as Interpolate requires; the male and female
        // tables agree up to age 15 and differ from age 20 on.
        return new double[,] {
            {0,  1.63},
            {0.5,  0.95},
            {1,  0.72},
            {15,  0.72},
            {20,  0.76},
            {100,  0.89}};
    }

    /// <summary>
    /// <para>FUNCTION RefValuesCyFemale 010/2007 Integration Cystatin_C References</para>
    /// </summary>
    private static double[,] RefValuesCyFemale()
    {
        // Values stay at 0.72 from age 1 through 20, then Interpolate rises linearly to 0.93 at
        // 100.
        return new double[,] {
            {0,  1.63},
            {0.5,  0.95},
            {1,  0.72},
            {15,  0.72},
            {20,  0.72},
            {100,  0.93}};
    }
}
