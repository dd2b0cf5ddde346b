/*
 * Exercises BookDesignerExcel.Show and PropuestaInfoXmlParser against real per-user state: an
 * add-in registry key, a parameters file under the common application data folder, and workbooks
 * written with NPOI into a temporary folder. Fields set at construction record what existed before
 * the test, so Dispose can put it back. Show is judged by the captions of the message boxes it
 * raises, which a timer closes, and by the Subject of its workbook, read through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using EvaluadorNet.Comunes;
using Microsoft.Win32;
using NPOI.XSSF.UserModel;
using Xunit;

namespace EvaluadorNet.Tests
{
    /// <summary>
    /// The designer's tests share the registry key and the settings file, so they stay in one class
    /// and run one after another; each cleans what it wrote.
    /// </summary>
    public class EvaluadorNetTests : IDisposable
    {
        /// <summary>
        /// A key below HKEY_CURRENT_USER. Show reports the add-in as not installed when Registrar
        /// has not run, and its LoadBehavior value is read after Show.
        /// </summary>
        private const string AddIn = @"Software\Microsoft\Office\Excel\Addins\AddinEvaluador2021.AddinModule";
        private static readonly string Jalrerex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Jalrerex");
        private static readonly string Params = Path.Combine(Jalrerex, "2021", "DocumentDesignerParams.xml");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder,
        /// created as the field is initialised.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Both of these are taken before the test writes anything. Dispose uses them to choose
        /// between removing the folder, restoring the old bytes or deleting the file.
        /// </summary>
        private readonly bool jalrerexExistia = Directory.Exists(Jalrerex);
        private readonly byte[] paramsPrevios = File.Exists(Params) ? File.ReadAllBytes(Params) : null;
        /// <summary>
        /// The shortest prefix of AddIn that was missing before Registrar ran. It is null when
        /// Registrar never ran or every key already existed.
        /// </summary>
        private string claveCreada;

        public void Dispose()
        {
            // Deleting the tree from the first missing key removes everything Registrar created
            // and nothing that existed before. false suppresses the exception when the key is
            // already gone.
            if (claveCreada != null)
                Registry.CurrentUser.DeleteSubKeyTree(claveCreada, false);
            // Removing a folder the test created also removes Params inside it. Otherwise the
            // earlier file is restored, or a file the test created is deleted.
            if (!jalrerexExistia && Directory.Exists(Jalrerex))
                Directory.Delete(Jalrerex, true);
            else if (paramsPrevios != null)
                File.WriteAllBytes(Params, paramsPrevios);
            else if (File.Exists(Params))
                File.Delete(Params);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PropuestaInfo_SeEscribeEnLaCarpetaYSeLeeDeVuelta()
        {
            Directory.CreateDirectory(Path.Combine(dir, "Prop1"));
            var parser = new PropuestaInfoXmlParser();
            // The documents are passed as paths relative to dir, but they are read back as bare
            // file names.
            parser.CrearCarpetaPropuestaInfo("P-7", dir, Path.Combine("Prop1", "req.xlsx"), Path.Combine("Prop1", "pres.xlsx"));
            Assert.Equal("req.xlsx", parser.ObtenerPropuestaDocumentoRequisitos(Path.Combine(dir, "Prop1"), PaquetesConst.DocumentoRequisitosTag));
            Assert.Equal("pres.xlsx", parser.ObtenerPropuestaDocumentoRequisitos(Path.Combine(dir, "Prop1"), PaquetesConst.DocumentoPresupuestoTag));
        }

        [Fact]
        public void Show_CreaElDocumentoDesdeLaBaseConSubjectYEscribeLosParametros()
        {
            Registrar();
            var nuevo = Path.Combine(dir, "nuevo.xlsx");
            // Builds a new document from a base workbook that has no Subject. The last three
            // arguments are expected to reappear in the parameters file.
            var disenador = new BookDesignerExcel(nuevo, Libro("base.xlsx", null), "Requisitos", "Server=x", true);
            // An empty list means Show raised no message box.
            Assert.Empty(Mensajes(disenador.Show));
            Assert.True(File.Exists(nuevo));
            Assert.Equal("Requisitos", Subject(disenador));
            DocumentDesignerParams leido;
            using (var reader = XmlReader.Create(Params))
                leido = (DocumentDesignerParams)new DataContractSerializer(typeof(DocumentDesignerParams)).ReadObject(reader);
            Assert.Equal(new object[] { "Requisitos", "Server=x", true }, new object[] { leido.TipoDocumento, leido.ConnectionString, leido.MostrarPanel });
            // LoadBehavior is reset to 0 even after a successful Show.
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey(AddIn).GetValue("LoadBehavior"));
        }

        [Fact]
        public void Show_AbreUnDocumentoExistenteDelEvaluador()
        {
            Registrar();
            // Opens a workbook whose Subject is already "Presupuesto", with no base file and no
            // document type.
            var disenador = new BookDesignerExcel(Libro("doc.xlsx", "Presupuesto"), null, null, "Server=x", false);
            Assert.Empty(Mensajes(disenador.Show));
            Assert.Equal("Presupuesto", Subject(disenador));
        }

        [Fact]
        public void Show_RechazaUnDocumentoSinSubject()
        {
            Registrar();
            var disenador = new BookDesignerExcel(Libro("ajeno.xlsx", null), null, null, "Server=x", false);
            // A workbook with no Subject is refused with a box captioned "Evaluador".
            Assert.Equal(new[] { "Evaluador" }, Mensajes(disenador.Show));
        }

        [Fact]
        public void Show_SinElComplementoAvisaQueNoEstaInstaladoYNoEscribeNada()
        {
            // Registrar is skipped here, so Show raises the box captioned with the product name
            // and writes no document.
            var disenador = new BookDesignerExcel(Path.Combine(dir, "nuevo.xlsx"), Libro("base.xlsx", null), "Requisitos", "Server=x", true);
            Assert.Equal(new[] { Application.ProductName }, Mensajes(disenador.Show));
            Assert.False(File.Exists(Path.Combine(dir, "nuevo.xlsx")));
        }

        [Fact]
        public void Show_ConUnErrorLoInformaYApagaElComplemento()
        {
            Registrar();
            // A base file that does not exist makes Show fail. It reports "Error en OPUS" and
            // still resets LoadBehavior.
            var disenador = new BookDesignerExcel(Path.Combine(dir, "nuevo.xlsx"), Path.Combine(dir, "no-existe.xlsx"), "Requisitos", "Server=x", true);
            Assert.Equal(new[] { "Error en OPUS" }, Mensajes(disenador.Show));
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey(AddIn).GetValue("LoadBehavior"));
        }

        /// <summary>
        /// Registers the add-in as its installer would, and keeps the first key that was missing
        /// so Dispose removes all that was written.
        /// </summary>
        private void Registrar()
        {
            var ruta = "";
            foreach (var parte in AddIn.Split('\\'))
            {
                // Builds each prefix in turn: "Software", then "Software\Microsoft", and so on. If
                // ...\Office exists but ...\Office\Excel does not, claveCreada becomes
                // "Software\Microsoft\Office\Excel".
                ruta = ruta.Length == 0 ? parte : ruta + "\\" + parte;
                // The null check keeps the first missing prefix, including across repeated calls
                // in one test.
                if (claveCreada == null && Registry.CurrentUser.OpenSubKey(ruta) == null)
                    claveCreada = ruta;
            }
            // CreateSubKey creates every missing level. Close releases the handle at once.
            Registry.CurrentUser.CreateSubKey(AddIn).Close();
        }

        private string Libro(string nombre, string subject)
        {
            var path = Path.Combine(dir, nombre);
            var libro = new XSSFWorkbook();
            libro.CreateSheet("Hoja1");
            // Passing null is how the tests build a workbook that has no Subject.
            libro.GetProperties().CoreProperties.Subject = subject;
            using (var stream = File.Create(path))
                libro.Write(stream);
            return path;
        }

        /// <summary>
        /// Runs the call, closing each message box that it shows and returning their captions.
        /// </summary>
        private static List<string> Mensajes(Action accion)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks through the message loop, which a modal dialog keeps
            // running, so ticks arrive while accion is blocked. Every 100 ms a tick records and
            // closes at most one open form.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => {
                    foreach (Form f in Application.OpenForms) {
                        captions.Add(f.Text);
                        f.Close();
                        break;
                    }
                };
                timer.Start();
                accion();
            }
            // The captions are returned in the order the forms were closed.
            return captions;
        }

        private static object Subject(BookDesignerExcel disenador)
        {
            // GetProperty with no binding flags finds only a public instance property named
            // "workbook". Its own public Subject property is then read.
            var workbook = typeof(BookDesignerExcel).GetProperty("workbook");
            return workbook.PropertyType.GetProperty("Subject").GetValue(workbook.GetValue(disenador));
        }
    }
}
