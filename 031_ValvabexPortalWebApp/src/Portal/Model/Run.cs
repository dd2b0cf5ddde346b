/*
 * Holds a run's identity, instrument details, timing and samples. Start and Complete move the
 * state forward and stamp the matching time.
 */
using System;
using System.Collections.Generic;

namespace Valvabex.Portal.Model
{
    public enum RunType
    {
        Cartridge,
        Plate
    }

    public enum RunState
    {
        Created,
        Running,
        Completed
    }

    /// <summary>
    /// One processing run of an instrument, or a plate entered by hand, with its samples.
    /// </summary>
    public class Run
    {
        public Run(RunType runType)
        {
            // Every new run gets a fresh ID; RunRepository.GetRunByID overwrites it with the
            // stored one through its initializer.
            ID = Guid.NewGuid();
            RunType = runType;
        }

        public Guid ID { get; set; }
        public RunType RunType { get; set; }
        /// <summary>
        /// The constructor never sets this, so a new run is Created, the enum's zero value.
        /// </summary>
        public RunState RunState { get; set; }
        public string ProcessingMethodName { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string UserName { get; set; }
        public string VariantName { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public List<SampleRecord> SampleRecords { get; } = new List<SampleRecord>();

        public void AddSampleRecord(SampleRecord record)
        {
            SampleRecords.Add(record);
        }

        /// <summary>
        /// Neither Start nor Complete checks the current state; each only stamps its time and sets
        /// the state.
        /// </summary>
        public void Start(DateTime time)
        {
            StartTime = time;
            RunState = RunState.Running;
        }

        public void Complete(DateTime time)
        {
            EndTime = time;
            RunState = RunState.Completed;
        }
    }
}
