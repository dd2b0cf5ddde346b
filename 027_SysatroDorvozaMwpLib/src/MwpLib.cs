/*
 * Holds drug and patient records read from XML and carries their settings into a work model.
 * MwpData pairs a Drug with an optional Patient. After deserialization it lets the Patient settle
 * its time zone, and UpgradeModel copies one-shot Drug settings into TReference objects, then
 * resets them so each is applied once. Patient turns wall-clock times into elapsed hours through
 * its time zone and can shift model times across UTC-offset changes. Optimizer trims an XML copy
 * of a model down to objects that have events or nonzero parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Sysatro.Dorvoza.XmlLib;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.PolExp;
using Sysatro.Dorvoza.MatLib;

namespace Sysatro.Dorvoza.MwpLib {
  public class MwpData : IDeserializedCallback {
    public Drug Drug;
    public Patient Patient;

    public MwpData( ) {
      Drug = new Drug( );
      Patient = null;
    }

    /// <summary>
    /// Patient stays null unless the XML supplied one, so the time zone is resolved only then.
    /// </summary>
    public void AfterDeserialized( ) {
      if( Patient != null )
        Patient.AfterDeserialized( );
    }

    /// <summary>
    /// An unset (default) date becomes an empty string, so an unset date serializes as an empty
    /// attribute instead of year 0001.
    /// </summary>
    public static string Date2String( ref DateTime date, string format ) {
      if( date == default( DateTime ) )
        return "";
      return date.ToString( format );
    }

    /// <summary>
    /// Inverse of Date2String: empty text gives back default(DateTime), and any other text goes
    /// through DateTime.Parse, which throws on null or unparseable input.
    /// </summary>
    public static DateTime String2Date( string date ) {
      if( date == "" )
        return default( DateTime );
      return DateTime.Parse( date );
    }

    /// <summary>
    /// Runs three independent steps, each guarded by a sentinel: Pmode not -1, Tdur not NaN, and R1
    /// not null. Each step resets its sentinel, so a second call skips that step. A fresh Drug has
    /// Pmode 0 and Tdur 0, so it triggers the first two steps.
    /// </summary>
    public void UpgradeModel( TWorkModel model ) {
      if( Drug.Pmode!=-1 ) {
        model.Objects.Values.Where( obj => obj is TReference ).Select( obj => obj as TReference ).ToList( ).ForEach(
          e => {
            // The enum is cast to int and then to double, so Value holds the member's integer
            // value; a member numbered 2 becomes 2.0.
            e.LTarget.Value = ( double )( int )Drug.LTarget;
            e.MTarget.Value = ( double )( int )Drug.MTarget;
            e.Pmode.Value = Drug.Pmode;
            e.ProfAUC.Value = Drug.ProfAUC ? 1 : 0;
            // When ProfAUC is false, ProfAve keeps whatever value it already had.
            if( Drug.ProfAUC )
              e.ProfAve.Value = 1;
          }
        );
        Drug.Pmode = -1;
      }
      if( !double.IsNaN( Drug.Tdur ) ) {
        model.Objects.Values.Where( obj => obj is TReference ).Select( obj => obj as TReference ).ToList( ).ForEach(
          e => {
            e.Tdur.Value = Drug.Tdur;
          }
        );
        Drug.Tdur = double.NaN;
      }

      // Only the TReference named by Drug.Ref receives the regimens. If it is not found, R1–R4
      // stay set and the step is tried again on the next call.
      if( Drug.R1!=null ) {
        var robj = model.FindObject<TReference>( Drug.Ref, true );
        if( robj != null ) {
          // Slots 0 to 3 take R1 to R4 in order. A null regimen leaves its slot unchanged.
          fillR( 0, Drug.R1, ref robj );
          fillR( 1, Drug.R2, ref robj );
          fillR( 2, Drug.R3, ref robj );
          fillR( 3, Drug.R4, ref robj );
          Drug.R1 = Drug.R2 = Drug.R3 = Drug.R4 = null;
        }
      }
    }

    /// <summary>
    /// Writes the five values of one regimen into position pidx of the reference's per-regimen
    /// arrays; a null R is skipped.
    /// </summary>
    private static void fillR( int pidx, RefRegimen R, ref TReference robj ) {
      if( R != null ) {
        robj.ILoad[pidx].UnitValue = R.Load;
        robj.IDose[pidx].UnitValue = R.Dose;
        robj.ITint[pidx].UnitValue = R.Tint;
        robj.INdos[pidx].UnitValue = R.Ndos;
        robj.ITdur[pidx].UnitValue = R.Tdur;
      }
    }
  }


  /// <summary>
  /// Drug settings as serialized to XML: fields marked XmlAttribute become attributes and the rest
  /// become elements. LastMod is stored through _LastMod as a date only, so its time of day is lost
  /// on a round trip.
  /// </summary>
  public class Drug {
    [XmlAttribute]
    public string Name;
    [XmlAttribute]
    public string NameLOC;
    [XmlAttribute]
    public string NameMOD;
    [XmlAttribute]
    public int RecNo;
    [XmlIgnore]
    public DateTime LastMod;
    public bool DosCav;
    public bool LogConc;
    public bool LogParm;
    public int KclMethod;
    public int KclMethod2;
    public double AlloExp;
    public string Meta;
    public double Fm;
    public double FmSd;
    public int Pcomp;
    public int Ncomp;
    public string Roa;
    public RoaMap RoaS;
    public string Ref;
    public double Tinf;
    public double Tdur;
    public EMTarget MTarget;
    public bool ProfAUC;
    public string CUnit;
    public string DUnit;
    public double MW;
    public double MetaMW;
    public double Gmax;
    public double pSS = 99;
    public double Ttop = 0.5;
    [XmlIgnore]
    public string DosAlgo;
    public bool EVTmax = true;
    public int TimeOut = 10000;
    public double TintMax = 1000;
    public double Eps = 0.0001;
    public int Nmax = 200;
    public int Omax = 10;
    public double Tdal;
    public int ITmax = 5;
    public string ScaleX = "h";
    public string ScaleY = "LIN";
    public int Pmode;
    public RefRegimen R1, R2, R3, R4;
    [XmlArray( "DoseUnits" ), XmlArrayItem( "DoseUnit" )]
    public List<double> DoseUnits;
    [XmlArray( "TimeUnits" ), XmlArrayItem( "TimeUnit" )]
    public List<double> TimeUnits;
    [XmlArray( "View" ), XmlArrayItem( "Slot" )]
    public List<PlotSlot> View;

    /// <summary>
    /// Field initializers such as pSS = 99 run before this body. LTarget is set to BOTH both by its
    /// initializer and here.
    /// </summary>
    public Drug( ) {
      Ncomp = 1;
      Tinf = 0.5;
      Tdur = 0;
      Roa = "IV";
      LTarget = ELTarget.BOTH;
      MTarget = EMTarget.NONE;
      AlloExp = 0.75;
    }

    [XmlAttribute( "LastMod" )]
    public string _LastMod {
      get {
        return MwpData.Date2String( ref LastMod, "yyyy-MM-dd" );
      }
      set {
        LastMod = MwpData.String2Date( value );
      }
    }
    public ELTarget LTarget = ELTarget.BOTH;

  }


  public class Patient : IDeserializedCallback {
    public bool Fix;
    /// <summary>
    /// Stays null until TimeZoneID is set to a known id or AfterDeserialized fills it. Until then
    /// every conversion below fails, because they all use tz.
    /// </summary>
    private TimeZoneInfo tz;
    [XmlAttribute]
    public string Num;
    [XmlAttribute]
    public string Name;
    [XmlAttribute]
    public int RecNo;
    [XmlIgnore]
    public DateTime LastMod;
    [XmlIgnore]
    public DateTime Hsd;
    [XmlIgnore]
    public DateTime Hed;
    [XmlIgnore]
    public DateTime Dob;
    [XmlAttribute]
    public int Sex;
    public int ParmComp;
    public string Address;
    public string Zip;
    public string City;
    public string Doctor;
    public string Physician;
    public string Ward;
    public string Room;
    public string Patho;
    [XmlArray( "HisNotes" ), XmlArrayItem( "HisNote" )]
    public List<HisNote> HisNotes;

    /// <summary>
    /// tz is null here when the XML had no TimeZoneID or named a zone unknown on this system.
    /// Records whose Num is in the fixed list get one fixed zone, and all others get the machine's
    /// local zone. Fix is set true here and cleared by FixModelDST.
    /// </summary>
    public void AfterDeserialized( ) {
      if( tz==null ) {
        Fix = true;
        // Windows and other systems name the same zone with different id schemes, so the id is
        // chosen by platform.
        if( new string[] {
          "!C001", "!C002", "!C003", "!C004a", "!C004b", "!C005", "!C006", "!C007", "!C008", "!C009", "!C010",
          "!N001", "!N002", "!N003", "!N004", "!N005", "!N006", "!N007", "!N008", "!N009", "!N010",
          "!PAO-001", "!PAO-002", "!PAO-003", "!PAO-004", "!PAO-005", "!PAO-006", "!PAO-007", "!PAO-008",
          "0 EXAMPLE 1", "0 EXAMPLE 2", "0 EXAMPLE 3", "0 EXAMPLE 4", "0 HISTORY", 
          "Demo Body", "Demo Ecu", "Demo Effect", "Demo Formulations", "Demo Indications", "Demo Metabolite",
          "Demo Peripheral", "Demo Populations", "Demo Unbound",
          "102", "1234", "31", "51", "65", "8", "88"}.Contains( Num ) )
          tz = TimeZoneInfo.FindSystemTimeZoneById( Environment.OSVersion.Platform == PlatformID.Win32NT ? "W. Europe Standard Time" : "Europe/Berlin" );
        else
          tz = TimeZoneInfo.Local;
      }
    }

    public string TimeZoneID {
      get { return tz==null ? null : tz.Id; }
      // Clearing tz first and swallowing lookup errors means an empty or unknown id leaves tz
      // null.
      set {
        tz = null;
        try {
          if( !string.IsNullOrEmpty( value ) )
            tz = TimeZoneInfo.FindSystemTimeZoneById( value );
        }
        catch { }
      }
    }

    [XmlIgnore]
    public string TimeZoneCode {
      // Takes the first character of each space-separated word of the id; "W. Europe Standard
      // Time" gives "WEST", and an id without spaces gives only its first character.
      get { return tz == null ? null : new string( tz.Id.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ).Select( s => s[ 0 ] ).ToArray( ) ); }
    }

    public DateTime DateToUtc( DateTime date ) {
      // The Kind is forced to Unspecified because ConvertTimeToUtc rejects a Local or Utc date
      // whose Kind does not match the source zone.
      return TimeZoneInfo.ConvertTimeToUtc( DateTime.SpecifyKind( date, DateTimeKind.Unspecified ), tz );
    }
    public DateTime DateFromUtc( DateTime date ) {
      // The result is marked Unspecified so it reads as a wall-clock time in tz, matching what
      // DateToUtc expects.
      return DateTime.SpecifyKind( TimeZoneInfo.ConvertTimeFromUtc( date, tz ), DateTimeKind.Unspecified );
    }

    /// <summary>
    /// This constructor leaves tz null, and Dob is placed 55 years before the current time.
    /// </summary>
    public Patient( ) {
      Name = "MW";
      Dob = DateTime.Now.AddYears( -55 );
    }

    public Patient( string timezoneid ) {
      TimeZoneID = timezoneid;
    }

    /// <summary>
    /// Adds elapsed hours, not clock hours. Adding 24 hours across a change where clocks go forward
    /// one hour lands 25 wall-clock hours later.
    /// </summary>
    public DateTime AddHours( DateTime date, double hours ) {
      DateTime t = DateToUtc( date );
      t = t.AddHours( hours );
      return DateFromUtc( t );
    }

    public DateTime HsdAddHours( double hours ) {
      return AddHours( Hsd, hours );
    }

    /// <summary>
    /// Both dates pass through UTC, so an offset change between them is counted in real elapsed
    /// hours.
    /// </summary>
    public double DifHours( DateTime date1, DateTime date2 ) {
      DateTime t1 = DateToUtc( date1 );
      DateTime t2 = DateToUtc( date2 );
      return MatLib.DateExt.DateDiff( t1, t2, MatLib.DateExt.EDateDiffUnit.Hours );
    }

    public double HsdDifHours( DateTime date ) {
      return DifHours( Hsd, date );
    }

    [XmlIgnore]
    public DateTime Hmd {
      get {
        // Unlike DifHours, this works on the stored clock times directly, without converting
        // through tz.
        double dthours = MatLib.DateExt.DateDiff( Hsd, Hed, MatLib.DateExt.EDateDiffUnit.Hours );
        return Hsd.AddHours( dthours / 2 );
      }
    }

    [XmlAttribute( "Dob" )]
    public string _Dob {
      get {
        return MwpData.Date2String( ref Dob, "yyyy-MM-dd" );
      }
      set {
        Dob = MwpData.String2Date( value );
      }
    }

    [XmlAttribute( "Hsd" )]
    public string _Hsd {
      get {
        return MwpData.Date2String( ref Hsd, "yyyy-MM-dd HH:mm" );
      }
      set {
        Hsd = MwpData.String2Date( value );
      }
    }

    [XmlAttribute( "Hed" )]
    public string _Hed {
      get {
        return MwpData.Date2String( ref Hed, "yyyy-MM-dd HH:mm" );
      }
      set {
        Hed = MwpData.String2Date( value );
      }
    }

    [XmlAttribute( "LastMod" ), XmlIgnore]
    public string _LastMod {
      get {
        return MwpData.Date2String( ref LastMod, "yyyy-MM-dd" );
      }
      set {
        LastMod = MwpData.String2Date( value );
      }
    }


    /// <summary>
    /// Model times are hours after Hsd. Every event start and every observation time is shifted by
    /// DstFix, except observations on variables whose object is named "Sys".
    /// </summary>
    public void FixModelDST( TWorkModel model ) {
      Fix = false;
      foreach( TObject obj in model.Objects.Values )
        foreach( TEvent evt in obj.Events )
          evt.Tnul = DstFix( evt.Tnul );
      foreach( TVariable var in model.Variables.Values )
        if( var.Object.Name != "Sys" )
          foreach( TObservation obs in var.Observations )
            obs.Tobs = DstFix( obs.Tobs );
    }

    /// <summary>
    /// Adds the difference between the UTC offset at Hsd and the offset t real hours later. With
    /// +1h at Hsd and +2h at t, the result is t - 1.
    /// </summary>
    public double DstFix( double t ) {
      TimeSpan utchsd = tz.GetUtcOffset( Hsd );
      TimeSpan utct = tz.GetUtcOffset( HsdAddHours( t ) );
      return t + (utchsd - utct).TotalHours;
    }

    /// <summary>
    /// Each pass splits at most one event and then rescans from the start. The loop ends once no
    /// repeated event crosses an offset change between consecutive doses.
    /// </summary>
    public void FixSequenceDST( TWorkModel model ) {
      while( SplitSequenceDSTRun( model ) )
        ;
    }

    /// <summary>
    /// Only repeated events whose interval differs from their duration are checked.
    /// </summary>
    private bool SplitSequenceDSTRun( TWorkModel model ) {
      foreach( TObject obj in model.Objects.Values )
        foreach( TEvent evt in obj.Events )
          if( evt.Nevt > 1 && evt.Tint != evt.Tdur )
            for( int n = 1; n < evt.Nevt; n++ ) {
              double tnul = evt.Tnul + (n - 1) * evt.Tint;
              double t1 = tnul + evt.Tint;
              TimeSpan utchsd = tz.GetUtcOffset( HsdAddHours( tnul ) );
              TimeSpan utct1 = tz.GetUtcOffset( HsdAddHours( t1 ) );
              // If the offset changes before the next dose, the remaining Nevt-n doses move to a
              // new event whose start is shifted by the offset difference, and the original keeps
              // n doses. Example: Tnul 0, Tint 12, Nevt 4, offset +2 at 12 and +1 at 24: at n=2,
              // t1 = 24+1 = 25, and each event keeps 2 doses.
              if( utchsd !=utct1 ) {
                t1 += (utchsd - utct1).TotalHours;
                obj.AddEvent( evt.Eval, t1, evt.Tdur, evt.Tint, evt.Nevt - n, 0 );
                evt.Nevt = n;
                return true;
              }
            }
      return false;
    }

    public bool IsDst( DateTime d ) {
      return tz.IsDaylightSavingTime( d );
    }
  }


  /// <summary>
  /// One history note with a timestamp Hid, stored as a minute-precision attribute.
  /// </summary>
  public class HisNote {
    [XmlIgnore]
    public DateTime Hid;
    [XmlAttribute]
    public int Eid;
    [XmlAttribute]
    public string Note;

    [XmlAttribute( "Hid" )]
    public string _Hid {
      get {
        return MwpData.Date2String( ref Hid, "yyyy-MM-dd HH:mm" );
      }
      set {
        Hid = MwpData.String2Date( value );
      }
    }

  }


  /// <summary>
  /// One reference regimen; fillR copies it into a TReference slot.
  /// </summary>
  public class RefRegimen {
    public double Load;
    public double Dose;
    public double Tint;
    public double Tdur;
    public int Ndos;
  }


  public class PlotSlot {
    [XmlAttribute]
    public string Slot;
    [XmlAttribute]
    public string Vname;
    [XmlAttribute]
    public int Visible;
    [XmlAttribute]
    public int Color;
  }


  /// <summary>
  /// Works on a copy made by an XML round trip, so removals leave the caller's model untouched.
  /// Optimize returns the copy.
  /// </summary>
  public class Optimizer {
    private TWorkModel model;

    public Optimizer( TWorkModel model ) {
      string xml = model.GetXML( false );
      this.model = TWorkModel.CreateFromXMLString( xml );
    }

    /// <summary>
    /// The flags drop route objects that have no events. PO, IM, RE and NL are also dropped
    /// whenever none of their relevant parameters is nonzero, whatever the flags say. Removing ME
    /// also removes M and M01. The remaining model is rebuilt before it is returned.
    /// </summary>
    public TWorkModel Optimize( bool _iv = false, bool _po = true, bool _im = true, bool _hd = true ) {
      if( _iv && !HasEvents( "IV" ) )
        model.RemoveObject( "IV" );
      if( _po && !HasEvents( "PO" ) )
        model.RemoveObject( "PO" );
      if( _im && !HasEvents( "IM" ) )
        model.RemoveObject( "IM" );
      if( _hd && !HasEvents( "HD" ) )
        model.RemoveObject( "HD" );
      if( !HasValue( "PO" ) )
        model.RemoveObject( "PO" );
      if( !HasValue( "IM" ) )
        model.RemoveObject( "IM" );
      if( !HasValue( "RE" ) )
        model.RemoveObject( "RE" );
      if( !HasValue( "NL" ) )
        model.RemoveObject( "NL" );
      if( !HasValue( "ME" ) )
        model.RemoveObject( "ME", "M", "M01" );
      else if( !HasValue( "M" ) )
        model.RemoveObject( "M", "M01" );
      model.Build( false );
      return model;
    }

    private bool HasEvents( string objname ) {
      if( model.Objects.ContainsKey( objname ) && model.Objects[ objname ].Events.Count > 0 )
        return true;
      return false;
    }

    /// <summary>
    /// Returns true only when the object exists and, for its type and Mode option, at least one
    /// relevant symbol is nonzero. For example, an elimination in Clearance mode with CL equal to 0
    /// gives false. Unknown modes and unknown types give false.
    /// </summary>
    private bool HasValue( string objname ) {
      if( model.Objects.ContainsKey( objname ) ) {
        if( model.Objects[ objname ] is TAbsorption ) {
          switch( ( model.Objects[ objname ].Symbols[ "Mode" ] as TOptConstant ).Option ) {
            case "Rate": return HasValue( objname, "k", "F" );
            case "Half-Life": return HasValue( objname, "th", "F" );
            default: return false;
          }
        }
        if( model.Objects[ objname ] is TElimination ) {
          switch( ( model.Objects[ objname ].Symbols[ "Mode" ] as TOptConstant ).Option ) {
            case "Rate": return HasValue( objname, "k" );
            case "Clearance": return HasValue( objname, "CL" );
            case "Half-Life": return HasValue( objname, "th" );
            default: return false;
          }
        }
        if( model.Objects[ objname ] is TTransformation )
          return HasValue( objname, "Vmax", "Km" );
        if( model.Objects[ objname ] is THemoDialysis )
          return HasValue( objname, "Eec" );
        if( model.Objects[ objname ] is TMetabolism )
          return HasValue( objname, "fm" );
        if( model.Objects[ objname ] is THemoDialysis )
          return HasValue( objname, "Eec" );
      }
      return false;
    }

    /// <summary>
    /// The caller must already have checked that objname exists; any one nonzero symbol is enough.
    /// </summary>
    private bool HasValue( string objname, params string[] names ) {
      foreach( string name in names )
        if( model.Objects[ objname ].Symbols[ name ].Value != 0 )
          return true;
      return false;
    }
  }


  public struct RoaMap {
    public bool PO;
    public bool IM;
    public bool IN;
    public bool IF;
    public bool IFS;
  }
}
