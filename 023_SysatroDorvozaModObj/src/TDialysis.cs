namespace Sysatro.Dorvoza.ModObj
{
	using Sysatro.Dorvoza.ModLib;
	/// <summary>
	/// Dialysis elimination output base class. You cannot create TDialysis objects.
	/// </summary>
	[Description("Dialysis elimination output base class. You cannot create TDialysis objects."),NoInstance]
	public class TDialysis:TOutput
	{
		/// <summary>
		/// evtVis moves OnOff between OnOff1 and OnOff2 so the dialysis state shows as a toggling
		/// level.
		/// </summary>
		private EvtVis evtVis;
		/// <summary>
		/// On event state toggle.
		/// </summary>
		[Description("On event state toggle.")] public TVariable OnOff = new TVariable(TQuantity.None.DefUnit, 0.05, true);
		/// <summary>
		/// On event state toggle value 1.
		/// </summary>
		[Description("On event state toggle value 1.")] public TConstant OnOff1 = new TConstant(TQuantity.None.DefUnit, 0.05, false);
		/// <summary>
		/// On event state toggle value 2.
		/// </summary>
		[Description("On event state toggle value 2.")] public TConstant OnOff2 = new TConstant(TQuantity.None.DefUnit, 0.95, false);
		/// <summary>
		/// Start time.
		/// </summary>
		[Description("Start time.")] public TEvtConstant Tnul = new TEvtConstant(TQuantity.Time.DefUnit, 0, EvtConstantType.Phase);
		/// <summary>
		/// Dialysis duration.
		/// </summary>
		[Description("Dialysis duration.")] public TEvtConstant Tdur = new TEvtConstant(TQuantity.Time.DefUnit, 1, EvtConstantType.Duration);
		/// <summary>
		/// Dialysis interval.
		/// </summary>
		[Description("Dialysis interval.")] public TEvtConstant Tint = new TEvtConstant(TQuantity.Time.DefUnit, 24, EvtConstantType.Interval);
		/// <summary>
		/// Number of dialyses.
		/// </summary>
		[Description("Number of dialyses.")] public TEvtConstant Nevt = new TEvtConstant(TQuantity.None.DefUnit, 1, EvtConstantType.Event);
		/// <summary>
		/// Default duration.
		/// </summary>
		[Description("Default duration.")] public TConstant Tdef = new TConstant(TQuantity.Time.DefUnit, 4, false);
		public TDialysis()
		{
			evtVis = new EvtVis(OnOff, OnOff1, OnOff2);
		}
		/// <summary>
		/// The state toggles on every event before the event fields are applied.
		/// </summary>
		public override void SetEvent(TEvent evt, bool stdUnit = true)
		{
			evtVis.ToggleState(evt);
			// A zero duration is replaced by Tdef (4 time units by default). The event object
			// itself is changed, so callers see the substituted duration.
			if(evt.Tdur == 0)
			{
				evt.Tdur = Tdef.Value;
			}
			Tnul.SetValue(evt.Tnul, stdUnit);
			Tdur.SetValue(evt.Tdur, stdUnit);
			Tint.SetValue(evt.Tint, stdUnit);
			Nevt.SetValue(evt.Nevt, stdUnit);
		}
		public override void GetEvent(TEvent evt, bool stdUnit = true)
		{
			evt.Tnul = Tnul.GetValue(stdUnit);
			evt.Tdur = Tdur.GetValue(stdUnit);
			evt.Tint = Tint.GetValue(stdUnit);
			// Nevt is kept as a double constant, so it is truncated to an int here.
			evt.Nevt = (int)Nevt.GetValue(stdUnit);
		}
		public override void Reset()
		{
			evtVis.Reset();
		}
		/// <summary>
		/// The base dialysis contributes no interaction rate to other objects.
		/// </summary>
		public override double Rate(TObject obj)
		{
			return 0;
		}
	}
}
