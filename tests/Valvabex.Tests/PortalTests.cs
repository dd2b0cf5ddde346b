/*
 * Integration tests that start the portal in-process, send HTTP requests carrying user and role
 * headers, and check status codes, JSON bodies, and the workbooks, text files and zip archives the
 * portal returns. PortalFactory is shared by every test in the class. It points the template
 * folders, the log folder and the settings file at one temp folder, and deletes that folder when
 * the factory is disposed. The helpers chain calls in a fixed order: import a template by file
 * name, upload a sheet that the server parses and returns, then post the parsed result back to be
 * stored. Assay and plate names carry a fresh GUID because the tests share one database and assay
 * names must be unique.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using Valvabex.Portal.WebApp;
using Xunit;

namespace Valvabex.Tests
{
    /// <summary>
    /// Runs the portal in Development (the header sign-in) against the PostgreSQL database of
    /// appsettings.json (127.0.0.1), with its template and log folders in a temp folder.
    /// </summary>
    public class PortalFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// Unique for each factory instance; the "N" format writes the GUID as 32 hex digits
        /// without dashes. Every configured path sits below this folder, so a single recursive
        /// delete in Dispose clears templates, logs and settings.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ValvabexTests_" + Guid.NewGuid().ToString("N"));

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // The Client helper signs in only through headers, so requests depend on the host
            // running in this environment.
            builder.UseEnvironment("Development");
            // Each key gets a subfolder named after itself, so LogFolder maps to Folder/LogFolder.
            // UseSetting overrides the values from appsettings.json for this host only.
            foreach (var key in new[] { "ConcentrationImportTemplateFolder", "RunExportTemplateFolder", "SampleExportTemplateFolder", "SampleImportTemplateFolder", "LogFolder" })
            {
                builder.UseSetting(key, Path.Combine(Folder, key));
            }
            // PUT connectionsettings writes to this file instead of a settings file shared outside
            // the test run.
            builder.UseSetting("PortalSettingsFile", Path.Combine(Folder, "portalsettings.json"));
        }

        /// <summary>
        /// The host is torn down first, and the folder is then removed with everything the portal
        /// wrote into it. The Exists check covers a run in which no folder was ever created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }

    /// <summary>
    /// xUnit creates one PortalFactory for the whole class and disposes it after the last test, so
    /// all tests share the same host and the same temp folder.
    /// </summary>
    public class PortalTests : IClassFixture<PortalFactory>
    {
        /// <summary>
        /// Comma-separated roles sent in the roles header. The administrator role is needed to
        /// import templates and to change connection settings; plain users get Forbidden for both.
        /// </summary>
        const string Admin = "ValvabexUsers,ValvabexAdministrators";
        /// <summary>
        /// Target names must match the targets NewAssay creates (DNA, RNA). Column texts must equal
        /// the header row that ImportConcentrations writes, or the upload is refused.
        /// </summary>
        const string ConcentrationTemplate = "<ConcentrationImportTemplate><Name>Quant</Name><SampleIDColumn>Sample</SampleIDColumn><Targets>"
            + "<Target Name=\"DNA\" Column=\"DNA ng/uL\" /><Target Name=\"RNA\" Column=\"RNA ng/uL\" /></Targets></ConcentrationImportTemplate>";
        /// <summary>
        /// Names the six headers NewPlate writes into its sheet, one element for each column.
        /// </summary>
        const string SampleImportTemplate = "<SampleImportTemplate><Name>Plate</Name><LabwareBarcodeColumn>Plate</LabwareBarcodeColumn>"
            + "<SampleIDColumn>Sample</SampleIDColumn><CatalogNumberColumn>Catalog</CatalogNumberColumn><LotNumberColumn>Lot</LotNumberColumn>"
            + "<ExpirationDateColumn>Expires</ExpirationDateColumn><PositionColumn>Well</PositionColumn></SampleImportTemplate>";
        /// <summary>
        /// Semicolon delimiter and txt extension. The filename placeholder is replaced by the plate
        /// barcode, which RunsAreListedReadExportedAndReported checks as Run_&lt;plate&gt;.txt
        /// together with a Well;Sample header line.
        /// </summary>
        const string RunExportTemplate = "<RunExportTemplate><Name>List</Name><FileFormat Delimiter=\";\">custom</FileFormat><FileExtension>txt</FileExtension>"
            + "<Filename>Run_{OutputLabwareBarcode}</Filename><Columns><Column Source=\"OutputPosition\" Name=\"Well\" /><Column Source=\"SampleID\" Name=\"Sample\" /></Columns></RunExportTemplate>";
        /// <summary>
        /// Restricted to runs of type Plate, the type NewPlate produces. Posting this XML to the
        /// run export importer is also how TemplatesAreManagedByAdministratorsOnlyAndMustParse gets
        /// a parse failure.
        /// </summary>
        const string SampleExportTemplate = "<SampleExportTemplate><Name>Plates</Name><Columns><Column>SampleID</Column><Column>LotNumber</Column></Columns>"
            + "<RunTypes><RunType>Plate</RunType></RunTypes></SampleExportTemplate>";

        readonly PortalFactory m_factory;

        public PortalTests(PortalFactory factory)
        {
            m_factory = factory;
        }

        /// <summary>
        /// Builds a new client on each call, sending user "tester" (which AManualPlateBecomesARun
        /// expects as the run's User) and the given roles. An empty roles string still sends the
        /// header and gets Forbidden; a client without these headers gets Unauthorized.
        /// </summary>
        HttpClient Client(string roles = Admin)
        {
            var client = m_factory.CreateClient();
            client.DefaultRequestHeaders.Add("X-Valvabex-User", "tester");
            client.DefaultRequestHeaders.Add("X-Valvabex-Roles", roles);
            return client;
        }

        /// <summary>
        /// Fails the test with the status code and response text when the request did not succeed,
        /// so a server error shows its message. Only after that is the body parsed as JSON.
        /// </summary>
        static async Task<JToken> Json(HttpResponseMessage response)
        {
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}: {text}");
            return JToken.Parse(text);
        }

        /// <summary>
        /// Serializes anonymous objects with their property names as written, e.g. Name and
        /// Targets.
        /// </summary>
        static StringContent Body(object value)
        {
            return new StringContent(JToken.FromObject(value).ToString(), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// The file always goes in a part named "file"; each tuple adds a text part, e.g.
        /// ("assayID", id) becomes a field assayID.
        /// </summary>
        static MultipartFormDataContent Form(byte[] file, string fileName, params (string Name, string Value)[] fields)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(file), "file", fileName } };
            foreach (var field in fields)
            {
                form.Add(new StringContent(field.Value), field.Name);
            }
            return form;
        }

        /// <summary>
        /// Each inner array is one row, and rows[r][c] lands in 1-based cell (r + 1, c + 1), so
        /// rows[0] becomes the header row starting at A1. Numbers stay numbers and strings stay
        /// text, as FromObject picks the cell type from the value.
        /// </summary>
        static byte[] Workbook(params object[][] rows)
        {
            using (var workbook = new XLWorkbook())
            using (var stream = new MemoryStream())
            {
                var sheet = workbook.Worksheets.Add("Data");
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        sheet.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
                    }
                }
                // ToArray copies the whole stream regardless of its position after SaveAs.
                workbook.SaveAs(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Names come back in workbook order, so callers compare sheet sequences exactly.
        /// </summary>
        static string[] SheetNames(byte[] xlsx)
        {
            using (var workbook = new XLWorkbook(new MemoryStream(xlsx)))
            {
                return workbook.Worksheets.Select(s => s.Name).ToArray();
            }
        }

        /// <summary>
        /// The kind becomes part of the route, e.g. "RunExport" posts to
        /// /api/RunExportTemplates/importer. The helpers import the same fixed file names on every
        /// call and expect Created each time, so an existing name is accepted again.
        /// </summary>
        static async Task ImportTemplate(HttpClient client, string kind, string fileName, string xml)
        {
            var response = await client.PostAsync($"/api/{kind}Templates/importer", Form(Encoding.UTF8.GetBytes(xml), fileName));
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        }

        /// <summary>
        /// The POST only returns Created, so the ID is found by listing all assays and matching the
        /// name. Single throws if the name is missing or appears twice, which unique names prevent.
        /// </summary>
        static async Task<string> NewAssay(HttpClient client, string name)
        {
            var created = await client.PostAsync("/api/Assays", Body(new { Name = name, Analyte = "Nucleic acid", Units = "ng/uL", Targets = new[] { "DNA", "RNA" } }));
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            var all = await Json(await client.GetAsync("/api/Assays"));
            return (string)all["Rows"].Single(r => (string)r["Name"] == name)["ID"];
        }

        /// <summary>
        /// Uploads a sheet of the given rows with the concentration template, then stores what
        /// the upload returned.
        /// </summary>
        static async Task<JToken> ImportConcentrations(HttpClient client, string assayID, params object[][] samples)
        {
            // Template import needs the administrator role, which is why callers that are
            // otherwise plain users pass Client() here.
            await ImportTemplate(client, "ConcentrationImport", "quant.xml", ConcentrationTemplate);
            // Prepends the header row; each sample row is then sample ID, DNA value, RNA value.
            var sheet = Workbook(new[] { new object[] { "Sample", "DNA ng/uL", "RNA ng/uL" } }.Concat(samples).ToArray());
            // The importer parses the sheet with the named template for the given assay and
            // returns the rows without storing them.
            var infos = await Json(await client.PostAsync("/api/Assays/importer", Form(sheet, "quant.xlsx", ("assayID", assayID), ("template", "quant.xml"))));
            // Posts the parsed rows back unchanged; storing them is a separate call that answers
            // OK.
            var stored = await client.PostAsync($"/api/Assays/{assayID}/concentrations/importer", new StringContent(infos.ToString(), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, stored.StatusCode);
            // The returned rows carry per-sample Concentrations keyed by target name, plus
            // ExistingSampleConcentrationID when the sample was already stored.
            return infos;
        }

        /// <summary>
        /// Creates a manual plate of two samples from a sheet read with the sample import template
        /// and returns the ID of the newest run, its run.
        /// </summary>
        static async Task<string> NewPlate(HttpClient client, string plate)
        {
            await ImportTemplate(client, "SampleImport", "plate.xml", SampleImportTemplate);
            // Two samples on the same plate in wells 1 and 2, sharing one catalog and lot.
            // AManualPlateBecomesARun checks the expiration text against a DateTime.
            var sheet = Workbook(new object[] { "Plate", "Sample", "Catalog", "Lot", "Expires", "Well" },
                new object[] { plate, plate + "-S1", "AS1290", "LOT7", "261231", 1 },
                new object[] { plate, plate + "-S2", "AS1290", "LOT7", "261231", 2 });
            // Parsing returns one sample entry per sheet row, hence two.
            var samples = await Json(await client.PostAsync("/api/Labware/importer", Form(sheet, "plate.xlsx", ("template", "plate.xml"))));
            Assert.Equal(2, samples.Count());
            // Creating the labware with the parsed samples is what produces the run.
            var created = await client.PostAsync("/api/Labware", Body(new { ID = plate, LabwareType = "96", Samples = samples }));
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            var runs = await Json(await client.GetAsync("/api/Runs"));
            // Rows[0] is taken as the run just created, so this relies on the run list putting the
            // newest run first.
            return (string)runs["Rows"][0]["RunID"];
        }

        [Fact]
        public async Task PortalTestsTheConnectionAndKeepsTheSettings()
        {
            var client = Client();
            // An administrator reads the full settings, including the server name from
            // appsettings.json.
            var settings = await Json(await client.GetAsync("/api/Portal/connectionsettings"));
            Assert.Equal("127.0.0.1", (string)settings["ServerName"]);
            // A plain user sees the same settings with Login and Password returned as null.
            var shown = await Json(await Client("ValvabexUsers").GetAsync("/api/Portal/connectionsettings"));
            Assert.Null((string)shown["Login"]);
            Assert.Null((string)shown["Password"]);
            // The settings just read are posted back unchanged, and the connection tester must
            // accept them.
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/api/Portal/connectiontester", Body(settings))).StatusCode);

            settings["DatabaseName"] = "postgres";
            // The PUT goes to the settings file inside the factory folder, and the following GET
            // must show the changed database name.
            Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsync("/api/Portal/connectionsettings", Body(settings))).StatusCode);
            Assert.Equal("postgres", (string)(await Json(await client.GetAsync("/api/Portal/connectionsettings")))["DatabaseName"]);
            // Removes the settings file the PUT just wrote.
            File.Delete(Path.Combine(m_factory.Folder, "portalsettings.json"));

            settings["Password"] = "wrong";
            // A failed login comes back as 500, with the database's own error text in the body.
            var refused = await client.PostAsync("/api/Portal/connectiontester", Body(settings));
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Contains("password authentication failed", await refused.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AssaysAreCreatedListedReadUpdatedAndDeleted()
        {
            // Assays need only the user role; no administrator is involved here.
            var client = Client("ValvabexUsers");
            var name = "Assay " + Guid.NewGuid();
            var id = await NewAssay(client, name);

            var assay = await Json(await client.GetAsync($"/api/Assays/{id}"));
            Assert.Equal(new[] { "DNA", "RNA" }, assay["Targets"].Select(t => (string)t));
            // A new assay has no samples.
            Assert.Equal(0, (int)assay["NumSamples"]);

            // The update sends no Targets; only Name and Units are checked afterwards.
            var edited = await client.PutAsync($"/api/Assays/{id}", Body(new { Name = name + " v2", Analyte = "DNA", Units = "ng/mL" }));
            Assert.Equal(HttpStatusCode.NoContent, edited.StatusCode);
            assay = await Json(await client.GetAsync($"/api/Assays/{id}"));
            Assert.Equal(name + " v2", (string)assay["Name"]);
            Assert.Equal("ng/mL", (string)assay["Units"]);

            Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/Assays/{id}")).StatusCode);
            // After deletion the assay is gone, so GET answers NotFound.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Assays/{id}")).StatusCode);
        }

        [Fact]
        public async Task AssayNamesAreUniqueAndOnlyTechniciansDeleteAssaysWithSamples()
        {
            var client = Client("ValvabexUsers");
            var name = "Assay " + Guid.NewGuid();
            var id = await NewAssay(client, name);
            // Creating an assay with an existing name is refused with BadRequest.
            var again = await client.PostAsync("/api/Assays", Body(new { Name = name, Targets = new[] { "DNA" } }));
            Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
            var other = await NewAssay(client, name + " v2");
            // Renaming another assay to a taken name is refused the same way.
            var renamed = await client.PutAsync($"/api/Assays/{other}", Body(new { Name = name, Analyte = "DNA", Units = "ng/mL" }));
            Assert.Equal(HttpStatusCode.BadRequest, renamed.StatusCode);
            Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/Assays/{other}")).StatusCode);

            // Uses an administrator client because ImportConcentrations imports a template. This
            // stores one sample against the assay.
            await ImportConcentrations(Client(), id, new object[] { "S-1", 1.5, 2.5 });
            var refused = await client.DeleteAsync($"/api/Assays/{id}");
            // A plain user cannot delete an assay that has samples and gets Conflict.
            Assert.Equal(HttpStatusCode.Conflict, refused.StatusCode);

            // Adding the service technician role allows deleting the assay despite its samples.
            var technician = Client("ValvabexUsers,ValvabexServiceTechnicians");
            Assert.Equal(HttpStatusCode.NoContent, (await technician.DeleteAsync($"/api/Assays/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Assays/{id}")).StatusCode);
        }

        [Fact]
        public async Task ConcentrationsAreImportedListedActivatedDeactivatedAndReported()
        {
            var client = Client();
            var id = await NewAssay(client, "Assay " + Guid.NewGuid());
            // The empty RNA cell for S-2 comes back as a JSON null rather than zero.
            var infos = await ImportConcentrations(client, id, new object[] { "S-1", 12.5, 3.0 }, new object[] { "S-2", 7.25, "" });
            Assert.Equal(12.5, (double)infos[0]["Concentrations"]["DNA"]);
            Assert.Equal(JTokenType.Null, infos[1]["Concentrations"]["RNA"].Type);

            var list = await Json(await client.GetAsync($"/api/Assays/{id}/concentrations"));
            // Fixed columns come first, then one column per target in the assay's target order.
            Assert.Equal(new[] { "SampleConcentrationID", "SampleID", "IsDeactivated", "DataSetID", "ImportDate", "DNA", "RNA" }, list["ColumnNames"].Select(c => (string)c));
            var s1 = list["Rows"].Single(r => (string)r["SampleID"] == "S-1");
            var dataSet = await Json(await client.GetAsync($"/api/Assays/concentrations/dataset/{s1["DataSetID"]}"));
            // Both rows came from one upload and share a DataSetID, so the data set holds 2 rows.
            Assert.Equal(2, dataSet["Rows"].Count());
            // Values for a single stored sample come back as Target/Value rows.
            var values = await Json(await client.GetAsync($"/api/Assays/concentrations/{s1["SampleConcentrationID"]}"));
            Assert.Equal(3.0, (double)values["Rows"].Single(r => (string)r["Target"] == "RNA")["Value"]);

            // Activation and deactivation take both the stored row's ID and the sample ID.
            var sample = new { SampleConcentrationID = (string)s1["SampleConcentrationID"], SampleID = "S-1" };
            Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsync($"/api/Assays/{id}/concentrations/deactivator", Body(sample))).StatusCode);
            var assay = await Json(await client.GetAsync($"/api/Assays/{id}"));
            // Deactivating keeps the sample in NumSamples (2) and lowers NumActiveSamples to 1.
            Assert.Equal(2, (int)assay["NumSamples"]);
            Assert.Equal(1, (int)assay["NumActiveSamples"]);
            Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsync($"/api/Assays/{id}/concentrations/activator", Body(sample))).StatusCode);
            Assert.Equal(2, (int)(await Json(await client.GetAsync($"/api/Assays/{id}")))["NumActiveSamples"]);

            // The report takes only a fromDate and answers with a workbook of three named sheets.
            var report = await client.PostAsync($"/api/Assays/{id}/reporter?fromDate=2020-01-01", null);
            Assert.Equal(HttpStatusCode.OK, report.StatusCode);
            Assert.Equal(new[] { "Assay", "Date Range", "Samples" }, SheetNames(await report.Content.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task AReimportedSampleReplacesTheActiveOneAndAMissingColumnIsRefused()
        {
            var client = Client();
            var id = await NewAssay(client, "Assay " + Guid.NewGuid());
            await ImportConcentrations(client, id, new object[] { "S-1", 1.0, 2.0 });
            // Importing S-1 again marks the parsed row with the ID of the already stored one.
            var infos = await ImportConcentrations(client, id, new object[] { "S-1", 1.1, 2.1 });
            Assert.NotNull((string)infos[0]["ExistingSampleConcentrationID"]);

            // The sampleIDs filter returns both rows for S-1: the new values active and the
            // earlier ones deactivated.
            var rows = (await Json(await client.GetAsync($"/api/Assays/{id}/concentrations?sampleIDs=S-1")))["Rows"];
            Assert.Equal(2.1, (double)rows.Single(r => !(bool)r["IsDeactivated"])["RNA"]);
            Assert.Equal(2.0, (double)rows.Single(r => (bool)r["IsDeactivated"])["RNA"]);
            // distinctsamples counts S-1 once even though it has two stored rows.
            Assert.Single((await Json(await client.GetAsync($"/api/Assays/{id}/concentrations/distinctsamples")))["Rows"]);

            // The sheet lacks the RNA column that quant.xml, imported earlier in this test,
            // requires.
            var sheet = Workbook(new object[] { "Sample", "DNA ng/uL" }, new object[] { "S-9", 1.0 });
            var refused = await client.PostAsync("/api/Assays/importer", Form(sheet, "quant.xlsx", ("assayID", id), ("template", "quant.xml")));
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            // The refusal names the missing header text exactly.
            Assert.Equal("Column 'RNA ng/uL' is missing from the sheet", await refused.Content.ReadAsStringAsync());
        }

        [Theory]
        [InlineData("ConcentrationImport", ConcentrationTemplate)]
        [InlineData("SampleImport", SampleImportTemplate)]
        [InlineData("RunExport", RunExportTemplate)]
        [InlineData("SampleExport", SampleExportTemplate)]
        public async Task TemplatesAreImportedListedExportedAndDeleted(string kind, string xml)
        {
            var client = Client();
            // A GUID in the file name keeps each case of the theory separate in the shared
            // template folders.
            var fileName = $"{kind}-{Guid.NewGuid():N}.xml";
            await ImportTemplate(client, kind, fileName, xml);
            var list = await Json(await client.GetAsync($"/api/{kind}Templates"));
            Assert.Contains(list, t => (string)t["Filename"] == fileName);

            var exported = await client.PostAsync($"/api/{kind}Templates/{fileName}/exporter", null);
            // The exported body must equal the imported XML text exactly.
            Assert.Equal(xml, await exported.Content.ReadAsStringAsync());

            Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/{kind}Templates/{fileName}")).StatusCode);
            // A second delete of the same file answers NotFound.
            Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/{kind}Templates/{fileName}")).StatusCode);
        }

        [Fact]
        public async Task TemplatesAreManagedByAdministratorsOnlyAndMustParse()
        {
            var user = Client("ValvabexUsers");
            var refused = await user.PostAsync("/api/RunExportTemplates/importer", Form(Encoding.UTF8.GetBytes(RunExportTemplate), "r.xml"));
            // Template import is refused with Forbidden for a plain user.
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);

            // An administrator posting XML of a different template kind gets BadRequest, so
            // templates are parsed against the kind of their endpoint.
            var invalid = await Client().PostAsync("/api/RunExportTemplates/importer", Form(Encoding.UTF8.GetBytes(SampleExportTemplate), "r.xml"));
            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
            Assert.StartsWith("Invalid file format", await invalid.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ConsumablesAreListedAndExported()
        {
            var client = Client();
            await NewPlate(client, "PL-" + Guid.NewGuid().ToString("N"));
            var catalog = await Json(await client.GetAsync("/api/Consumables/catalogsampleconsumptions"));
            // Checks for at least 2 rather than exactly 2, because samples from other tests share
            // this catalog number in the same database.
            Assert.Contains(catalog["Rows"], r => (string)r["CatalogNumber"] == "AS1290" && (int)r["Count"] >= 2);
            Assert.Equal(new[] { "CatalogNumber", "LotNumber", "Count" }, (await Json(await client.GetAsync("/api/Consumables/cartridgeconsumptions")))["ColumnNames"].Select(c => (string)c));
            Assert.Equal(new[] { "TipType", "Count" }, (await Json(await client.GetAsync("/api/Consumables/tipconsumptions")))["ColumnNames"].Select(c => (string)c));

            // The export type and extension come from the query; the result is a workbook of four
            // named sheets.
            var export = await client.PostAsync("/api/Consumables/exporter?fromDate=2020-01-01&type=OpenXMLWorkbook&extension=xlsx", null);
            Assert.Equal(new[] { "Date Range", "Maxwell", "Tips", "Other Valvabex Products" }, SheetNames(await export.Content.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task AManualPlateBecomesARun()
        {
            var client = Client();
            var plate = "PL-" + Guid.NewGuid().ToString("N");
            var runID = await NewPlate(client, plate);
            var run = await Json(await client.GetAsync($"/api/Runs/{runID}"));
            Assert.Equal("Plate", (string)run["RunType"]);
            // The run's user is the name sent in the Client header.
            Assert.Equal("tester", (string)run["User"]);
            // Samples are listed in well order, S1 then S2.
            Assert.Equal(new[] { plate + "-S1", plate + "-S2" }, run["SampleTable"].Select(s => (string)s["SampleID"]));
            Assert.Equal(new DateTime(2026, 12, 31), (DateTime)run["SampleTable"][0]["ExpirationDate"]);
        }

        [Fact]
        public async Task RunsAreListedReadExportedAndReported()
        {
            var client = Client();
            var plate = "PL-" + Guid.NewGuid().ToString("N");
            var runID = await NewPlate(client, plate);
            // An unknown run ID answers NotFound.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Runs/{Guid.NewGuid()}")).StatusCode);

            await ImportTemplate(client, "RunExport", "list.xml", RunExportTemplate);
            var export = await client.PostAsync($"/api/Runs/{runID}/exporter?template=list.xml", null);
            // The template's filename placeholder is replaced by the plate barcode, then the txt
            // extension is appended.
            Assert.Equal($"Run_{plate}.txt", export.Content.Headers.ContentDisposition.FileName);
            // A header line, then one line per sample joined by the semicolon delimiter. Carriage
            // returns are stripped so the check does not depend on line endings.
            Assert.Equal($"Well;Sample\n1;{plate}-S1\n2;{plate}-S2\n", (await export.Content.ReadAsStringAsync()).Replace("\r", ""));

            var report = await client.PostAsync($"/api/Runs/{runID}/reporter", null);
            // The run report is a workbook of four named sheets.
            Assert.Equal(new[] { "General", "Variant Variables", "Samples", "Consumables" }, SheetNames(await report.Content.ReadAsByteArrayAsync()));

            var runs = await client.PostAsync("/api/Runs/exporter?fromDate=2020-01-01", null);
            using (var workbook = new XLWorkbook(new MemoryStream(await runs.Content.ReadAsByteArrayAsync())))
            {
                var sheet = workbook.Worksheet(1);
                Assert.Equal("RunType", sheet.Cell(1, 1).GetString());
                // Every run these tests create comes from NewPlate, so the first data row has type
                // Plate whatever the row order.
                Assert.Equal("Plate", sheet.Cell(2, 1).GetString());
            }
        }

        [Fact]
        public async Task SamplesAreListedWithATemplateAndExportedFiltered()
        {
            var client = Client();
            var plate = "PL-" + Guid.NewGuid().ToString("N");
            await NewPlate(client, plate);
            await ImportTemplate(client, "SampleExport", "plates.xml", SampleExportTemplate);

            // The repeated sampleIDs parameter selects both samples; templateFilename limits the
            // columns to those in the template.
            var list = await Json(await client.GetAsync($"/api/Samples?sampleIDs={plate}-S1&sampleIDs={plate}-S2&templateFilename=plates.xml"));
            Assert.Equal(new[] { "SampleID", "LotNumber" }, list["ColumnNames"].Select(c => (string)c));
            Assert.Equal(2, list["Rows"].Count());

            // The filter is written in lower case ("-s2") yet is expected to keep only S2, so the
            // filter ignores case.
            var export = await client.PostAsync($"/api/Samples/exporter?sampleIDs={plate}-S1&sampleIDs={plate}-S2&filter={plate}-s2&exporter=CSV&fileExtension=csv", null);
            var lines = (await export.Content.ReadAsStringAsync()).Replace("\r", "").TrimEnd().Split('\n');
            // The CSV holds a header line plus the one sample left after filtering.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith($"{plate}-S2,AS1290,LOT7,", lines[1]);
            // The exported row also carries the run type, Plate.
            Assert.Contains(",Plate,", lines[1]);
        }

        [Fact]
        public async Task VersionIsReadAndLogsAreExported()
        {
            var client = Client();
            var version = await Json(await client.GetAsync("/api/Version"));
            Assert.Equal("1.0", (string)version["SchemaVersion"]);
            // The database reports a version text beginning with PostgreSQL.
            Assert.StartsWith("PostgreSQL", (string)version["DatabaseVersion"]);

            var zip = await client.PostAsync("/api/Version/logexporter", null);
            using (var archive = new ZipArchive(await zip.Content.ReadAsStreamAsync()))
            {
                // The zip must hold a log whose file name starts with "ValvabexPortal-".
                Assert.Contains(archive.Entries, e => e.Name.StartsWith("ValvabexPortal-"));
            }
        }

        [Fact]
        public async Task ARequestWithoutARoleIsRefused()
        {
            // A request without any sign-in headers answers Unauthorized.
            Assert.Equal(HttpStatusCode.Unauthorized, (await m_factory.CreateClient().GetAsync("/api/Version")).StatusCode);
            // Signed in with an empty role list, the request answers Forbidden.
            Assert.Equal(HttpStatusCode.Forbidden, (await Client("").GetAsync("/api/Version")).StatusCode);
            // A plain user cannot change connection settings; the empty body is refused with
            // Forbidden before any validation shows.
            Assert.Equal(HttpStatusCode.Forbidden, (await Client("ValvabexUsers").PutAsync("/api/Portal/connectionsettings", Body(new { }))).StatusCode);
        }
    }
}
