using System;
using Sysatro.Dorvoza.PolExp;

using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;

namespace Sysatro.Dorvoza.DosLib
{
	/// <summary>
	/// A dosing regimen for reaching a target peak with an intermittent regimen
	/// </summary>
	/// <metadata>
	///   <key name="id" value="dos21"/>
	///   <key name="type" value="RegAveMax"/>
	///   <key name="description" value="Interval and dosage for an intermittent regimen for reaching a target peak"/>
	///   <key name="bolus" value="true"/>
	///   <key name="infusion" value="true"/>
	///   <key name="regoutput" type="list">
	///     <item value="DoseEvent"/>
	///     <item value="FirstLoadDoseEvent"/>
	///     <item value="LoadDoseEvent"/>
	///   </key>
	///   <key name="regtarget" type="list">
	///     <item value="PeakTarget"/>
	///     <item value="VariableTarget" />
	///   </key>
	///   <key name="routetarget" type="list">
	///     <item value="BolusTarget"/>
	///     <item value="InfusionTarget"/>
	///   </key>
	/// </metadata>
	public class RegAveMax:Regimen
	{
		#region Class constructors
		public RegAveMax(TWorkModel model,TInput input,TVariable myvar)
			:base(model,input,myvar)
		{
			Init();
		}
		
		public RegAveMax(Regimen reg):base(reg)
		{
			Init();
		}
		#endregion
		
		#region calculations
			
		void Init()
		{
			MTarget=EMTarget.Peak;
			STarget=EMTarget.Peak;

			// Level detection is off by default and is switched on only inside CalcTint.
			Model.Simulator.Settings.Preset.DetectLevel=LevelDetect.Off;
			Model.Sys.LevelVariable=MyAve;

		}

		public override bool CalcReg()
		{
			InitRegimen(false);
			// Tmax comes from a single trial dose and can double the starting interval before the
			// dose and interval search.
			CalcTmax();
			CalcDoseTint();
			StoreIrregular();
			CalcLoad();
			CalcNdos();
			if(Verr > 0)
			{
				ReCalcLoadVmax();
				CalcNdos();
			}
			ExitRegimen();
			return true;
		}
			
		double CalcTmax()
		{	
			PrepareModel(new SimOutput(TmaxSimOutput));

			Input.AddEvent(false,Dose,0,Tdur,0,1,0);
			RunSim(TintMax,false);

			// If the peak comes later than the current interval, the interval is set to twice the
			// time of the peak.
			if(Tmax>Tint) Tint=2*Tmax;
			return Tmax;
		}
			
		void CalcDoseTint()
		{
			int N=0;
			double Tlast=0,Omega;
			double L;
			PrepareModel(new SimOutput(DoseSimOutput));			

			for(Ndos=1;Ndos<=Nmax;Ndos++)
			{
				// save current model state
				Model.StoreState(true);
				
				// store current time
				Tnul=Model.Sys.Tsim.Value;
			
				// store previous event
				pevt=cevt;
				
				// create new event
				cevt=Input.AddEvent(false,Dose,Tnul,Tdur,Tint,2,0);
				
				// Calculate dosage
				CalcDose();

				// Calculate new interval
				CalcTint();

				// save for next interval
				cevt.Nevt=1;

				// Check if sequential dosing has converged well enough
				// and start osciallating around limits
				bool conv=false;
				if(pevt != null)
				{
					Omega=Tlast;
					Tlast=cevt.Tint-pevt.Tint;
					L=Math.Abs((pevt.Eval-cevt.Eval)/cevt.Eval);
					double LL=Math.Abs((pevt.Tint-cevt.Tint)/cevt.Tint);
					if(L < Eps && LL < Eps) conv=true;
					// Counts consecutive sign flips in the interval change; Omax flips in a row
					// are treated as convergence because the search then just oscillates.
					if(Tlast*Omega < 0) N++; else N=0;
					if(N>=Omax) conv=true;
				}			

				if(conv) break;

				// re-run model
				RunSim(Tnul+Tint,true);
			}
			Rate=Dose/Tint;
			// If the loop runs to the end, Ndos is Nmax+1, so it is clamped back to Nmax.
			Ndos=Math.Min(Ndos,Nmax);
		}
			
		double CalcDose()
		{
			double Dlast=0,Vlast=0,Ddif;
			double Dbst=0,Vbst=0;

			for(int It=0;It<ITmax;It++)
			{
				cevt.Eval=Dose;
				RunSim(Tnul+2*Tint,true);

				// take best solution 
				if(Math.Abs(VTmax-Vmax)/VTmax < Math.Abs(VTmax-Vbst)/VTmax)
				{
					Dbst=Dose;
					Vbst=Vmax;
				}
				
				// calculate new dose
				Ddif=0;
				if(Dlast != 0) Ddif=LinEqu.CalcParms(Dlast,Vlast,Dose,Vmax).X(VTmax);
				if(Ddif <= 0) Ddif=Dose*VTmax/Vmax;
				if(double.IsInfinity(Ddif)) Ddif=Dose;
				
				Dlast=Dose;
				Vlast=Vmax;
				Dose=Ddif;
			
				// Check if calculated volume is near target, or if
				// calculated dose is equal to past dose
				if(Math.Abs(VTmax-Vmax)/VTmax < Eps ||
					Math.Abs(cevt.Eval-Dose)/Dose < Eps) break;					
			}

			// we didn't converge, use the dosage with the best volume error
			if(Dose != Dbst) 
			{
				Dose=Dbst;
				cevt.Eval=Dose;
				RunSim(Tnul+2*Tint,true);
			}
			
			// return dose
			return Dose;
			
		}

		double CalcTint()
		{
			double Tbst;

			MyAve.Level=VTave;
			Model.Simulator.Settings.Preset.DetectLevel=LevelDetect.First;

			Tbst=Tint;
			double Vpst=Vave;
			double Tdif=Tint;
			double Vdif=Vave;

			// The starting interval is 10% longer, so the first secant step has two distinct
			// points.
			Tint=1.1*Tdif;
			
			// vary tint until Vtook=Vtarget 
			for(int It=0;It<ITmax;It++)
			{
				cevt.Tint=Tint;		
				// A true result from RunSim is taken as the level being reached, and the elapsed
				// time since the event start becomes the interval.
				if(RunSim(Tnul+2*Tint,true))
				{
					Tbst=Model.Sys.Tsim.Value-cevt.Tnul;
					break;
				}

				if(Math.Abs(VTave-Vave)/VTave < Math.Abs(VTave-Vpst)/VTave)
				{
					Tbst=Tint;
					Vpst=Vave;
				}
				
				// The secant step is taken on log(average) against the interval, then on the
				// linear average, then by proportional scaling, each used only when the previous
				// one gives a non-positive interval.
				double Tnew=LinEqu.CalcParms(Tdif,Math.Log(Vdif),Tint,Math.Log(Vave)).X(Math.Log(VTave));
				if(Tnew <= 0)
				{
					Tnew=LinEqu.CalcParms(Tdif,Vdif,Tint,Vave).X(VTave);
					if(Tnew <= 0) Tnew=Tint*Vave/VTave;
				}
				if(double.IsInfinity(Tnew)) Tnew=Tint;
				// For an infusion, the interval must exceed the infusion duration.
				if((Input is TInfusion) && Tnew < Tdur) Tnew=1.01*Tdur; // can't be less than duration

				Tdif=Tint;
				Vdif=Vave;
				Tint=Tnew;
				
				if(Math.Abs(VTave-Vave)/VTave < Eps || 
					Math.Abs(cevt.Tint-Tint)/Tint < Eps) break;					
			}
			// The best interval found replaces the last trial, and level detection is reset to off
			// for later runs.
			Tint=Tbst;
			cevt.Tint=Tint;
			Model.Simulator.Settings.Preset.DetectLevel=LevelDetect.Off;
			return Tint;
		}

		double CalcLoad()
		{
			double Dbst,Dlast;
			double Vlast,Vbst;
			double Ddif;

			double D=Input.Events[0].Eval;			
			double L=D;

			PrepareModel(new SimOutput(DoseSimOutput));
			// The load search uses the load followed by one maintenance dose one interval later,
			// and varies only the first event.
			cevt=Input.AddEvent(false,L,0,Tdur,Tint,1,0);
			Input.AddEvent(false,Dose,Tint,Tdur,Tint,1,0);		
		
			Dbst=0;
			Vbst=0;
			Dlast=0;
			Vlast=0;
			Ddif=0;
			
			for(int It=0;It<ITmax;It++)
			{
				cevt.Eval=L;
				RunSim(2*Tint,false);

				// take best solution 
				if(Math.Abs(VTave-Vave)/VTave < Math.Abs(VTave-Vbst)/VTave)
				{
					Dbst=L;
					Vbst=Vave;
				}
				
				// calculate new dose
				Ddif=0;
				if(Dlast != 0) Ddif=LinEqu.CalcParms(Dlast,Vlast,L,Vave).X(VTave);
				if(Ddif <= 0) Ddif=L*VTave/Vave;
				
				Dlast=L;
				Vlast=Vave;
				L=Ddif;
			
				// Check if calculated volume is near target, or if
				// calculated dose is equal to past dose
				if(Math.Abs(VTave-Vave)/VTave < Eps ||
					Math.Abs(cevt.Eval-L)/L < Eps) break;					
			}

			// use the dosage with the best volume error
			L=Dbst;	
			// Fixed keeps the first dose, StableMax takes the search result, RateGuided uses the
			// maintenance dose, and any other target takes the smaller of the first dose and the
			// search result.
			switch(LTarget)
			{
				case ELTarget.Fixed:
					Load=D;break;
				case ELTarget.StableMax:
					Load=L;break;
				case ELTarget.RateGuided:
					Load=Dose;break;
				default:
					Load=Math.Min(L,D);break;
			}
			return Load;
		}
		public override int CalcNdos()
		{
			PrepareModel(new SimOutput(NdosSimOutput));
			Input.AddEvent(false,Load,0,Tdur,Tint,1,0);
			Input.AddEvent(false,Dose,Tint,Tdur,Tint,Nmax-1,0);		

			RunSim(Nmax*Tint,false);
			Ndos=Idos;
			if(LTarget==ELTarget.LastPeak && Math.Abs(VTmax-Vtop)/VTmax > Eps) Verr=(Vtop-VTmax);
						
			ProfileN.Vmin=Vmin;
			ProfileN.Vmax=Vmax;
			ProfileN.Vave=Vave;
			// The profile percentage for this regimen is based on the peak, not on the average.
			ProfileN.pSS=Vmax/VTmax*100;
			ProfileS.Vmin=0;
			ProfileS.Vmax=VTmax;
			ProfileS.Vave=VTave;
			ProfileS.pSS=100.0;		
			return Ndos;
		}
		
		void DoseSimOutput(long index,OutType outtype,ref bool abort)
		{
			if(index == 0) IsAlive();
			if(index == 0) Vave=Vmax=Idos=0;
			if(MyVar.Value > Vmax) Vmax=MyVar.Value;
			switch(outtype)
			{
				case OutType.Average:
					Vave=MyAve.Value;
					if(Idos==1) abort=true;
					break;
				case OutType.Dose:
					Idos++;
					break;
				case OutType.LevelMax:
					abort=true;
					level=true;
					break;
			}
		}
		
		void TmaxSimOutput(long index,OutType outtype,ref bool abort)
		{
			if(index == 0) IsAlive();
			if(index == 0) Tmax=0;
			switch(outtype)
			{
				case OutType.Dose:
					// Stops when a dose arrives while the variable is already above zero, so Tmax
					// stays at 0 when no peak was seen first.
					if(MyVar.Value > 0) abort=true;
					break;
				case OutType.Peak:
				case OutType.Tmax:
					Tmax=Model.Sys.Tsim.Value;
					abort=true;
					break;
			}
		}
		void NdosSimOutput(long index,OutType outtype,ref bool abort)
		{
			if(index == 0) IsAlive();
			if(index == 0) Vmax=Vtop=Vave=Idos=0;
			if(MyVar.Value > Vmax) Vmax=MyVar.Value;
			if(MyVar.Value > Vtop) Vtop=MyVar.Value;
			switch(outtype)
			{
				case OutType.Average:
					Vmin=MyVar.Value;
					Vave=MyAve.Value;
					// Stops once the interval peak after the first dose is within (100-pSS)% of
					// the peak target; otherwise Vmax is reset for the next interval.
					if(Idos>1 && Math.Abs(Vmax-VTmax)/VTmax < (100-pSS)/100) abort=true;
					if(!abort) Vmax=0;
					break;
				case OutType.Dose:
					Idos++;
					break;
				case OutType.Average2:
					Vmin=MyVar.Value;
					break;
			}
		}
			
		#endregion
	}
}
