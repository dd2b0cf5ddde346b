using SolidWorks.Interop.sldworks;
using TalteVan.MacroSheet;

namespace TalteVan
{
    /// <summary>
    /// The add-in the CAD program loads: on connect it hands the application to MacroSheetMain and
    /// offers the four commands; on disconnect it drops them and the MacroSheetMain instance.
    /// </summary>
    public class TalteVanAddin : ISwAddin
    {
        private SldWorks _swApp;

        public bool ConnectToSW(object thisSw, int cookie)
        {
            _swApp = (SldWorks)thisSw;
            MacroSheetMain.GetInstance().SetSwApp(_swApp);
            _swApp.AddCommand(this, "MacroSheet Admin", nameof(RunAdminUi));
            _swApp.AddCommand(this, "MacroSheet", nameof(RunUserUi));
            _swApp.AddCommand(this, "Part Exchange", nameof(RunPartExchangeUi));
            _swApp.AddCommand(this, "Options", nameof(RunOptionsUi));
            return true;
        }

        public bool DisconnectFromSW()
        {
            _swApp.RemoveCommands(this);
            MacroSheetMain.GetInstance().DestroyInstance();
            return true;
        }

        public void RunAdminUi() { MacroSheetMain.GetInstance().RunAdminUi(); }
        public void RunUserUi() { MacroSheetMain.GetInstance().RunUserUi(); }
        public void RunPartExchangeUi() { MacroSheetMain.GetInstance().RunPartExchangeUi(); }
        public void RunOptionsUi() { MacroSheetMain.GetInstance().RunOptionsUi(); }
    }
}
