/*
 * Serves date-filtered consumption data for cartridges, tips and catalog samples, either as JSON
 * tables or as one combined export file. Every action turns the fromDate and toDate strings into
 * range bounds with QueryParamHelper. It then calls InitRepo, which reloads the saved connection
 * settings and opens a fresh RunRepository, so each request sees the current settings. The three
 * GET actions return a table together with its column names, while the export action gathers all
 * three tables plus a date-range table into one file. The export object is kept in a field so
 * Dispose can release it along with the controller.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valvabex.Portal.Model;
using Valvabex.Portal.Repository;
using Valvabex.Portal.WebApp.Models;
using Valvabex.Portal.WebApp.Repositories;
using Valvabex.Portal.WebApp.Utils;

namespace Valvabex.Portal.WebApp.Controllers {
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = false, GroupName = "ConsumablesController")]
    [Authorize(Roles = "ValvabexUsers")]
    public class ConsumablesController : Controller 
    {
        public ConsumablesController(PortalSettingsRepository repo)
        {
            Repository = repo;
        }

        private PortalSettingsRepository Repository { get; }
        private ExportFile m_exportFile;

        [HttpGet("cartridgeconsumptions")]
        public DataTableDto GetCartridgeConsumption(string fromDate, string toDate)
        {
            var from = QueryParamHelper.ConvertStartDate(fromDate);
            var to = QueryParamHelper.ConvertEndDate(toDate);
            var repo = InitRepo();
            var responseDto = repo.GetMaxwellCartridgeConsumption(from, to);
            // Column names are pulled out separately so the client gets the header order alongside
            // the rows; a table with no matching rows still carries its column list.
            var colNames = responseDto.Columns.Cast<DataColumn>().Select(d => d.ColumnName).ToArray();
            return new DataTableDto { ColumnNames = colNames, Rows = responseDto };
        }

        [HttpGet("tipconsumptions")]
        public DataTableDto GetTipConsumption(string fromDate, string toDate)
        {
            var from = QueryParamHelper.ConvertStartDate(fromDate);
            var to = QueryParamHelper.ConvertEndDate(toDate);
            var repo = InitRepo();
            var responseDto = repo.GetTipConsumption(from, to);
            var colNames = responseDto.Columns.Cast<DataColumn>().Select(d => d.ColumnName).ToArray();
            return new DataTableDto { ColumnNames = colNames, Rows = responseDto };
        }

        [HttpGet("catalogsampleconsumptions")]
        public DataTableDto GetCatalogSampleConsumption(string fromDate, string toDate)
        {
            var from = QueryParamHelper.ConvertStartDate(fromDate);
            var to = QueryParamHelper.ConvertEndDate(toDate);
            var repo = InitRepo();
            var responseDto = repo.GetCatalogSampleConsumption(from, to);
            var colNames = responseDto.Columns.Cast<DataColumn>().Select(d => d.ColumnName).ToArray();
            return new DataTableDto { ColumnNames = colNames, Rows = responseDto };
        }

        [HttpPost("exporter")]
        public IActionResult Download(string fromDate, string toDate, string type, string extension)
        {
            var from = QueryParamHelper.ConvertStartDate(fromDate);
            var to = QueryParamHelper.ConvertEndDate(toDate);
            // The date-range table is built from the raw query strings rather than from the
            // converted from and to values used for the queries.
            var dtFrmTo = ExportFile.CreateDateRangeTable(fromDate, toDate, "Date Range");
            var repo = InitRepo();
            var cartridges = repo.GetMaxwellCartridgeConsumption(from, to);
            var tips = repo.GetTipConsumption(from, to);
            var catalogSamples = repo.GetCatalogSampleConsumption(from, to);
            // Each table gets a title before export, and they are passed in a fixed order: date
            // range first, then Maxwell, Tips and the other products.
            cartridges.TableName = "Maxwell";
            tips.TableName = "Tips";
            catalogSamples.TableName = "Other Valvabex Products";
            // The export is stored in m_exportFile rather than a local so it outlives this method
            // and is released with the controller after the returned FileStreamResult has been
            // served.
            m_exportFile = ExportFile.CreateStandard(this, new DataTable[] { dtFrmTo, cartridges, tips, catalogSamples }, type, "Consumables", extension);
            return m_exportFile.FileStreamResult;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_exportFile?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A new DatabaseContext is built from freshly loaded settings on every call, so a settings
        /// change saved through PortalController applies to the next request without a restart.
        /// </summary>
        private RunRepository InitRepo()
        {
            PortalConnectionSettingsDto dto = this.Repository.Load();
            var connStr = dto.BuildConnectionString();
            var context = new DatabaseContext(connStr);
            return new RunRepository(context);
        }
    }
}
