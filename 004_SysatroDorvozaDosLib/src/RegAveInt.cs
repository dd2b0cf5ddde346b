using System;
using Sysatro.Dorvoza.PolExp;

using Sysatro.Dorvoza.ModSim;
using Sysatro.Dorvoza.ModLib;
using Sysatro.Dorvoza.ModObj;
using Sysatro.Dorvoza.ModWrk;

namespace Sysatro.Dorvoza.DosLib
{
	/// <summary>
	/// A dosing regimen for reaching a intermittent target volume
	/// </summary>
	/// <remarks>This regimen can do bolus and infusions</remarks>
	/// <metadata>
	///   <key name="id" value="dos28"/>
	///   <key name="type" value="RegAveInt"/>
	///   <key name="description" value="Interval and dosage for an intermittent regimen for reaching a target volume"/>
	///   <key name="bolus" value="true"/>
	///   <key name="infusion" value="true"/>
	///   <key name="regoutput" type="list">
	///     <item value="DoseEvent"/>
	///     <item value="FirstLoadDoseEvent"/>
	///     <item value="LoadDoseEvent"/>
	///   </key>
	///   <key name="regtarget" value="VariableTarget" />
	///   <key name="routetarget" type="list">
	///     <item value="BolusTarget"/>
	///     <item value="InfusionTarget"/>
	///   </key>
	/// </metadata>
	public class RegAveInt:Regimen
	{
		#region Class constructors
		public RegAveInt(TWorkModel model,TInput input,TVariable myvar)
			:base(model,input,myvar)
		{
			Init();
		}
		
		public RegAveInt(Regimen reg):base(reg)
		{
			Init();
		}
		#endregion
		
		#region calculations
		
		void Init()
		{
			MTarget=EMTarget.Intermittent;
			STarget=EMTarget.Intermittent;
		}
		
		/// <summary>
		/// Order matters: the load dose reads the first event left by the dose search, and the dose
		/// count uses both Load and Dose.
		/// </summary>
		public override bool CalcReg()
		{
			InitRegimen(false);
			CalcDoseTint();
			StoreIrregular();
			CalcLoad();
			CalcNdos();
			// A positive Verr is set only for the LastPeak load target when the peak average
			// overshoots the target, so only then is the load recalculated and the doses
			// recounted.
			if(Verr>0)
			{
				ReCalcLoadVave();
				CalcNdos();
			}
			ExitRegimen();
			return true;
		}
		
		void CalcDoseTint()
		{
			double L;

			PrepareModel(new SimOutput(DoseSimOutput));

			Tint=FTint;	
			// Each pass adds one dosing interval on top of the stored state; the loop stops early
			// once the dose changes by less than Eps relative to the previous interval's dose.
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

				// save for next interval
				cevt.Nevt=1;

				// Check if sequential dosing has converged well enough
				bool conv=false;
				if(pevt != null)
				{
					// Relative change of the dose between consecutive intervals, e.g. 95 after 100
					// gives 0.0526.
					L=Math.Abs((pevt.Eval-cevt.Eval)/cevt.Eval);
					if(L < Eps) conv=true;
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
				// Two intervals are simulated so the averaging output can report on the interval
				// that follows this dose.
				RunSim(Tnul+2*Tint,true);

				// take best solution 
				if(Math.Abs(VTave-Vave)/VTave < Math.Abs(VTave-Vbst)/VTave)
				{
					Dbst=Dose;
					Vbst=Vave;
				}
				
				// calculate new dose
				Ddif=0;
				// The secant step through the last two dose/average pairs is used only from the
				// second pass on; a non-positive result falls back to proportional scaling, e.g.
				// dose 10 giving an average of 4 for a target of 5 becomes 12.5.
				if(Dlast != 0) Ddif=LinEqu.CalcParms(Dlast,Vlast,Dose,Vave).X(VTave);
				if(Ddif <= 0) Ddif=Dose*VTave/Vave;
				if(double.IsInfinity(Ddif)) Ddif=Dose;
				
				Dlast=Dose;
				Vlast=Vave;
				Dose=Ddif;
			
				// Check if calculated volume is near target, or if
				// calculated dose is equal to past dose

				if(Math.Abs(VTave-Vave)/VTave < Eps ||
					Math.Abs(cevt.Eval-Dose)/Dose < Eps) break;					
			}

			// we didn't converge, use the dosage with the best volume error
			if(Dose != Dbst) 
			{
				// The model is rerun with the best dose so that the state and averages match the
				// dose that is returned.
				Dose=Dbst;
				cevt.Eval=Dose;
				RunSim(Tnul+2*Tint,true);
			}
			
			// return dose
			return Dose;
			
		}
		private double CalcLoad()
		{	
			Load=Input.Events[0].Eval;
			return Load;
		}
		public override int CalcNdos()
		{
			PrepareModel(new SimOutput(NdosSimOutput));
			// The first dose is the load and is followed by Nmax-1 maintenance doses, one interval
			// apart.
			Input.AddEvent(false,Load,0,Tdur,Tint,1,0);
			Input.AddEvent(false,Dose,Tint,Tdur,Tint,Nmax-1,0);		
			RunSim(Nmax*Tint,false);
			// Idos counts the doses given before the output callback stopped the run at the pSS
			// tolerance.
			Ndos=Idos;
			if(LTarget==ELTarget.LastPeak && Math.Abs(VTave-Vtop)/VTave > Eps) Verr=(Vtop-VTave);
			
			ProfileN.Vmin=Vmin;
			ProfileN.Vmax=Vmax;
			ProfileN.Vave=Vave;
			ProfileN.pSS=Vave/VTave*100;
			ProfileS.Vmin=0;
			ProfileS.Vmax=0;
			ProfileS.Vave=VTave;
			ProfileS.pSS=100.0;					
			return Ndos;
		}
		
		void DoseSimOutput(long index,OutType outtype,ref bool abort)
		{
			if(index==0) IsAlive();
			// Resets at the first output of each run, because the fields are shared between runs.
			if(index==0) Vmin=Vmax=Idos=0;
			if(MyVar.Value > Vmax) Vmax=MyVar.Value;
			Vmin=MyVar.Value;
			switch(outtype)
			{
				case OutType.Average:
					Vave=MyAve.Value;
					// Stops after the first dose's average when there is no lag time; with a lag,
					// the run continues to the second average.
					if(Idos==1 && Tlag==0)abort=true;
					break;
				case OutType.Dose:
					Idos++;
					break;
				case OutType.Average2:
					if(Idos==2) abort=true;
					break;
			}
		}
		
		void NdosSimOutput(long index,OutType outtype,ref bool abort)
		{
			if(index == 0) IsAlive();
			if(index == 0) Vmin=Vmax=Vave=Vtop=Idos=0;
			if(MyVar.Value > Vmax) Vmax=MyVar.Value;
			switch(outtype)
			{
				case OutType.Average:
					Vmin=MyVar.Value;
					Vave=MyAve.Value;
					if(Vave>Vtop)Vtop=Vave;
					// Stops once the interval average after the first dose is within (100-pSS)%,
					// e.g. pSS 95 allows a 5% error.
					if((Idos>1) && (Math.Abs(MyAve.Value-VTave)/VTave) < (100-pSS)/100) abort=true;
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
