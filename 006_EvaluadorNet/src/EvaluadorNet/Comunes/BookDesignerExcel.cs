/*
 * Opens Excel to design a workbook: Show enables the designer add-in in the registry, writes the
 * designer parameters to an XML file, starts Excel, then reopens an existing workbook or builds
 * one from a base copy. The workbook's Subject carries the document type, and an opened workbook
 * with an empty Subject is closed unsaved. The add-in is disabled again in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JalreRex.Commons.Services;
using Microsoft.Win32;

namespace EvaluadorNet.Comunes {
    public class BookDesignerExcel {
        private const string errorAbrirDocAddIn = "No ha sido posible abrir el archivo; ya que, éste no fue creado con el Evaluador de Propuestas.";
		
        /// <summary>
        /// Set by whichever open helper Show calls.
        /// </summary>
        public Excel._Workbook workbook { get;  set; }
		/// <summary>
		/// Assigned in Show before either open helper runs, since both call App.Workbooks.
		/// </summary>
		private  Excel._Application App;
		private string pathNewDocument, pathBaseDocument, documentType;
		private string connectionString;
		private bool mostrarPanel;
	    /// <summary>
	    /// Static and only incremented, so the third Show in a process that reaches the caption
	    /// names its window "(3)".
	    /// </summary>
	    private static int index;

        public BookDesignerExcel(string pathNewDocument, string pathBaseDocument, string documentType, string connectionString, bool mostrarPanel) {
            this.pathNewDocument = pathNewDocument;
            this.pathBaseDocument = pathBaseDocument;
            this.documentType = documentType;
            this.connectionString = connectionString;
            this.mostrarPanel = mostrarPanel;
        }

        public void Show() {
            // A null path or a missing add-in key skips everything, including the finally below.
            if (pathNewDocument != null && ActivaAddInDesigner(true)) {
                Excel.Application xapp = null;
                try {
                    var reg = new DocumentDesignerParams();
                    reg.TipoDocumento = documentType;
                    reg.ConnectionString = connectionString;
                    reg.MostrarPanel = mostrarPanel;
                    // Rewritten on every Show, before Excel is started.
                    var pathParams = Path.Combine(@"Jalrerex\2021", "DocumentDesignerParams.xml");
                    pathParams = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), pathParams);
                    XmlSerializationService.Serialize(pathParams, reg);
                    
                    Type type = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                    // Under Mono, creating a COM object by CLSID aborts the process, so the office
                    // stand-in (stubs/Office) is started there instead.
                    xapp = (Excel.Application)(Type.GetType("Mono.Runtime") != null ? Office.ExcelApplication.Start() : Activator.CreateInstance(type));
                    xapp.Caption = string.Format("Diseñador de OPUS ({0})", ++index);
                    Application.DoEvents();
                    xapp.Visible = true;
                    xapp.UserControl = true;
                    Application.DoEvents();
                    App = xapp;
                    // An empty type means editing an existing workbook; otherwise one is built
                    // from the base document.
                    if (string.IsNullOrEmpty(documentType)) {
                        if (string.IsNullOrEmpty(this.AbrirDocumento(pathNewDocument))) {
                            MessageBox.Show(errorAbrirDocAddIn, @"Evaluador", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // Closes the rejected workbook without saving it.
                            workbook.Close(false, Type.Missing, Type.Missing);
                        }
                    } else {
                        this.CrearDocumento(pathNewDocument, pathBaseDocument, documentType);
                    }
                }
                catch (Exception ex) {
                    // Failures, including those rethrown by CrearDocumento, end here with the full
                    // exception text.
                    MessageBox.Show(@"Ocurrio el siguiente error al mostrar el diseñador : " + ex.ToString(), @"Error en OPUS", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                } finally {
                    // The stand-in is no COM object, and releasing it would throw.
                    if (xapp != null && Marshal.IsComObject(xapp))
                        Marshal.ReleaseComObject(xapp);
                    // Keeps the add-in enabled only while Show runs.
                    ActivaAddInDesigner(false);
                }
            }
        }
		
        private void CrearDocumento(string pathNuevoDoc, string pathDocBase, string tipoDocumento) {
            try {
                var directorio = pathNuevoDoc;
                // An existing file at the new path is reopened as is, not replaced by the base
                // copy.
                if (!File.Exists(directorio))
                    File.Copy(pathDocBase, directorio);
                Application.DoEvents();
                workbook = App.Workbooks.Open(directorio, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false);
                Application.DoEvents();
                // This stamp is what lets a later AbrirDocumento accept the workbook.
                workbook.Subject = tipoDocumento;
                if (!string.IsNullOrEmpty(pathDocBase)) {
                    App.DefaultFilePath = pathDocBase;
                }
            }
            catch (Exception) {
                throw;
            }
        }

        private string AbrirDocumento(string path) {
            workbook = App.Workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false);
            // Show treats a null or empty Subject as a workbook not made by the designer.
            return workbook.Subject;
        }

        private bool ActivaAddInDesigner(bool enabled) {
            string keyName = System.IO.Path.Combine(@"Software\Microsoft\Office\Excel\Addins", "AddinEvaluador2021.AddinModule");
            // Opened under HKEY_CURRENT_USER, so only the current Windows user's setting changes.
            RegistryKey Key = Registry.CurrentUser.OpenSubKey(keyName, true);
            if (Key == null) {
                MessageBox.Show(@"El diseñador de libros del evaluador de propuestas no se encuentra instalado. El diseñador no se ejecutará correctamente", Application.ProductName);
                return false;
            }
            // Writes 3 to enable and 0 to disable.
            Key.SetValue("LoadBehavior", enabled ? 3 : 0);
            return true;
        }
    }
}
