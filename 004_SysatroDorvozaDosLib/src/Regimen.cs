using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.MatLib;
using Sysatro.Dorvoza.PolExp;

namespace Sysatro.Dorvoza.DosLib
{
	public class Regimen
	{
		#region ---------- Properties

		// global settings ---------------
		public double Eps   = 0.0001; // algorithm epsilon, round-off errors

		public double pSS = 99.0; // percentage completion of profile sub-intervals

		public double TintMax  = 1000;  // maximum dosing interval
		public int    Nmax  = 200;      // maximum doses per regimen
		public int    Omax  = 10;       // maximum occasions, or index to dose fractions array.
		public int    ITmax = 5;        // maximum iterations for dose seeking

		public int TimeOut = 10000; // maximum CPU time in milliseconds

   // indices for multiple loading doses calculation
		public ELTarget LTarget = ELTarget.Vmax;  // target for loading doses

		// targets for regimen calculations
		public EMTarget STarget = EMTarget.AveMin;  // actual target for maintenance dose
		public EMTarget MTarget;                    // target specified for maintenance doses

    // Practical dosing constraints
		public double FTint = 12.0;  // finite dosing interval time constraint
		public bool EVTmax  = true;  // equate VTmax

		// updated in calc reg
		public double VTmin;       // minimum allowable concentration target
		public double VTmax;       // maximum allowable
		public double VTave;       // desired average concentration

		// -------------

		public string Status = ""; // additional information on operations

		public string Algo    = ""; // EXP, REG,...

		private int  idx  = 1;    // used by PolyExp
		private bool free = true; // used by PolyExp

		// pointer to TWorkModel for Model and Input
		public TWorkModel  SModel;
		public TInput      SInput;
		public TVariable   SMyVar;

		// working copy of stored model of SInput, later used internally
		public TWorkModel  Model;
		public TInput      Input;
		public TVariable   MyVar, MyAuc, MyAve;

		public PolyExp Poly;

		public double Load;     // loading dose
		public double Dose;     // maintence dose
		public double Tint;     //    and dosing interval
		public double Tnul;     // initial dosing moment delay
		public double Tdur;     // infusion duration
		public double Rate;     // infusion rate
		public int    Ndos;     // number of doses

		// irregular dosing regimen

		public List<TEvent> Events; // list with irregular events

		// results profile
		public Profile ProfileN;       // normal profile
		public Profile ProfileS;       // steady-state profile
		public Profile ProfileLoN;     // low end of profile, normal
		public Profile ProfileLoS;     // low end of profile, steady-state
		public Profile ProfileHiN;     // high end of profile, normal
		public Profile ProfileHiS;     // high end of profile, steady-state

		public EProfErr ProfErr; // type of profile errors
		public bool AllowDifCI;  // DIF computation for CI allowed - Time consuming!

		// additional infusions for MD
		public Regimen User;
		public Regimen []Practical;

		public long CPUtime; // CPU time in milliseconds

		// ---------- Events, etc.

		public event AliveHandler Alive;

		public delegate void AliveHandler();	

		// call before intensive calculations
		protected void IsAlive()
		{
			if (Alive != null)
				Alive();
		}

		// units
		public double UnitLoad
		{   
			get { return TSymbol.UsrUnitValue(SInput.Dose, Load); }
			set { Load = TSymbol.StdUnitValue(SInput.Dose, value); }
		}

		public double UnitDose
		{   
			get { return TSymbol.UsrUnitValue(SInput.Dose, Dose); }
			set { Dose = TSymbol.StdUnitValue(SInput.Dose, value); }
		}

		public double UnitTnul
		{   
			get { return TSymbol.UsrUnitValue(SInput.Tnul, Tnul); }
			set { Tnul = TSymbol.StdUnitValue(SInput.Tnul, value); }
		}

		public double UnitTdur
		{   
			get { return TSymbol.UsrUnitValue(SInput.Tdur, Tdur); }
			set { Tdur = TSymbol.StdUnitValue(SInput.Tdur, value); }
		}

		public double UnitTint
		{   
			get { return TSymbol.UsrUnitValue(SInput.Tint, Tint); }
			set { Tint = TSymbol.StdUnitValue(SInput.Tint, value); }
		}

		// abort simulations that take too long
		private void Monitor(double Tsim, ref bool abort)
		{
			if (sw.ElapsedMilliseconds > TimeOut)
				throw new TimeOutException();
		}

		#endregion

		#region ---------- Construction

		public Regimen(TWorkModel model, TInput input, TVariable myvar)
		{
			// Subclasses must use the copy constructor, because this one builds and strips a model
			// copy.
			if (this.GetType() != typeof(Regimen))
				throw new Exception("Constructor only valid for class Regimen");

			// copy model pointer
			SModel = model;
			SInput = input;
			SMyVar = myvar;

			// working copy of model, including Input and MyVar
			Model = TWorkModel.CreateFromXMLString(model.GetXML(false));
			Input = (TInput) Model.Objects[input.Name];
			MyVar = Model.Variables[myvar.FullName];

			ProfileN = new Profile(this, 0.0, 0.5);
			ProfileS = new Profile(this, 0.0, 0.5);

			// The timeout monitor is left off under a debugger so stepping does not throw.
			if (!Debugger.IsAttached)
				Model.Simulator.MonitorEvent += Monitor;

			// remove poly monitors
			var rem = new List<TObject>();
			
			foreach (var obj in Model.Objects.Values.Where(o => o is TPolyMon))
				rem.Add(obj);
			
			foreach (var obj in rem)
				Model.RemoveObject(obj);

			// clear input events 
			foreach (var obj in Model.Objects.Values.Where(o => o is TInputEV))
				((TInputEV)obj).D0.Value = 0.0;
			
			// clear EV events 
			foreach (var obj in Model.Objects.Values.Where(o => o is TInputDist))
				((TInputDist)obj).D0.Value = 0.0;
			
			// clear ICV events 
			foreach (var obj in Model.Objects.Values.Where(o => o is TCompartment))
				((TCompartment)obj).C0.Value = 0.0;

			// clear input observations
			foreach (var obj in Model.Objects.Values.Where(o => o is BInput))
				obj.Events.Clear();

			// clear output observations
			foreach (var obj in Model.Objects.Values.Where(o => o is BOutput))
				obj.Events.Clear();

			// clear data observations
			foreach (TVariable var in Model.Variables.Values)
				if (var is TIntVariable)
					var.Observations.Clear();
        
			AttachIntegrator();

			// remove peak detection
			foreach (TDifVariable range in Model.DifVariables.Values)
			{
				range.DetectPeak = false;
				range.DetectSS = false;
			}

			// activate peak detection on myvar
			if (MyVar is TDifVariable)
				(MyVar as TDifVariable).DetectPeak = true;
			else if (MyVar.DependVar != null)
				MyVar.DependVar.DetectPeak = true; // diferential on intvar 

			// A per-property override follows the preset, so the order matters.
			Model.Simulator.Settings.Preset = Preset.Profiling;
			Model.Simulator.Settings.Preset.UseProfile = false;
			Model.Simulator.Settings.Preset.AbortOnSS = false;

			Model.Simulator.Settings.Profile.EventObject = Input;
			Model.Simulator.Settings.Profile.ProfileVar = MyVar;

			Model.Simulator.ClearEvents(true);

			Events = new List<TEvent>(); // irregular event list
			LinEqu = new LinearEquation();
		}

		public Regimen(Regimen reg)
		{
			Alive      = reg.Alive;
			Eps        = reg.Eps;
			ForceDifferential = reg.ForceDifferential;
			ProfErr    = reg.ProfErr;
			ProfDoseUnit = reg.ProfDoseUnit;
			sw         = reg.sw;

			SModel     = reg.SModel;
			SInput     = reg.SInput;
			SMyVar     = reg.SMyVar;

			// Shares the model, input and event list with the source, so copies simulate on the
			// same working model.
			Model      = reg.Model;
			Input      = reg.Input;
			MyVar      = reg.MyVar;
			MyAuc      = reg.MyAuc;
			MyAve      = reg.MyAve;

			Events     = reg.Events;

			ProfileN   = new Profile(reg.ProfileN);
			ProfileS   = new Profile(reg.ProfileS);

			if (reg.ProfileLoN != null)
				ProfileLoN = new Profile(reg.ProfileLoN);

			if (reg.ProfileHiN != null)
				ProfileHiN = new Profile(reg.ProfileHiN);

			if (reg.ProfileLoS != null)
				ProfileLoS = new Profile(reg.ProfileLoS);

			if (reg.ProfileHiS != null)
				ProfileHiS = new Profile(reg.ProfileHiS);

			LinEqu     = reg.LinEqu;

			Tdur       = reg.Tdur;
			Tlag       = reg.Tlag;
			Eps        = reg.Eps;
            pSS        = reg.pSS;
            TintMax    = reg.TintMax;
			Nmax       = reg.Nmax;
			ITmax      = reg.ITmax;

			MTarget    = reg.MTarget;
			LTarget    = reg.LTarget;
			STarget    = reg.STarget;
			VTmin      = reg.VTmin;
			VTmax      = reg.VTmax;
			VTave      = reg.VTave;
			FTint      = reg.FTint;

			Load       = reg.Load;
			Dose       = reg.Dose;

            Tnul       = reg.Tnul;
			Tdur       = reg.Tdur;
			Tint       = reg.Tint;
			Ndos       = reg.Ndos;
		}
		#endregion

		#region ---------- Regimen

		/// <summary>
		/// Picks the iterative solver from MTarget, then uses the analytical poly result when it
		/// applies. Errors go to Status and the method returns false.
		/// </summary>
		public virtual bool CalcReg()
		{
			if (!HasElimination)
			{
				Status = "No elimination found!";
				return false;
			}

			Regimen reg = null;

			try
			{
				// check baseline
				if (MyVar.Object is TBaselineComp)
				{
					var sub = MyVar.Object as TBaselineComp;

					// A baseline at or above the minimum target cannot be met, except for
					// average-with-interval or average-max targets.
					if (sub != null && sub.Cb.Value >= VTmin &&
						MTarget != EMTarget.AveInt && 
						MTarget != EMTarget.AveMax)
					{
						throw new Exception(string.Format("Baseline parameter {0} exceeds minimum target value.",
							sub.Cb.FullName));
					}
				}

				switch (MTarget)
				{
				case EMTarget.Range:
					reg = new RegAve(this);
					break;

				case EMTarget.Auto:
					reg = new RegAveAuto(this);
					break;
					
				case EMTarget.AveMin:
					reg = new RegAveMin(this);
					break;

				case EMTarget.AveMax:
					reg = new RegAveMax(this);
					break;

				case EMTarget.MinMax:
				default:
					reg = new RegMinMax(this);
					break;

				case EMTarget.MinInt:
					reg = new RegMinInt(this);
					break;

				case EMTarget.MaxInt:
					reg = new RegMaxInt(this);
					break;

				case EMTarget.AveInt:
					reg = new RegAveInt(this);
					break;
				}

				// try analytical calc
				if (MakePoly())
				{
					Algo = "EXP";

					sw.Restart();
					
					Poly.CalcReg(idx, free);
					Load = Poly.LDose;
					Dose = Poly.Dose;
					Tnul = Poly.Tnul;
					Tdur = Poly.Tinf;
					Tint = Poly.Tint;
					Ndos = Poly.Ndos;
					Tlag = 0.0;

					// A continuous infusion has its rate taken over the infusion time. Other
					// routes use the dosing interval.
					if (Poly.Roa == ERoa.IV_CONT)
						Rate = Poly.Dose / Poly.Tinf;
					else
						Rate = Poly.Dose / Poly.Tint;

					ProfileN = CnvProfile(Poly.ProfileN, Poly.Cb);
					ProfileS = CnvProfile(Poly.ProfileS, Poly.Cb);
						
					STarget = Poly.STarget;
					CPUtime = sw.ElapsedMilliseconds;
					
					Events = null; // not supported
				}
				else if (MyVar is TDifVariable || MyVar.DependVar != null)
				{
					Algo = "DIF";

					// use iterative method
					if (!reg.CalcReg())
					{
						Status = reg.Status;
						return false;
					}
                
					// copy values
					Load    = reg.Load; 
					Dose    = reg.Dose; 
					Tnul    = reg.Tnul; 
					Tdur    = reg.Tdur; 
					Tint    = reg.Tint; 
					Ndos    = reg.Ndos; 
					Rate  = reg.Rate;
					Tlag    = reg.Tlag;
					STarget = reg.STarget;
					CPUtime = reg.CPUtime;
				}
				else
					return false; // bail out, cannot apply iterations
			}
			catch (Exception e)
			{
				Status = e.Message;
				return false;
			}

			Status = "";
			return true;
		}

		public virtual bool CalcProf(double ttop = 0.5, double tdal = 0.0)
		{
			if (!HasElimination)
			{
				Status = "No elimination found!";
				return false;
			}

			Model.Sys.Tend.UnitValue = 0;

			// to track events, tainted by CI calcs
			TEvent evt = null;

			ProfileLoN = new Profile(this, 0.0, 0.5);
			ProfileLoS = new Profile(this, 0.0, 0.5);

			ProfileHiN = new Profile(this, 0.0, 0.5);
			ProfileHiS = new Profile(this, 0.0, 0.5);

			try
			{
				// check for poly exp to extract profiles
				if (MakePoly())
				{
					// Poly works in dose units, so the normalised doses are converted back first.
					Poly.Dose         = Denorm(Poly.Dose);
					Poly.LDose        = Denorm(Poly.LDose);

					Poly.CalcProf(ttop, tdal, idx, free);

					ProfileN = CnvProfile(Poly.ProfileN, Poly.Cb);
					ProfileS = CnvProfile(Poly.ProfileS, Poly.Cb);
 
					// AUC over 24 time units, as average times 24.
					ProfileN.Vauc = (Poly.ProfileN.Cave + Poly.Cb) * 24.0;
					ProfileS.Vauc = (Poly.ProfileS.Cave + Poly.Cb) * 24.0;

					// calc profile CI
					if (ProfErr == EProfErr.CI)
						ProfileCI(ttop, tdal, true);
				}
				else // try iterative profiles
				{
					sw.Restart();

					// not supported for TRange target
					if (MTarget != EMTarget.Range) 
					{
						// replace infusion start by end of infusion
						if (Input is TInfusion)
							ttop += Tdur;

						// limit the profile aimpoints to the dosing interval
						if (Math.Abs(ttop) > Tint)
							ttop = 0.0;

						if (Math.Abs(tdal) > Tint)
							tdal = 0.0;

						Model.Simulator.Settings.Preset.UseProfile = true;
						Model.Simulator.Settings.Profile.Ttop = ttop;
						Model.Simulator.Settings.Profile.Tdal = tdal;

						ProfileN.Ttop = ProfileS.Ttop = ttop;
						ProfileN.Tdal = ProfileS.Tdal = tdal;

						// output var event
						PrepareModel(ProfSimOutput);

						// add analytical dosing regimens
						evt = Input.AddEvent(false, Denorm(Load), 0.0, Tdur, Tint, 1);

						// Nmax - 1 maintenance doses after the load give a long enough run.
						// Profile capture aborts it early at steady state.
						Input.AddEvent(false, Denorm(Dose), Tint, Tdur, Tint, Nmax - 1);
						RunSim(Nmax * Tint);

						// take a dose into account if there is no secondary peak...
						if (Ndos == 1)
							ProfileN.Vdap = ProfileS.Vdal;
					}
					else // use average profiles for TRange
					{
						var ave = new RegAve(this);

						ave.Load = Denorm(ave.Load);
						ave.Dose = Denorm(ave.Dose);
						ave.CalcProf();

						ProfileN = ave.ProfileN;
						ProfileS = ave.ProfileS;
					}

					ProfileN.Vauc  = ProfileN.Vave * 24.0;
					ProfileS.Vauc  = ProfileS.Vave * 24.0;

					// calc profile CI 
					if (ProfErr == EProfErr.CI && AllowDifCI)
						ProfileCI(ttop, tdal, false);
				}

				// correct for lags & remove dirty fronts
				if (!(Input is TInjection || Input is TInfusion)) 
				{
					// correct for Tmax targeting
					if (EVTmax)
					{
						CorrectMax(ProfileN.Tmax, ProfileN, ProfileHiN, ProfileLoN);
						CorrectMax(ProfileS.Tmax, ProfileS, ProfileHiS, ProfileLoS);
					}

					// correct for initial delays
					if (evt != null)
					{
						var corevt = new TEvent(evt);

						// The set-then-get round trip yields the event's delay symbol in standard
						// units.
						Input.SetEvent(corevt, true);
						Input.GetEvent(corevt, true);

						if (corevt.DelaySymbol != null)
						{
							// DelaySymbol is already in standard units
							double t0 = corevt.DelaySymbol.Value;

							// apply correction only once
							CorrectLag(t0, ProfileN, ProfileS, ProfileHiN, ProfileHiS, ProfileLoN, ProfileLoS);
						}
					}
				}

				// calc SD profiles
				if (ProfErr == EProfErr.SD)
					ProfileSD();
			}
			catch (Exception e)
			{
				Status = e.Message;
				return false;
			}

			Status = "";
			return true;
		}

		// conversion for profiles
		public EProfDoseUnit ProfDoseUnit;
		public bool ForceDifferential = false; // when true use DIF algo
		
		// norm is applied before calculations because fixed compounds were used in the tests
		//   norm uses the ProfDoseUnit as a parameter
		// denorm is applied before use - profiles and parameters
		//   denorm uses the ProfDoseUnit as a parameter
		// these functions are in-place
		public void Norm()  { Load = Norm(Load); Dose = Norm(Dose); }
		public void Denorm() { Load = Denorm(Load); Dose = Denorm(Dose); }

		public void Norm(EProfDoseUnit punit)  { ProfDoseUnit = punit; Norm(); }
		public void Denorm(EProfDoseUnit punit) { ProfDoseUnit = punit; Denorm(); }

		public double Norm(double dose)  { return Norm(dose, ProfDoseUnit); }
		public double Denorm(double dose) { return Denorm(dose, ProfDoseUnit); }

		// doses to units
		public double Norm(double dose, EProfDoseUnit punit)
		{
			var pat = Model.FindObject<TPatient>("P", false);
			
			if (pat == null)
				return dose;

			switch(punit)
			{
			default: // FLAT or ERR, no normalization
				return dose;

			case EProfDoseUnit.BW:
				return dose / pat.Bw.Value;

			case EProfDoseUnit.BSA:
				return dose / pat.Bsa.Value;
			}
		}

		// units to doses
		public double Denorm(double dose, EProfDoseUnit punit)
		{
			var pat = Model.FindObject<TPatient>("P", false);

			if (pat == null)
				return dose;

			switch (punit)
			{
			default: // FLAT or ERR, no normalization
				return dose;

			case EProfDoseUnit.BW:
				return dose * pat.Bw.Value;

			case EProfDoseUnit.BSA:
				return dose * pat.Bsa.Value;
			}
		}

		public void ChangeNorm(EProfDoseUnit punit)
		{
			// first, denorm
			Denorm();
			
			// now "renorm"
			ProfDoseUnit = punit;
			Norm();
		}
	
		private void CorrectMax(double tmax, params Profile[] profiles)
		{
			// use line of action
			foreach (var prof in profiles)
			{
				prof.Ttop = tmax;
				prof.Vtop = prof.Vmax;
			}
		}

		private void CorrectLag(double t0, params Profile[] profiles)
		{
			// add lag time t0 to all times - poly exp corrects for T0D ...
			foreach (var prof in profiles)
			{
				prof.Tmax += t0;
				prof.Tmin += t0;
				prof.Ttop += t0;
				prof.Tdal += t0;
			}
		}

		private void ProfileSD()
		{
			string[] names = new string[] { "Vmin", "Vmax", "Vdal", "Vtop", "Vave", "Vauc"};

			foreach (string name in names)
			{
				CalcSD(ProfileN, ProfileLoN, ProfileHiN, name);
				CalcSD(ProfileS, ProfileLoS, ProfileHiS, name);
			}
		}

		private void CalcSD(Profile Y, Profile YLo, Profile YHi, string name)
		{
			// uses double numFields SUPPOSED TO WORK
			double val = (double)Y.GetType().GetField(name).GetValue(Y);

			double lo = 0.0;
			double hi = 0.0;

			Sensitivity.CalcErrorLimits(MyVar.ErrorSD(val), val, ref lo, ref hi, MyVar.LogDist, true);

			YLo.GetType().GetField(name).SetValue(YLo, lo);
			YHi.GetType().GetField(name).SetValue(YHi, hi);
		}

		private void ProfileCI(double ttop = 0.5, double tdal = 0.0, bool pol = false)
		{
			// patients
			// consider using a copy of model instead (without building)
			// is allowed by TParameter.UnitValue. Events mutate for p1, so
			// independent evaluation using M1D is not possible for Poly Exp.
			string[] names = new string[] { "Vmin", "Vmax", "Vdal", "Vtop", "Vave", "Vauc"};
		
			var sens = new Sensitivity(Model.Simulator);
			int numReg = sens.Parameters.Count();
			
			Profile [] dYN = new Profile[numReg];
			Profile [] dYS = new Profile[numReg];

			double [,] covar = new double[numReg, numReg];
			
			// normal use of covariance data
			if (!sens.CalcCovar(covar, false))
				sens.CalcCovar(covar, true); // use correlation coefficients, not variances
			
			if (pol)
				CalcdY_Pol(sens, ttop, tdal, dYN, dYS);
			else if (MTarget != EMTarget.Range)
				CalcdY_Dif(sens, ttop, tdal, dYN, dYS);
			else // no DIF calcs for range, use average profile
				CalcdY_Ave(sens, dYN, dYS);

			for (int sk = 0; sk < numReg; sk++)
			{
				// not UnitValue, but internal computations!
				double dP = fp * sens.Parameters[sk].UnitValue;

				foreach (string name in names)
				{
					CalcdYdP(ProfileN, dYN[sk], dP, name);
					CalcdYdP(ProfileS, dYS[sk], dP, name);
				}
			}

			foreach (string name in names)
			{
				CalcCI(ProfileN, ProfileLoN, ProfileHiN, dYN, covar, sens, name);
				CalcCI(ProfileS, ProfileLoS, ProfileHiS, dYS, covar, sens, name);
			}
		}

		private void CalcdY_Pol(Sensitivity sens, 
			double ttop, double tdal, Profile [] dYN, Profile [] dYS)
		{
			int numReg = sens.Parameters.Count();

			for (int sk = 0; sk < numReg; sk ++)
			{	
				double p0 = sens.Parameters[sk].UnitValue;
				
				// +0.01%
				sens.Parameters[sk].UnitValue = (1.0 + fp) * p0;
				
				// poly profiles
				MakePoly(); 
				Poly.CalcProf(ttop, tdal, idx, free);

				// extract profiles
				dYN[sk] = CnvProfile(Poly.ProfileN, Poly.Cb);
				dYS[sk] = CnvProfile(Poly.ProfileS, Poly.Cb);
 
				dYN[sk].Vauc = (Poly.ProfileN.Cave + Poly.Cb) * 24.0;
				dYS[sk].Vauc = (Poly.ProfileS.Cave + Poly.Cb) * 24.0;

				// restore parameter value
				sens.Parameters[sk].UnitValue = p0;
			}

			// restore original
			MakePoly();
		}

		// calc dY/dP for regimens with differentials
		// is identical for DIF algo, the only difference is the output comp function
		private void CalcdY_Dif(Sensitivity sens, 
			double ttop, double tdal, Profile [] dYN, Profile [] dYS)
		{
			// keep copy of profiles
			Profile pN = new Profile(ProfileN);
			Profile pS = new Profile(ProfileS);

			//-----------
			int numReg = sens.Parameters.Count();

			for (int sk = 0; sk < numReg; sk ++)
			{	
				double p0 = sens.Parameters[sk].UnitValue;

				// +0.01%
				sens.Parameters[sk].UnitValue = (1.0 + fp) * p0;

				PrepareModel(ProfSimOutput);
				Input.AddEvent(false, Denorm(Load), 0.0, Tdur, Tint, 1);
				Input.AddEvent(false, Denorm(Dose), Tint, Tdur, Tint, Nmax - 1);
				RunSim(Nmax * Tint);
				
				// take a dose into account if there is no secondary peak...
				if (Ndos == 1)
					ProfileN.Vdap = ProfileS.Vdal;

				ProfileN.Vauc  = ProfileN.Vave * 24.0;
				ProfileS.Vauc  = ProfileS.Vave * 24.0;
			
				dYN[sk] = new Profile(ProfileN);
				dYS[sk] = new Profile(ProfileS);

				// restore parameter value
				sens.Parameters[sk].UnitValue = p0;
			}

			//--------------
			// restore original profiles
			ProfileN = pN;
			ProfileS = pS;
		}

		// calc dY/dP for profiles of TRange
		private void CalcdY_Ave(Sensitivity sens, 
			Profile [] dYN, Profile [] dYS)
		{
			//-----------
			int numReg = sens.Parameters.Count();

			for (int sk = 0; sk < numReg; sk ++)
			{	
				double p0 = sens.Parameters[sk].UnitValue;
				
				// +0.01%
				sens.Parameters[sk].UnitValue = (1.0 + fp) * p0; 
				
				var ave      = new RegAve(this);
				ave.CalcProf();

				ave.ProfileN.Vauc  = ave.ProfileN.Vave * 24.0;
				ave.ProfileS.Vauc  = ave.ProfileS.Vave * 24.0;
				dYN[sk] = ave.ProfileN;
				dYS[sk] = ave.ProfileS;
				
				// restore parameter value
				sens.Parameters[sk].UnitValue = p0;
			}
		}

		// all in internal units
		private void CalcdYdP(Profile Y, Profile dY, double dP, string name)
		{
			// uses double numFields SUPPOSED TO WORK
			// input uses internal units, external printing uses user units again.
			double y0 = (double) Y.GetType().GetField(name).GetValue(Y);
			double y1 = (double) dY.GetType().GetField(name).GetValue(dY);
			double dy = (y1 - y0) / dP;

			dY.GetType().GetField(name).SetValue(dY, dy);
		}
		
		private void CalcCI(Profile Y, Profile YLo, Profile YHi, Profile [] dYdP, 
			double [,] covar, Sensitivity sens, string name)
		{
			// uses double numFields --- SUPPOSED TO WORK
			// input uses internal units, external printing uses user units again.
			double y0 = (double) Y.GetType().GetField(name).GetValue(Y);

			double y_Lo = 0.0;
			double y_Hi = 0.0;

			int dim = covar.GetLength(0);
			double tval = sens.Tval;
			
			// apply the same statistics as in MWM apply method
			// in paired mantissa/exp form, while ignoring mantissas
			double sdy = 0.0; // multiplied error, 

			// Var(y) = sum over j and k of cov[j,k] * dy/dpj * dy/dpk, the first-order
			// propagation. The limits are t times its square root, and a non-positive sum gives
			// zero width.
			for (int sj = 0; sj < dim; sj ++)
			{
				for (int sk = 0; sk < dim; sk ++)
				{
					double dy_dpj = (double) dYdP[sj].GetType().GetField(name).GetValue(dYdP[sj]);
					double dy_dpk = (double) dYdP[sk].GetType().GetField(name).GetValue(dYdP[sk]);

					// add dy/dj * dy/dk * cov[j, k]
					sdy += covar[sj, sk] * dy_dpj * dy_dpk;
				}
			}

			// sqrt(sdy) = xyz * 10 ^ [exp]
			double val = 0.0;
			if (sdy > 0.0)
				val = tval * Math.Sqrt(sdy);

			Sensitivity.CalcErrorLimits(val, y0, ref y_Lo, ref y_Hi, MyVar.LogDist, true);

			// set output values
			YLo.GetType().GetField(name).SetValue(YLo, y_Lo);
			YHi.GetType().GetField(name).SetValue(YHi, y_Hi);
		}
		#endregion

		#region ---------- Multiple roa

		public virtual int CalcNdos()
		{
			if (MTarget == EMTarget.Range)
				return Ndos; // not computed

			try
			{
				// start with at least 2 doses, disregard nonsensical 1-dose regimen
				Ndos = 2;

				// check for poly exp to extract profiles
				if (MakePoly())
				{
					// call Poly CalcNdos
					if (Poly.CalcNdos(idx))
						Ndos = Poly.Ndos;
				}
				else // try iterative profiles
				{
					// must have profiles, don't store
					CalcProf(0.5, 0.0); 
			
					PrepareModel(NdosSimOutput);
					Input.AddEvent(false, Denorm(Load), 0.0, Tdur, Tint, 1);
					Input.AddEvent(false, Denorm(Dose), Tint, Tdur, Tint, Nmax - 1);
					RunSim(Nmax * Tint);

					Ndos = Idos;
				}
			}
			catch (Exception exc)
			{
				Status = exc.Message;
				return -1;
			}

			Status = "";
			return Ndos;
		}

		// calc practical CalcPractical2
		public virtual bool CalcPrac(double [] doses = null, 
			double [] times = null, double ttop = 0.5, double tdal = 0.0)
		{
			if (MTarget == EMTarget.Range)
				return false;

			try
			{
				// practical dosing regimens
				if (times == null || times.Length == 0)
					times = new double [] {1, 2, 3, 4, 6, 8, 12, 24, 48, 72, 96, 120, 144, 168};

				// practical breakpoints for doses ...
				if (doses == null || doses.Length == 0)
				{
					// Picks the decade just above Dose, so the default doses are a tenth, half and
					// whole of it. Example: Dose 37 gives Log10 about 1.57, floor 1, x = 100,
					// doses {10, 50, 100}. Dose must be positive, or Log10 gives NaN or negative
					// infinity.
					double x = Math.Pow(10.0, 1.0 + Math.Floor(Math.Log10(Dose)));
					doses =  new double [] {x / 10.0, x / 2.0, x};
				}

				// check for new forms of collinearity
				var D2 = new List<double>(); // make array with addition
				
				// Each dose is also paired with every dose, itself included, so two units can be
				// combined. Example: {10, 50, 100} adds 20, 60, 110, 100, 150 and 200, and
				// Distinct drops the repeats.
				for (int j = 0; j < doses.Length; j ++)
				{
					D2.Add(doses[j]);

					for (int k = 0; k < doses.Length; k ++)
						D2.Add(doses[j] + doses[k]);
				}

				var units = D2.Distinct().OrderBy(unit => unit).ToArray();

				// create practical regimens for Tint
				var finTI = PTint(Tint, times);
				double fTint = finTI.Item1;
				double cTint = finTI.Item2;

				// create practical regimens for maintenance doses
				var finMD = PDose(Dose / Tint * fTint, units);
				double fDose1 = finMD.Item1;
				double fDose2 = finMD.Item2;

				var cinMD = PDose(Dose / Tint * cTint, units);
				double cDose1 = cinMD.Item1;
				double cDose2 = cinMD.Item2;

				// create practical regimens for loading doses
				double LDoseMin = units.Where(unit => unit <= Load).DefaultIfEmpty().Max();
			
				// what if all exceed Load, like for constant infusion?
				if (LDoseMin == 0)
					LDoseMin = cDose2;

				Practical = new Regimen[4];
				for (int sj = 0; sj < 4; sj ++)
					Practical[sj] = new Regimen(this); // only copy constructor allowed
				
				Practical[0].Tint = fTint; Practical[0].Dose = fDose1; 
				Practical[0].Load = Math.Max(LDoseMin, fDose1); Practical[0].Ndos = 1;
		
				Practical[1].Tint = fTint; Practical[1].Dose = fDose2;
				Practical[1].Load = Math.Max(LDoseMin, fDose2); Practical[1].Ndos = 1;
		
				Practical[2].Tint = cTint; Practical[2].Dose = cDose1;
				Practical[2].Load = Math.Max(LDoseMin, cDose1); Practical[2].Ndos = 1;
		
				Practical[3].Tint = cTint; Practical[3].Dose = cDose2;
				Practical[3].Load = Math.Max(LDoseMin, cDose2); Practical[3].Ndos = 1;

				foreach (Regimen p in Practical)
				{
					p.ForceDifferential = ForceDifferential;
					p.Alive = Alive;
					p.CalcNdos();
					p.CalcProf(ttop, tdal);
				}
			}
			catch (Exception exc)
			{
				Status = exc.Message;
				return false;
			}

			Status = "";
			return true;
		}

		// tint utility
		private Tuple<double, double> PTint(double tint, double [] times)
		{
			// The two neighbours bracket tint within times. A 0 from DefaultIfEmpty means no
			// neighbour on that side, so times must not hold 0 itself. Example: tint 10 gives 8
			// and 12.
			double first = times.Where(time => time <= tint).DefaultIfEmpty().Max();
			double catch_up = times.Where(time => time > tint).DefaultIfEmpty().Min();
			
			// only if all times are greater than tint
			if (first == 0.0)
				first = catch_up / 2.0;

			// use this when all times are smaller than tint
			if (catch_up == 0.0)
				catch_up = first * 2.0;

			return new Tuple<double, double>(first, catch_up);
		}

		// dose utility
		private Tuple<double, double> PDose(double dose, double [] units)
		{
			double first = units.Where(unit => unit <= dose).DefaultIfEmpty().Max();
			double catch_up = units.Where(unit => unit > dose).DefaultIfEmpty().Min();

			// only if all units are greater than dose
			if (first == 0.0)
			{
				// Falls back to the two smallest or the two largest units. This needs at least two
				// units, which any non-empty doses array gives once sums are added.
				first = units[0];
				catch_up = units[1];
			}

			// use this when all units are smaller than dose
			else if (catch_up == 0.0)
			{
				first = units[units.Length - 2];
				catch_up = units[units.Length - 1];
			}

			return new Tuple<double, double>(first, catch_up);
		}

		#endregion

		#region ----------

		public void UpdateInput()
		{
			Input.Events.Clear();

			// add regimen
			if (MTarget != EMTarget.Range)
			{
			    // If there is no loading dose, the first dose is a maintenance dose.
			    double ldose = (Load > 0.0) ? Load : Dose;
			
				if (Ndos > 0)
					Input.AddEvent(Denorm(ldose), 0.0, Tdur, Tint, 1, 0.0);

				if (Ndos > 1)
					Input.AddEvent(Denorm(Dose), Tint, Tdur, Tint, Ndos - 1, 0.0);
			}
			else // use infusion
			{
				if (Load > 0.0)
					Input.AddEvent(Denorm(Load), 0.0, 0.0, 0.0, 1, 0.0);

				Input.AddEvent(Denorm(Dose), 0.0, Tdur, 0.0, 1, 0.0);
			}
		}

		// store regimen in the parent model
		public void UpdateModel(bool regular=true, bool replace=true, double Tnul=0.0) 
		{
			// clear all events first
			if (replace)
			{
				// only clear input events
				foreach (var obj in SModel.Objects.Where(obj => obj.Value is TInput))
					obj.Value.Events.Clear();
			}

			// add regimen
			if (MTarget != EMTarget.Range)
			{
				if (regular || Events == null)
				{
					double ldose = (Load > 0.0) ? Load : Dose;
					
					if (Ndos > 0)
						SInput.AddEvent(Denorm(ldose), Tnul, Tdur, Tint, 1, 0.0);

					if (Ndos > 1)
						SInput.AddEvent(Denorm(Dose), Tnul + Tint, Tdur, Tint, Ndos - 1, 0.0);
				}
				else
				{
					foreach (var evt in Events)
					{
						// This shifts the stored events in place, so calling the method again adds
						// Tnul again.
						evt.Tnul += Tnul; // time shift
						SInput.AddEvent(evt.Eval, evt.Tnul, evt.Tdur, evt.Tint, evt.Nevt, 0.0);
					}
				}
			}
			else // infusion
			{
				if (Load > 0.0)
					SInput.AddEvent(Denorm(Load), Tnul, 0.0, 0.0, 1, 0.0);

				// The range infusion is written to the parent as one-hour steps at the hourly
				// rate, starting one second after Tnul, so it follows any loading bolus at Tnul.
				// Example: Tdur 10.4 gives (int)11.4 = 11 steps.
				SInput.AddEvent(Denorm(Dose) / Tdur, Tnul + 1.0 / 3600.0, 1.0, 1.0, (int) (Tdur + 1), 0.0);
			}
		}
		
		// for abortion, check if an alternative shorter 

		public bool CalcTins(ref double Tins)
		{
			SModel.ExpandEvents();
			SModel.ExpandObservations();

			// last input event
			TEvent evt  = SModel.Events.LastOrDefault();
			TObservation obs = SModel.Observations.LastOrDefault();
	
			if (Tins < 0.0) // try to find a suitable value
			{
				Tins = 0.0;

				if (evt != null)
				{
					Tins = evt.Tnul;

					// if no infusion, add empty window at the end
					if (evt.Type == EventType.IV_INJ_RATE ||
						evt.Type == EventType.MI_INJ_RATE)
					{
						// for regular bolus or regular infusions
						if (evt.Tint != evt.Tdur)
							Tins += -evt.Tdur;
					}
		
					if (evt.Tint > 0.0 && evt.Tint != evt.Tdur)
						Tins += evt.Tint;
					else if (User.Tint > 0.0 && MTarget != EMTarget.Range) 
					{
						// missing interval for infusions!!!! ...
						Tins += User.Tint;
					}
					else if (evt.Tint != evt.Tdur)
						Tins += 8.0; // minimum interval for one dose

					// if output time found before end time, increase by 1hr - to be removed from SimPars
					if (obs != null && obs.Tobs >= Tins)
						Tins = obs.Tobs + 1.0;
				}
				else if (obs != null)
				{
					Tins = obs.Tobs + 1.0;
				}
			}
			else
			{
				// check if last input is after the final time
				// check input events
				if 	(evt != null) 
				{
					if (evt.Type == EventType.IV_INJ ||
						evt.Type == EventType.MI_INJ)
					{
						// A bolus exactly at Tins counts as late. A rate event counts as late only
						// when it starts after Tins.
						if (evt != null && evt.Tnul >= Tins)
							return true;
					}

					if (evt.Type == EventType.IV_INJ_RATE ||
						evt.Type == EventType.MI_INJ_RATE)
					{
						if (evt != null && evt.Tnul > Tins)
							return true;
					}
				}

				// check output events
				if (obs != null && obs.Tobs >= Tins)
					return true;
			}

			return false;
		}

		// infusion control for TRange
		public double DoseInf(double tinf)
		{
			double ratio = Dose / Tdur;

			Tdur = tinf; // set new infusion interval
			Dose = ratio * tinf; // correct exposure

			return Dose;
		}

		protected bool HasElimination
		{
			get
			{
				// Tests a fresh copy so the working model's state and events stay untouched. A
				// 100-unit amount must drop within one time unit for elimination to count.
				var mod = TWorkModel.CreateFromXMLString(Model.GetXML(false));
		
				// search suitable compartment
				TCompartment comp = (TCompartment) mod.Objects.Values.FirstOrDefault(
					obj => obj is TCompartment && 
					      !(obj as TCompartment).IsPeripheral && 
						  obj.Name.EndsWith("01")) as TCompartment;
		
				if (comp == null)
					comp = mod.Objects.Values.FirstOrDefault(obj => obj is TCompartment) as TCompartment;

				if (comp == null)
					return false;

				// clear all events og previous object
				foreach (var obj in mod.Objects.Values)
					obj.Events.Clear();
				mod.ExpandEvents();

				// test amount
				comp.A.UnitValue = 100.0;

				mod.Simulator.Settings.Xend = 1.0;
				mod.Simulator.Settings.IntMethod = IntMethod.M4;
				mod.Simulator.Settings.Preset.UseProfile = false;
				mod.Simulator.Settings.Preset.DetectPeak = PeakDetect.Off;
				mod.Simulator.Settings.Preset.DetectLevel = LevelDetect.Off;

				mod.Simulator.Run(SimMode.Normal, false);
			
				// compartment empty
				return comp.A.UnitValue < 100.0;
			}
		}
		#endregion

		#region ---------- Poly/Regimen support
		
		public bool MakePoly()
		{
			if (MTarget == EMTarget.Range)
				return false;

			// convert all models into poly - no profiles - using general tools from library
			var covar = new List<TObject>();

			// test to see if it is a polyexp
			Poly = Sysatro.Dorvoza.ModObj.PolCnv.MakePolyExp(Model, covar, Input);

			if (ForceDifferential || Poly == null || !Poly.isValid)
				return false;

			// parameter
			Poly.LTarget = LTarget;
			Poly.MTarget = MTarget;

			// The poly works above baseline, so the min and max targets have Cb removed. The
			// average target is passed on as given.
			Poly.CminT = VTmin - Poly.Cb;
			Poly.CmaxT = VTmax - Poly.Cb;
			Poly.CaveT = VTave;
			Poly.TintT = FTint;

			Poly.LDose = Load;
			Poly.Dose  = Dose;
			Poly.Tnul  = Tnul;
			Poly.Tinf  = Tdur;
			Poly.Tint  = Tint;
			Poly.Ndos  = Ndos;

			// subsystem and conc/effic
			switch (MyVar.Object.Name.Last())
			{
			case '1': idx = 1; break;
			case '2': idx = 2; break;
			case '3': idx = 3; break;
			case '4': idx = 4; break;

			default:
				return false;
			}

			switch (MyVar.Name)
			{
			case "C": free = false; break;
			case "Cu": free = true; break;
			default:
				return false;
			}

			// check if object is in source model, or in the covariables object list
			bool ok = false;

			// Only a concentration on an object that the conversion also returned qualifies.
			// Anything else falls back to the iterative method.
			if (MyVar.Quantity == TQuantity.Conc)
			{		
				foreach (var obj in covar)
				{
					if (obj.Name == MyVar.Object.Name)
					{
						ok = true;
						break;
					}
				}
			}

			if (!ok)
				return false;

			// check route of administration
			if (Input is TInjection ||
					(Input is TInfusion && Tdur == 0.0))
				Poly.Roa = Poly.LRoa = ERoa.IV_BOL;
			else if (Input is TInfusion &&
				MTarget == EMTarget.Range)
			{
				// no poly yet for infusions
				Poly.Roa = ERoa.IV_CONT;
				Poly.LRoa = ERoa.IV_BOL;
			}
			else if (Input is TInfusion && Tdur > 0.0)
				Poly.Roa = Poly.LRoa = ERoa.IV_INF;
			else if (Input is TAbsorption ||
					 Input is TAbsorptionX ||
					 Input is TAbsorptionXP)
			{
				// only for Bolus, PRODRUG in future releases
				if (Tdur == 0.0)
					Poly.Roa = Poly.LRoa = ERoa.MI_BOL;
				else
					return false; // not in this version
			}
			else
				return false;

			// update MyVar object
			Poly.UpdateModel();

			return true;
		}
		
		// convert profile from poly exp to practical/reg format
		protected Profile CnvProfile(Sysatro.Dorvoza.PolExp.Profile polyProfile, double Cb = 0.0)
		{
			var profile = new Profile(this, 0.0, 0.5);

			profile.Vmin = polyProfile.Cmin + Cb;
			profile.Vmax = polyProfile.Cmax + Cb;
			profile.Vave = polyProfile.Cave + Cb;
			profile.Vdap = polyProfile.Cdap + Cb;
			profile.Vdal = polyProfile.Cdal + Cb;
			profile.Vtop = polyProfile.Ctop + Cb;

			profile.Tmin = polyProfile.Tmin;
			profile.Tmax = polyProfile.Tmax;
			profile.Tdal = polyProfile.Tdal;
			profile.Ttop = polyProfile.Ttop;

			profile.pSS  = polyProfile.pSS;

			return profile;
		}
		#endregion

		#region ---------- Internal

		protected LinearEquation LinEqu;

		protected void InitRegimen(bool isRate = false)
		{
			sw.Restart();

			Model.Reset(); // work with initial values -

			Input.Events.Clear(); // avoid trouble with monoperiodic dependencies

			// parameters
			Ndos = 1;
			Dose = 100.0;
			Tint = 24.0;
			Tnul = 0.0;
			
			Model.Simulator.Settings.Preset.UseProfile = false;

			// swap Vmin and Vmax if wrong order
			if (VTmin > VTmax)
				MathExt.Swap<double>(ref VTmin, ref VTmax);

			// correction for average
			if (VTave <= VTmin || VTave >= VTmax)
				VTave = (VTmin + VTmax) / 2;
				
			if (VTmin == VTmax)
				throw new TargetException();

			// enforce concentration Vmax as Vol * VTmax for
			// first estimate
			TCompartment C = Input.Ay.Object as TCompartment;

			// The first dose estimate is the target level times the volume, used only when the
			// input feeds the compartment whose concentration is tracked.
			if ((C != null) && 
				Input.Ay.Object == MyVar.Object &&
				MyVar.Quantity == TQuantity.Conc)
			{
				if (isRate)
					Dose = VTave * C.V.Value;
				else
					Dose = VTmax * C.V.Value;
			}

			Load = Dose;
		}

		protected void ExitRegimen()
		{
			CPUtime = sw.ElapsedMilliseconds;
		}

		protected bool RunSim(double Tend, bool restore=false)
		{
			Model.Simulator.Settings.Xend = Tend;
			Model.ExpandEvents();
			level = false;

			Model.Simulator.Run(SimMode.Normal, restore);
			return level;
		}

    	protected void PrepareModel(SimOutput simProc=null)
		{
			Model.Reset();
			Model.StoreState(false);
			Input.Events.Clear();
			Model.Simulator.ClearEvents(true);
	
			if (simProc != null)
				Model.Simulator.OutputEvent += simProc;
					
			Model.Simulator.Reset();		
		}
		
		protected void AttachIntegrator()
		{
			// add integrator suffix
			int j = 1; // 1-based by convention
			string name = "";

			do
			{
				name = "Integrator" + (j++).ToString("00");
			}
			while (Model.Objects.ContainsKey(name));
			
			// attach an integrator.
			integrator = new TIntegrator();
			Model.AddObject(name, integrator);
			integrator.Externals["M"].ExtName = MyVar.Name;
			integrator.EventObject = Input;

			Model.Link(MyVar.Object, integrator);
			Model.Build(false);
						
			MyAuc = integrator.Variables["AUC"];
			MyAve = integrator.Variables["AVE"];
		}

		protected void StoreIrregular()
		{
			Events.Clear();

			foreach (TEvent evt in Input.Events)
				Events.Add(new TEvent(evt));
		}
					
		protected void ReCalcLoadVmax()
		{
			// re-compute load
			PrepareModel(LoadSimOutput);
			cevt = Input.AddEvent(false, Load, 0.0, Tdur, Tint, 1);
			Input.AddEvent(false, Dose, Tint, Tdur, Tint, Ndos);

			double Load0 = 0;
			double Vmax0 = 0;
			double Vave0 = 0;

			// Secant step on the last two load/response pairs toward VTmax, with a proportional
			// step on the first pass or when the secant is not positive. The loop stops at
			// relative error Eps or after ITmax passes. Despite their names, Vmax0 and Vave0 hold
			// the previous load and response.
			for (int itr = 0; itr < ITmax; itr ++)
			{
				cevt.Eval = Load;
				RunSim(Ndos * Tint);

				Load0 = 0;

				// Load0 is set here but was sized from Vmax0, so the secant is skipped on the
				// first pass.
				if (Vmax0 != 0)
					Load0 = LinEqu.CalcParms(Vmax0, Vave0, Load, Vmax).X(VTmax);

				if (Load0 <= 0)
					Load0 = Load * VTmax / Vmax;
				
				Vmax0 = Load;
				Vave0 = Vmax;
				Load = Load0;

				if (Math.Abs(VTmax - Vmax) / VTmax < Eps)
					break;
			}
		}

		protected void ReCalcLoadVave()
		{
			PrepareModel(LoadSimOutput);
			cevt = Input.AddEvent(false, Load, 0.0, Tdur, Tint, 1);
			Input.AddEvent(false, Dose, Tint, Tdur, Tint, Ndos);

			double Load0 = 0;
			double Vmax0 = 0;
			double Vave0 = 0;

			for (int itr = 0; itr < ITmax; itr ++)
			{
				cevt.Eval = Load;
				RunSim(Ndos * Tint);

				Load0 = 0;

				// Same secant search as ReCalcLoadVmax, aimed at the average level VTave.
				if (Vmax0 != 0)
					Load0 = LinEqu.CalcParms(Vmax0, Vave0, Load, Vave).X(VTave);

				if (Load0 <= 0)
					Load0 = Load * VTave / Vave;
				
				Vmax0 = Load;
				Vave0 = Vave;
				Load = Load0;

				if (Math.Abs(VTave - Vave) / VTave < Eps)
					break;
			}
		}

		private void LoadSimOutput(long index, OutType outtype, ref bool abort)
		{
			if (index == 0) IsAlive();

			// Reset at the start of each run, since a simulation is repeated once per iteration.
			if (index == 0)
				Vmax = Vave = 0.0;

			if (MyVar.Value > Vmax)
				Vmax = MyVar.Value;
			
			// do not support Kinetics.AUC (Vauc in Profile)
			if (outtype == OutType.DATA && MyAve.Value > Vave)
				Vave = MyAve.Value;
		}

		// ----------

		private void ProfSimOutput(long index, OutType outtype, ref bool abort)
		{
			if (index == 0) IsAlive();

			if (index == 0)
			{
				Vmax = Vmin = Vave = Vtop = Vdal = Idos = 0;
				
				// Event times are compared with Model.Sys.Time after discretising, since double
				// times would not match exactly.
				Ttop  = TimeUtils.DiscreteTime(ProfileN.Ttop);
				Tdal  = TimeUtils.DiscreteTime(ProfileN.Tdal + Tint);

				// for really low values of fdmax, do not detect off-target levels
				// better check if it jumps too much
				Vtop  = VTmax;
				Vdal  = VTmin;
			}

			if (Ttop == Model.Sys.Time)
				Vtop = MyVar.Value;
			
			if (Tdal == Model.Sys.Time)
			{
				// Vdap keeps the trough before the latest one, for the single-dose case.
				Vdap = Vdal;
				Vdal = MyVar.Value;
			}

			switch (outtype)
			{
			case OutType.TVAR_MIN:
				Vmin = MyVar.Value;
				// The minimum time is made relative to the current dosing interval.
				Tmin = Model.Sys.Tsim.Value - (Idos - 1) * Tint;
				break;

			case OutType.DATA:
				// min moved to var data, see TVAR_MIN
				
				ProfileS.Vave = Vave;
				Vave = MyAve.Value;

				if (Vmin > MyVar.Value || Vmin == 0.0)
				{
					Vmin = MyVar.Value;
					Tmin = Tint;
				}

				if (Vmax < MyVar.Value || Vmax == 0.0)
				{
					Vmax = MyVar.Value;
					Tmax = Tint;
				}

				// if line of action exists, use profile at end of line,
				// otherwise use observed data
				if (Idos > 0)
				{
					// After Ndos doses the state is recorded as the normal profile.
					if (Idos == Ndos)
					{
						// avd can be 1% different with prof at SS, does not reveal anything
						ProfileN.Tmax = Tmax;
						ProfileN.Tmin = Tmin;
						ProfileN.Vmax = Vmax;
						ProfileN.Vmin = Vmin;
						ProfileN.Vave = Vave;
						ProfileN.Vtop = Vtop;
						ProfileN.Vdal = Vdal;
						ProfileN.Vdap = Vdap;
					}
					else if (Idos >= Ndos)
					{ 
						// individual regimens will be MUCH longer!
						if (Math.Abs(Vave - ProfileS.Vave) / Vave < Eps || Idos == Nmax - 1)
						{
							// avd can be 0.n% different with smoother profile
							ProfileS.Tmax = Tmax;
							ProfileS.Tmin = Tmin;
							ProfileS.Vmax = Vmax;
							ProfileS.Vmin = Vmin;
							ProfileS.Vave = Vave;
							ProfileS.Vtop = Vtop;
							ProfileS.Vdal = Vdal;
							ProfileS.Vdap = Vdap;
							ProfileS.pSS = 100.0;

							ProfileN.pSS = (ProfileN.Vmin / ProfileS.Vmin) * 100.0;

							abort = true;
						}
					}

					// Moves the sampling points into the next interval.
					Ttop  = TimeUtils.DiscreteTime(Idos * Tint + ProfileN.Ttop);
					Tdal  = TimeUtils.DiscreteTime((Idos + 1) * Tint + ProfileN.Tdal);
				}
				break;

			case OutType.INTV_STOP:
				Vmax = MyVar.Value; // take default value
				Tmax = 0.0;
				Vmin = 0.0;
				Tmin = 0.0;

				Idos ++;
				break;

			case OutType.SS:
			case OutType.FINISH: // even after a failure, work with the worst case value
			if (Vmax < MyVar.Value || Vmax == 0.0)
			{
				Vmax = MyVar.Value;
				Tmax = Model.Sys.Tsim.Value - (Idos - 1) * Tint;
			}
			break;
			}
		}

		// counts doses until the minimum level is close to steady state
		private void NdosSimOutput(long index, OutType outtype, ref bool abort)
		{
			if (index == 0) IsAlive();

			if (index == 0)
				Vmin = Idos = 0;

			switch (outtype)
			{
			case OutType.DATA:
				Vmin = MyVar.Value;

				// Stops once the trough is within (100 - pSS)% of the steady-state trough.
				// Example: pSS 99 allows a 1% gap. Idos then holds the dose count used as Ndos.
				// ProfileS.Vmin must be set and nonzero.
				if (Idos > 1 && Tlag == 0.0 &&
					Math.Abs(Vmin - ProfileS.Vmin) / ProfileS.Vmin < (100.0 - pSS) / 100.0)
					abort = true;
				break;

			case OutType.INTV_STOP:
				Idos ++;
				break;

			case OutType.TVAR_MIN:
				Vmin = MyVar.Value;

				if (Idos > 2 &&
					Math.Abs(Vmin - ProfileS.Vmin) / ProfileS.Vmin < (100.0 - pSS) / 100.0)
					abort = true;
				break;
			}
		}
		#endregion

		#region ---------- Variables

		// polyexp misc
		protected bool level = false;
		protected TEvent cevt, pevt;

		// timeout
		private Stopwatch sw = new Stopwatch();
		private const double fp = 0.0001; // relative parameter step for sensitivities

		// profile construction ---------------
		protected int  Idos; // counts # of administered doses
		protected double Tmax, Tmin;
		public double Tlag; // lag time of profile
		protected double Vmin, Vmax, Vave, Verr;
		
		protected double Vtop, Vdal, Vdap;
		protected long Ttop, Tdal;

		protected TIntegrator integrator;
		#endregion
	}
}
