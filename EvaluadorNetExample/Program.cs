using System;
using System.IO;
using System.Windows.Forms;
using EvaluadorNet.Comunes;
using Microsoft.Win32;

namespace EvaluadorNetExample
{
    /// <summary>
    /// Calls the library's jobs as OPUS would: Base.xlsx is a base document with no Subject,
    /// Documento.xlsx one made by the designer (Subject "Requisitos").
    /// </summary>
    internal static class Program
    {
        private const string AddIn = @"Software\Microsoft\Office\Excel\Addins\AddinEvaluador2021.AddinModule";

        private static void Main()
        {
            var aqui = AppDomain.CurrentDomain.BaseDirectory;
            var trabajo = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "EvaluadorNetExample", "Prop1")).Parent.FullName;

            var parser = new PropuestaInfoXmlParser();
            parser.CrearCarpetaPropuestaInfo("P-001", trabajo, Path.Combine("Prop1", "Requisitos.xlsx"), Path.Combine("Prop1", "Presupuesto.xlsx"));
            Console.WriteLine("PropuestaInfo.xml, requisitos: " + parser.ObtenerPropuestaDocumentoRequisitos(Path.Combine(trabajo, "Prop1"), PaquetesConst.DocumentoRequisitosTag));

            // Nobody clicks under Xvfb: each message box is printed and closed after a second.
            var timer = new Timer { Interval = 1000 };
            timer.Tick += (s, e) => {
                foreach (Form f in Application.OpenForms) {
                    var texto = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    Console.WriteLine("  [" + f.Text + "] " + (texto != null ? texto.GetValue(f) : null));
                    f.Close();
                    break;
                }
            };
            timer.Start();

            // The add-in's installer registers it; the example does it for the run and removes it after.
            Registry.CurrentUser.CreateSubKey(AddIn).Close();
            var nuevo = Path.Combine(trabajo, "Prop1", "Requisitos.xlsx");
            File.Delete(nuevo);
            Console.WriteLine("Crear desde la base:");
            var disenador = new BookDesignerExcel(nuevo, Path.Combine(aqui, "Base.xlsx"), "Requisitos", "Server=127.0.0.1;Database=opus", true);
            disenador.Show();
            Console.WriteLine("  Subject " + Subject(disenador) + ", copia " + File.Exists(nuevo));
            Console.WriteLine(File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Jalrerex", "2021", "DocumentDesignerParams.xml")));
            Console.WriteLine("Abrir Documento.xlsx:");
            disenador = new BookDesignerExcel(Path.Combine(aqui, "Documento.xlsx"), null, null, "Server=127.0.0.1;Database=opus", false);
            disenador.Show();
            Console.WriteLine("  Subject " + Subject(disenador));
            Console.WriteLine("Abrir Base.xlsx (sin Subject):");
            new BookDesignerExcel(Path.Combine(aqui, "Base.xlsx"), null, null, "Server=127.0.0.1;Database=opus", false).Show();
            Registry.CurrentUser.DeleteSubKeyTree(AddIn);
            Console.WriteLine("Sin el complemento registrado:");
            new BookDesignerExcel(nuevo, Path.Combine(aqui, "Base.xlsx"), "Requisitos", "", true).Show();
        }

        /// <summary>
        /// The workbook's interop type is embedded in the library, so it is read through reflection.
        /// </summary>
        private static object Subject(BookDesignerExcel disenador)
        {
            var workbook = typeof(BookDesignerExcel).GetProperty("workbook");
            return workbook.PropertyType.GetProperty("Subject").GetValue(workbook.GetValue(disenador));
        }
    }
}
