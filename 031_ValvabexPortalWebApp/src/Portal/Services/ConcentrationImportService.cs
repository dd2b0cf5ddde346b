/*
 * Prepares and stores concentration imports for an assay. GenerateSampleInfos pairs each imported
 * row with the assay's targets and the sample's currently active record. ImportSampleInfos then
 * creates a dated data set, adds one record per info and, for active infos, deactivates the
 * sample's other records. Activate switches the active record afterwards. LogDelegate, when set,
 * receives a message after each import or activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvabex.Portal.Concentration;
using Valvabex.Portal.Model;
using Valvabex.Portal.Repository;

namespace Valvabex.Portal.Services
{
    /// <summary>
    /// Turns parsed sheet rows into sample infos and stores them as a new data set of the assay.
    /// A sample ID has at most one active record in an assay: activating one deactivates the
    /// others.
    /// </summary>
    public class ConcentrationImportService
    {
        public ConcentrationImportService(AssayRepository assayRepository, ConcentrationDataSetRepository dataSetRepository,
            SampleConcentrationRepository sampleConcentrationRepository)
        {
            m_assayRepository = assayRepository;
            m_dataSetRepository = dataSetRepository;
            m_sampleConcentrationRepository = sampleConcentrationRepository;
        }

        readonly AssayRepository m_assayRepository;
        readonly ConcentrationDataSetRepository m_dataSetRepository;
        readonly SampleConcentrationRepository m_sampleConcentrationRepository;

        public Action<string> LogDelegate { get; set; }

        /// <summary>
        /// Keeps the assay's targets only; a target that the rows lack gets no value.
        /// </summary>
        public IEnumerable<SampleConcentrationInfo> GenerateSampleInfos(Guid assayID, List<ImportData> importData)
        {
            // The method is an iterator, so these lookups run when enumeration starts, not when
            // the method is called.
            var assay = m_assayRepository.GetAssayByID(assayID);
            // Grouping copes with several active records for one sample ID; the first one's ID is
            // kept, as a string.
            var existing = m_sampleConcentrationRepository.GetActiveForAssay(assayID)
                .GroupBy(s => s.SampleID).ToDictionary(g => g.Key, g => g.First().ID.ToString());
            foreach (var data in importData)
            {
                // A sample with no active record gets a null existing ID.
                existing.TryGetValue(data.SampleID, out var existingID);
                // One entry per assay target. With targets A and B and a row holding A=5 and C=7,
                // the result is A=5 and B=null; C is dropped.
                yield return new SampleConcentrationInfo
                {
                    SampleID = data.SampleID,
                    Concentrations = assay.Targets.ToDictionary(t => t, t => data.Concentrations.TryGetValue(t, out var value) ? value : null),
                    ExistingSampleConcentrationID = existingID
                };
            }
        }

        public void ImportSampleInfos(Guid assayID, List<SampleConcentrationInfo> samples)
        {
            // The data set is added first so each record can point at its ID.
            var dataSet = new ConcentrationDataSet(assayID, DateTime.Now);
            m_dataSetRepository.Add(dataSet);
            foreach (var info in samples)
            {
                var sample = new SampleConcentration
                {
                    DataSetID = dataSet.ID,
                    SampleID = info.SampleID,
                    IsDeactivated = !info.IsActive,
                    Concentrations = info.Concentrations
                };
                m_sampleConcentrationRepository.Add(sample);
                // ActivateOnly runs after Add so that the new record exists and stays active while
                // the sample's older records are deactivated.
                if (info.IsActive)
                {
                    m_sampleConcentrationRepository.ActivateOnly(assayID, sample.ID, sample.SampleID);
                }
            }
            LogDelegate?.Invoke($"Imported {samples.Count} samples into data set {dataSet.ID} of assay {assayID}");
        }

        public void Activate(Guid assayID, Guid sampleConcentrationID, string sampleID)
        {
            m_sampleConcentrationRepository.ActivateOnly(assayID, sampleConcentrationID, sampleID);
            LogDelegate?.Invoke($"Activated {sampleConcentrationID}, other records of sample {sampleID} deactivated");
        }
    }
}
