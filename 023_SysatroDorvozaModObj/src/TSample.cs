/*
 * Samples a monitored variable M at set times after dosing-type events and tracks its minimum and
 * maximum with their times. TSample builds Vobs observations from every negative or positive model
 * event in PreSim. Its Output handler, driven by OutType stages, then records Max, Min and samples
 * as the simulation reaches each observation. TSampleFast works through event callbacks instead.
 * It keeps a running min/max in CalcNorm, publishes it at each pre-event, and takes one sample per
 * trigger once the Tin clock reaches the computed offset.
 */
using System;
using System.Linq;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    [Description("Tool class for sampling a monitored variable.")]
    public class TSample : TTool
    {
        /// <summary>
        /// One-based ID of the next observation to sample; GetObs advances it after each sample.
        /// </summary>
        private int iobs;
        private TObservation nobs;
        /// <summary>
        /// Flags set by GetMin/GetMax; true means the value came from an RK1 or CalcDiff/PostEvent
        /// stage, so Normalize and CalcNorm stop overwriting it.
        /// </summary>
        private bool min;
        private bool max;

        [Description("Sample value.")]
        public TVariable Vobs = new TVariable(TQuantity.None.DefUnit, 0, true);
        [Description("Event value.")]
        public TVariable Vevt = new TVariable(TQuantity.None.DefUnit, 0, true);

        [Description("Minimum value.")]
        public TVariable Min = new TVariable(TQuantity.None.DefUnit, 0, true);
        [Description("Maximum value.")]
        public TVariable Max = new TVariable(TQuantity.None.DefUnit, 0, true);

        [Description("Sample time.")]
        public TConstant Tobs = new TConstant(TQuantity.Time.DefUnit, 0, false);
        [Description("Time of minimum.")]
        public TVariable Tmin = new TVariable(TQuantity.Time.DefUnit, 0, true);
        [Description("Time of maximum.")]
        public TVariable Tmax = new TVariable(TQuantity.Time.DefUnit, 0, true);

        public override void Connect()
        {
            base.Connect();
            
            if (M != null && M.Unit != null)
            {
                Vobs.Unit = new TUnit(M.Unit);
                Vevt.Unit = new TUnit(M.Unit);
                Min.Unit = new TUnit(M.Unit);
                Max.Unit = new TUnit(M.Unit);
            }
        }

        /// <summary>
        /// Observations are built only when none for Vobs exist yet, so a model that already holds
        /// them is left unchanged.
        /// </summary>
        public override void PreSim()
        {
            min = max = false;
            iobs = 1;

            // harvest observations from model events

            if (!Model.Observations.Any(obs => obs.Variable == Vobs))
            {
                iobs = 1;
                // The last qualifying event always uses the full Tobs offset, while earlier ones
                // may be clipped below.
                var lastevt = Model.Events.LastOrDefault(evt => evt.Type == EventType.Negative || evt.Type == EventType.Positive);

                foreach (var evt in Model.Events)
                    if (evt.Type == EventType.Negative || evt.Type == EventType.Positive)
                    {
                        var tobs = Tobs.Value;
                        // For a non-last event, an offset longer than its interval is replaced by
                        // 0: with Tint 24 and Tobs 30, earlier events are sampled at Tnul and the
                        // last at Tnul + 30.
                        if (evt != lastevt && Tobs.Value > evt.Tint)
                            tobs = 0;
                        Model.Observations.Add(new TObservation(Vobs) { ID = iobs++, Tobs = evt.Tnul + tobs });
                    }

                // IDs follow event order. The list is sorted with TObservation's own ordering, and
                // iobs is reset so sampling starts from ID 1.
                Model.Observations.Sort();
                iobs = 1;
            }
        }

        public override void Output(OutType outtype)
        {
            switch (outtype)
            {
                case OutType.CalcDiff:
                case OutType.PostEvent:
                    GetMax(true);
                    break;
                case OutType.RK1:
                    GetMin(true);
                    break;
                case OutType.CalcNorm:
                    if (!max)
                        GetMax(false);
                    break;
                case OutType.Normalize:
                    if (!min)
                        GetMin(false);
                    // Finds the observation whose ID matches the running counter; a sample is
                    // taken only when its time equals the current system time.
                    nobs = Model.Observations.Where(xobs => xobs.ID == iobs && xobs.Variable == Vobs).FirstOrDefault();
                    // Once every observation with this Vobs has been consumed, the lookup yields
                    // null and no further sample is taken.
                    if (nobs != null && nobs.Time == Sys.Time)
                        GetObs();
                    // Vevt follows M at every Normalize stage, whether or not a sample was taken.
                    Vevt.Value = M.Value;
                    break;
                case OutType.PreEvent:
                    // At a pre-event stage, samples if the model's current observation falls at
                    // the same time as the pending one.
                    if (nobs != null && Model.Observations[Model.ObservationIndex].Time == nobs.Time)
                        GetObs();
                    break;
            }
        }

        private void GetMax(bool max)
        {
            this.max = max;
            Max.Value = M.Value;
            // Tmax is measured from the execution time of the most recently executed event,
            // EventIndex - 1.
            Tmax.Value = Sys.Tsim.Value - Model.Events[Model.EventIndex - 1].Texe;
        }

        private void GetMin(bool min)
        {
            this.min = min;
            Min.Value = M.Value;
            // Tmin uses the event at EventIndex - 1 when the flag is true and the one at
            // EventIndex when it is false.
            Tmin.Value = Sys.Tsim.Value - Model.Events[Model.EventIndex - (min ? 1 : 0)].Texe;
        }

        private void GetObs()
        {
            Vobs.Value = M.Value;
            // Advancing the ID makes the next Normalize lookup target the following observation;
            // once IDs run out the lookup yields null.
            iobs++;
        }
    }

    [Description("Tool class for sampling a monitored variable.")]
    public class TSampleFast : TToolEvents
    {
        /// <summary>
        /// Sampling offset for the current trigger, computed in Event from Tobs and the event
        /// interval.
        /// </summary>
        double tobs;
        /// <summary>
        /// Running extremes and their Tin times for the current interval; Event publishes them to
        /// Min/Max at each pre-event.
        /// </summary>
        double min;
        double max;
        double tmin;
        double tmax;

        [Description("Sample value.")]
        public TVariable Vobs = new TVariable(TQuantity.None.DefUnit, 0, true);
        [Description("Event value.")]
        public TVariable Vevt = new TVariable(TQuantity.None.DefUnit, 0, true);

        [Description("Minimum value.")]
        public TVariable Min = new TVariable(TQuantity.None.DefUnit, 0, true);
        [Description("Maximum value.")]
        public TVariable Max = new TVariable(TQuantity.None.DefUnit, 0, true);

        [Description("Sample time.")]
        public TConstant Tobs = new TConstant(TQuantity.Time.DefUnit, 0, false);
        [Description("Time of minimum.")]
        public TVariable Tmin = new TVariable(TQuantity.Time.DefUnit, 0, true);
        [Description("Time of maximum.")]
        public TVariable Tmax = new TVariable(TQuantity.Time.DefUnit, 0, true);

        [Description("Time after last event.")]
        public TDifVariable Tin = new TDifVariable(TQuantity.Time.DefUnit, 0, true);

        [Description("Event trigger.")]
        public TOptConstant Mode = new TOptConstant();
        /// <summary>
        /// Cleared at each trigger and set again once Vobs is taken, so only one sample is taken
        /// per trigger.
        /// </summary>
        bool sampled = true;

        public TSampleFast()
        {
            Mode.AddOption(0, "Pre-Event Trigger");
            Mode.AddOption(1, "Post-Event Trigger");

            // The wide symmetric range allows a negative Tobs, which Event reads as an offset back
            // from the end of the interval.
            Tobs.MinValue = -1e10;
            Tobs.MaxValue = 1e10;
            Tobs.LogDist = false;
           }

        public override void Init()
        {
            // With no event object chosen, the system object's events drive sampling.
            if (EventObject == null)
                EventObject = Model.Sys;    // default
        }

        public override void Connect()
        {
            base.Connect();

            if (M != null && M.Unit != null)
            {
                Vobs.Unit = new TUnit(M.Unit);
                Vevt.Unit = new TUnit(M.Unit);
                Min.Unit = new TUnit(M.Unit);
                Max.Unit = new TUnit(M.Unit);
            }
        }

        public override void PreSim()
        {
            min = max = tmin = tmax = 0;
        }

        public override void Event(bool pre, TEvent evt)
        {
            // When this tool has its own events, events belonging to other objects are ignored.
            if (Events.Count > 0 && evt.Object != this)
                return;

            if (evt.Type != EventType.Negative && evt.Type != EventType.Positive) return;

            // Before the event, the extremes gathered since the last event are published and then
            // restarted from the current M value.
            if (pre)
            {
                Vevt.Value = M.Value;
                Min.Value = min;
                Tmin.Value = tmin;
                Max.Value = max;
                Tmax.Value = tmax;

                min = M.Value;
                tmin = 0;
                max = M.Value;
                tmax = 0;
            }

            // if nothing left to do

            if (Mode.Value == 0 && !pre) return;
            // Mode 0 triggers on the pre-event call and Mode 1 on the post-event call; the other
            // call returns here.
            if (Mode.Value == 1 && pre) return;

            Tin.Value = 0;
            sampled = false;

            // The offset is clamped into the interval. With Tint 24: Tobs 30 gives 24, Tobs -4
            // gives 20, and Tobs -30 gives 0. Without a positive interval, a negative Tobs gives
            // 0.
            if (evt.Tint > 0)
            {
                if (Tobs.Value >= 0)
                    tobs = Math.Min(Tobs.Value, evt.Tint);
                else
                    tobs = Math.Max(0, evt.Tint + Tobs.Value);
            }
            else
                tobs = Math.Max(0, Tobs.Value);
            // Calling CalcNorm at once lets a zero offset take its sample at the event itself.
            CalcNorm();
        }

        public override void CalcNorm()
        {
            // Tin counts time since the trigger, so the sample is taken at the first evaluation
            // where it reaches tobs.
            if (Tin.Value >= tobs && !sampled)
            {
                Vobs.Value = M.Value;
                sampled = true;
            }

            if (M.Value > max)
            {
                max = M.Value;
                tmax = Tin.Value;
            }

            if (M.Value < min)
            {
                min = M.Value;
                tmin = Tin.Value;
            }
        }

        public override void CalcDiff()
        {
            // A derivative of 1 makes Tin grow at the rate of simulation time from its reset at
            // each trigger.
            Tin.Delta = 1;
        }
    }
}
