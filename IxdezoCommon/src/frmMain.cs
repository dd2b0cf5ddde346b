using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ixdezo.Common;

/// <summary>
/// The main window of a program: new, open and save a case file (extension: the program's short
/// name; a new case takes its information in the program's frmCase), the program's data forms (each
/// other form with a constructor taking only the case), its runs (the program's frmRun), running the
/// model for a run and showing its output, the model view and the data request forms the program
/// hands in.
/// </summary>
public class frmMain : Form
{
    const BindingFlags AnyConstructor = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>The Read sheet's cell that holds the address of a run's output region.</summary>
    const string RunOutputRegion = "B1";

    readonly string _app;
    readonly Type _model;
    readonly Type _runForm, _caseForm;
    readonly MenuStrip mnuMain = new MenuStrip();
    readonly ToolStripMenuItem mnuDataRequest1 = new ToolStripMenuItem("Print Data Request Form 1"),
        mnuDataRequest2 = new ToolStripMenuItem("Print Data Request Form 2");
    readonly ListBox lstRuns = new ListBox();
    IniTree _colMain;
    string _fileName;

    public frmMain(string ssFilename, string app, Type model)
    {
        _app = app;
        _model = model;
        Spreadsheet.Instance = new Spreadsheet(ssFilename);
        Type[] appTypes = Util.AppAssembly?.GetTypes() ?? new Type[0];
        // A program without a run form (Munipay) edits a run through its options form.
        _runForm = appTypes.FirstOrDefault(type => type.Name == "frmRun")
            ?? appTypes.FirstOrDefault(type => type.Name == "frmOptions");
        _caseForm = appTypes.FirstOrDefault(type => type.Name == "frmCase");

        Font = new Font("Segoe UI", 9.75F);
        ClientSize = new Size(520, 360);
        var mnuFile = new ToolStripMenuItem("&File");
        mnuFile.DropDownItems.Add("&New Case", null, (s, e) => NewCase(true));
        mnuFile.DropDownItems.Add("&Open Case...", null, (s, e) => OpenCase());
        mnuFile.DropDownItems.Add("&Save Case", null, (s, e) => SaveCase(_fileName));
        mnuFile.DropDownItems.Add("Save Case &As...", null, (s, e) => SaveCase(null));
        mnuFile.DropDownItems.Add("E&xit", null, (s, e) => Close());
        var mnuData = new ToolStripMenuItem("&Data");
        foreach (Type form in appTypes.Where(type => IsDataForm(type) && type != _caseForm).OrderBy(type => type.Name))
            mnuData.DropDownItems.Add(FormTitle(form), null, (s, e) => ShowCaseForm(work => (Form)Activator.CreateInstance(form, AnyConstructor, null, new object[] { work }, null)));
        var mnuRun = new ToolStripMenuItem("&Run");
        mnuRun.DropDownItems.Add("&New Run...", null, (s, e) => NewRun());
        mnuRun.DropDownItems.Add("&Edit Run...", null, (s, e) => EditRun(SelectedRun));
        mnuRun.DropDownItems.Add("&Delete Run", null, (s, e) => DeleteRun(SelectedRun));
        mnuRun.DropDownItems.Add("&Run Model...", null, (s, e) => RunModel(SelectedRun));
        mnuRun.DropDownItems.Add("&View Model...", null, (s, e) => ViewModel(SelectedRun));
        var mnuHelp = new ToolStripMenuItem("&Help");
        mnuDataRequest1.Click += (s, e) => PrintDataRequestForm(PrintDataRequestFormHandler1);
        mnuDataRequest2.Click += (s, e) => PrintDataRequestForm(PrintDataRequestFormHandler2);
        mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { mnuDataRequest1, mnuDataRequest2 });
        mnuMain.Items.AddRange(new ToolStripItem[] { mnuFile, mnuData, mnuRun, mnuHelp });

        var lblRuns = new Label { Text = "Runs:", Location = new Point(12, 36), AutoSize = true };
        lstRuns.SetBounds(12, 60, 340, 280);
        lstRuns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        lstRuns.DoubleClick += (s, e) => EditRun(SelectedRun);
        Controls.Add(lblRuns);
        Controls.Add(lstRuns);
        int top = 60;
        foreach (var (text, action) in new (string, Action)[] { ("NEW RUN", NewRun), ("EDIT RUN", () => EditRun(SelectedRun)), ("DELETE RUN", () => DeleteRun(SelectedRun)), ("RUN MODEL", () => RunModel(SelectedRun)) })
        {
            var button = new Button { Text = text, Bounds = new Rectangle(368, top, 140, 29), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            button.Click += (s, e) => action();
            Controls.Add(button);
            top += 37;
        }
        Controls.Add(mnuMain);
        MainMenuStrip = mnuMain;
        NewCase();
    }

    /// <summary>Opens the program's first data request form; shown in the Help menu when set.</summary>
    public Action<Form> PrintDataRequestFormHandler1 { get; set; }

    public Action<Form> PrintDataRequestFormHandler2 { get; set; }

    /// <summary>The open case.</summary>
    public IniTree Case => _colMain;

    internal string SelectedRun => lstRuns.SelectedItem as string;

    static bool IsDataForm(Type type) =>
        type.IsSubclassOf(typeof(BaseForm)) && !type.IsAbstract && type.GetConstructor(AnyConstructor, null, new[] { typeof(IniTree) }, null) != null;

    /// <summary>"frmPhase2Tax" reads "Phase 2 Tax".</summary>
    static string FormTitle(Type type) => Regex.Replace(Regex.Replace(type.Name, "^frm", ""), "(?<=[a-z])(?=[A-Z0-9])|(?<=[0-9])(?=[A-Z])", " ");

    protected override void OnLoad(EventArgs e)
    {
        mnuDataRequest1.Visible = PrintDataRequestFormHandler1 != null;
        mnuDataRequest2.Visible = PrintDataRequestFormHandler2 != null;
        foreach (ToolStripMenuItem menu in mnuMain.Items)
            menu.Visible = menu.DropDownItems.Cast<ToolStripItem>().Any(item => item.Available);
        if (Util.StartupCase != null)
            OpenCase(Util.StartupCase);
        base.OnLoad(e);
    }

    void ShowCaption()
    {
        Text = _app.ToUpper() + " - " + (_fileName == null ? "Untitled" : Path.GetFileName(_fileName));
        lstRuns.Items.Clear();
        lstRuns.Items.AddRange(_colMain[Constants.RUNS_SEC].SectionNames.ToArray());
        if (lstRuns.Items.Count > 0)
            lstRuns.SelectedIndex = lstRuns.Items.Count - 1;
    }

    /// <summary>
    /// Starts an untitled case. With askInformation (File > New Case) the program's case form asks
    /// for the case's information first; Cancel there keeps the open case.
    /// </summary>
    internal void NewCase(bool askInformation = false)
    {
        var work = new IniTree();
        if (askInformation && _caseForm != null)
        {
            using (var form = (Form)Activator.CreateInstance(_caseForm, AnyConstructor, null, new object[] { work }, null))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }
        }
        _colMain = work;
        _fileName = null;
        ShowCaption();
    }

    void OpenCase()
    {
        using (var dialog = new OpenFileDialog { Filter = $"Case files (*.{_app})|*.{_app}" })
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
                OpenCase(dialog.FileName);
        }
    }

    internal void OpenCase(string fileName)
    {
        _colMain = IniTree.Load(fileName);
        _fileName = fileName;
        ShowCaption();
    }

    /// <summary>Saves the case to fileName; without one, asks where.</summary>
    internal void SaveCase(string fileName)
    {
        if (fileName == null)
        {
            using (var dialog = new SaveFileDialog { Filter = $"Case files (*.{_app})|*.{_app}", DefaultExt = _app })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                fileName = dialog.FileName;
            }
        }
        _colMain.Save(fileName);
        _fileName = fileName;
        ShowCaption();
    }

    /// <summary>Shows a form on a copy of the case; the copy becomes the case only when the form closes with OK.</summary>
    internal bool ShowCaseForm(Func<IniTree, Form> create)
    {
        IniTree work = _colMain.Clone();
        using (Form form = create(work))
        {
            if (form.ShowDialog(this) != DialogResult.OK)
                return false;
        }
        _colMain = work;
        ShowCaption();
        return true;
    }

    internal void NewRun()
    {
        int number = 1;
        while (_colMain[Constants.RUNS_SEC].SectionNames.Contains("Run " + number))
            number++;
        EditRun("Run " + number);
    }

    internal void EditRun(string run)
    {
        if (run != null && _runForm != null)
            ShowCaseForm(work => (Form)Activator.CreateInstance(_runForm, AnyConstructor, null, new object[] { work, run }, null));
    }

    internal void DeleteRun(string run)
    {
        if (run == null)
            return;
        _colMain[Constants.RUNS_SEC].Remove((Section)run);
        ShowCaption();
    }

    /// <summary>Loads the case and run into the model and shows the run's output.</summary>
    internal void RunModel(string run)
    {
        if (run == null)
            return;
        var spec = new OutputSpec
        {
            SummaryRegion = RunOutputRegion,
            Title = Text + ": " + run,
            SingleRun = true,
            HideGridLines = true
        };
        using (var output = new frmOutput(_colMain, new[] { spec }, 0, run))
            output.ShowDialog(this);
    }

    void ViewModel(string run)
    {
        if (run == null)
            return;
        using (var form = (Form)Activator.CreateInstance(_model, _colMain, run))
            form.ShowDialog(this);
    }

    void PrintDataRequestForm(Action<Form> handler)
    {
        try
        {
            handler(this);
        }
        catch (Exception error)
        {
            MessageBox.Show(this, error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
