/*
 * Tracks overlapping events as a counter and drives a variable from two constants. While the count
 * is positive the variable equals the count times the second constant; otherwise it equals the
 * first constant.
 */
using System;
using Sysatro.Dorvoza.ModLib;

namespace Sysatro.Dorvoza.ModObj
{
    public class EvtVis
    {
        private TVariable OnOff;
        private TConstant OnOff1;
        private TConstant OnOff2;
        private int stack;
        /// <summary>
        /// Sets Axis and Line on the shared variable it is given, so every EvtVis built on the same
        /// variable changes it.
        /// </summary>
        public EvtVis(TVariable OnOff,TConstant OnOff1, TConstant OnOff2)
        {
            this.OnOff = OnOff;
            this.OnOff1 = OnOff1;
            this.OnOff2 = OnOff2;
            OnOff.Axis = 1;
            OnOff.Line = 1;
        }

        public void Reset()
        {
            stack = 0;
            OnOff.Value = OnOff1.Value;
        }

        public void ToggleState(TEvent evt)
        {
            // On and RunOn (the dose starts) raise the count; any other event type lowers it.
            if (evt.Type == EventType.On || evt.Type == EventType.RunOn)
            {
                  stack ++;
            }
            else
            {
                 stack--;
            }
           // Example: two On events give stack 2 and value 2·OnOff2. Extra Off events can push
           // stack below zero, and the value then stays at OnOff1.
           if (stack > 0) OnOff.Value = stack*OnOff2.Value; else OnOff.Value = OnOff1.Value;
        }
    }
}
