using System;

namespace Sysatro.Dorvoza.ModLib
{
    /// <summary>
    /// Dosing event of an object: Nevt doses of Eval, the first at Tnul, every Tint, each lasting
    /// Tdur (standard units). The model expands it into single on and off events at their times.
    /// </summary>
    public class TEvent : IComparable<TEvent>, IComparable
    {
        public double Eval;
        public double Tnul;
        public double Tdur;
        public double Tint;
        public int Nevt = 1;
        public double Udat;         // user data kept with the event
        public double Texe;         // time of execution: Tnul plus the delay
        public EventType Type;
        public TObject Object;
        public ObjectProcHandler Proc;
        public TSymbol DelaySymbol; // lag time added to Tnul
        public TEvent OnEvent;      // for an end event, the start event of the same dose
        public bool Exclude;
        public int ID;

        /// <summary>Execution time in ticks.</summary>
        public long Time
        {
            get { return TimeUtils.DiscreteTime(Texe); }
        }

        public TEvent() { }

        public TEvent(TObject obj, double eval, double tnul, double tdur, double tint, int nevt, double udat)
        {
            Object = obj;
            Eval = eval; Tnul = tnul; Tdur = tdur; Tint = tint; Nevt = nevt; Udat = udat;
            Texe = tnul;
        }

        /// <summary>Copy of an event.</summary>
        public TEvent(TEvent evt) : this(evt.Object, evt.Eval, evt.Tnul, evt.Tdur, evt.Tint, evt.Nevt, evt.Udat)
        {
            Texe = evt.Texe; Type = evt.Type; Proc = evt.Proc; DelaySymbol = evt.DelaySymbol;
            OnEvent = evt.OnEvent; Exclude = evt.Exclude; ID = evt.ID;
        }

        public TEvent Clone()
        {
            return new TEvent(this);
        }

        /// <summary>
        /// The single event of dose i, offset after its start (0 for the start, Tdur for the
        /// end), which runs proc.
        /// </summary>
        public TEvent Expand(int i, double offset, TEvent onEvent, ObjectProcHandler proc, EventType type)
        {
            TEvent evt = Clone();
            evt.Nevt = 1;
            evt.Tnul = Tnul + i * Tint + offset;
            evt.Texe = evt.Tnul + (DelaySymbol != null ? DelaySymbol.Value : 0.0);
            evt.OnEvent = onEvent;
            evt.Proc = proc;
            evt.Type = type;
            evt.Exclude = false;
            return evt;
        }

        /// <summary>
        /// Executes an expanded event: the object takes over its values, listeners hear of it
        /// before and after, a dose given at once is applied and a dose over time starts or stops
        /// contributing at each step; the model's normal variables are then brought up to date.
        /// </summary>
        public void Execute()
        {
            if (Exclude) return;
            TModel model = Object.Model;
            Object.SetEvent(this, true);
            Raise(model, true);
            switch (Type)
            {
                case EventType.On:
                case EventType.Off:
                    if (Proc != null) Proc();
                    break;
                case EventType.RunOn:
                    model.ActiveEvents.Add(this);
                    break;
                case EventType.RunOff:
                    model.ActiveEvents.Remove(OnEvent);
                    break;
            }
            model.CalcNorm();
            Raise(model, false);
        }

        private void Raise(TModel model, bool pre)
        {
            Object.RaiseEvent(pre, this);
            if (model.Sys != Object) model.Sys.RaiseEvent(pre, this);
        }

        /// <summary>
        /// Orders by time; at the same time ends come before starts.
        /// </summary>
        public int CompareTo(TEvent other)
        {
            int c = Time.CompareTo(other.Time);
            if (c != 0) return c;
            return IsStart.CompareTo(other.IsStart);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((TEvent)obj);
        }

        private bool IsStart
        {
            get { return Type == EventType.On || Type == EventType.RunOn; }
        }
    }

    /// <summary>
    /// Measurement of a variable at a time, and the prediction the last simulation made for it.
    /// Values are in standard units; the Unit members use the variable's units.
    /// </summary>
    public class TObservation : IComparable<TObservation>, IComparable
    {
        public TVariable Variable;
        public double Tobs;         // time (hours)
        public double Value;
        public double Sdev;         // user's standard deviation of the value
        public double Vpred;        // predicted value
        public double Sfit;         // standard deviation used by the last fit
        public double Weight;       // weight of the last fit
        public double FactorSD = 1; // factor on the assay standard deviation
        public bool Exclude;
        public int ID;

        public TObservation(TVariable variable)
        {
            Variable = variable;
        }

        public long Time
        {
            get { return TimeUtils.DiscreteTime(Tobs); }
        }

        public double UnitTobs
        {
            get { return Tobs / TimeFactor; }
            set { Tobs = value * TimeFactor; }
        }

        public double UnitValue
        {
            get { return TSymbol.UsrUnitValue(Variable, Value); }
            set { Value = TSymbol.StdUnitValue(Variable, value); }
        }

        public double UnitSdev
        {
            get { return TSymbol.UsrUnitValue(Variable, Sdev); }
            set { Sdev = TSymbol.StdUnitValue(Variable, value); }
        }

        public double UnitSfit
        {
            get { return TSymbol.UsrUnitValue(Variable, Sfit); }
        }

        public double UnitVpred
        {
            get { return TSymbol.UsrUnitValue(Variable, Vpred); }
            set { Vpred = TSymbol.StdUnitValue(Variable, value); }
        }

        /// <summary>Standard deviation of a measurement y from the variable's error model.</summary>
        public double AssaySD(double y)
        {
            return Variable.ErrorSD(y) * FactorSD;
        }

        /// <summary>y times the derivative of AssaySD by y.</summary>
        public double AssaySDD(double y)
        {
            return Variable.ErrorModel != null && Variable.ErrorModel.IsValid ? Variable.ErrorModel.CalcSDD(y) * FactorSD : 0.0;
        }

        /// <summary>
        /// Records the prediction at the observation time; an interpolated variable moves on to
        /// its next observation.
        /// </summary>
        public void Execute()
        {
            Vpred = Variable.Value;
            var intvar = Variable as TIntVariable;
            if (intvar != null && intvar.ObservationIndex >= 0)
                intvar.ObservationIndex++;
        }

        public int CompareTo(TObservation other)
        {
            return Time.CompareTo(other.Time);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((TObservation)obj);
        }

        // Factor of the time unit of the model's clock, 1 (hours) without a model.
        private double TimeFactor
        {
            get
            {
                if (Variable == null || Variable.Object == null || Variable.Object.Model == null) return 1.0;
                return Variable.Object.Model.Sys.Tsim.Unit.Factor;
            }
        }
    }
}
