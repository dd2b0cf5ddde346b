/*
 * Writes cell values into a workbook and triggers a model refresh through a hidden admin form.
 * Both public methods first get that form from GetAdminUi and do nothing if it cannot be created.
 * WriteValuesToSheet writes and saves under the workbook lock before clicking the refresh button,
 * while RefreshModel only clicks it; both then close the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalteVan.MacroSheet
{
    public class ExternalAccess
    {
        public ExternalAccess()
        {
        }

        public void WriteValuesToSheet(Dictionary<string, string> cellsAndValues)
        {
            var adminUI = GetAdminUi;
            if (adminUI != null)
            {
                adminUI.AdminWb.GetLock();
                // Each key is used as a range reference on the first worksheet (index 0), and its
                // string is assigned as that range's value.
                foreach (var data in cellsAndValues)
                    adminUI.AdminWb.ActiveWorkbook.Worksheets[0].Range[data.Key].Value = data.Value;
                adminUI.AdminWb.ActiveWorkbook.Save();
                adminUI.AdminWb.ReleaseLock();

                //Model neu berechnen/aktualisieren
                adminUI.tsbTest.PerformClick();
                adminUI.Close();
            }
        }

        public void RefreshModel()
        {
            var adminUI = GetAdminUi;
            if (adminUI != null)
            {
                //Model neu berechnen/aktualisieren
                adminUI.tsbTest.PerformClick();
                adminUI.Close();
            }
        }

        private Forms.ExcelAdmin GetAdminUi
        {
            get
            {
                Forms.ExcelAdmin adminUI;
                try
                {
                    adminUI = new Forms.ExcelAdmin(false);
                    adminUI.ApiCall = true;
                    // Show followed by Hide takes the form through its first display and Load
                    // event without leaving it on screen.
                    adminUI.Show();
                    adminUI.Hide();
                }
                catch (Exception)
                {
                    // Any exception while building or showing the form yields null, which makes
                    // both public methods skip all work.
                    adminUI = null;
                }
                return adminUI;
            }
        }
    }
}
