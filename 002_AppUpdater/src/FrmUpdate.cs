/*
 * Runs UpdateService on a background thread while this window shows its status, current file and
 * percent. Each callback reaches the controls through OnUi. A failure is logged and shown, and the
 * window closes either way.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace AppUpdater
{
    /// <summary>
    /// Cửa sổ cập nhật: chạy UpdateService trên luồng nền, hiện trạng thái, tệp và tiến độ, rồi tự đóng.
    /// </summary>
    public class FrmUpdate : Form
    {
        private readonly UpdateRequest _request;
        private readonly Label lblStatus = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly Label lblFile = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 22, Minimum = 0, Maximum = 100 };

        public FrmUpdate(UpdateRequest request)
        {
            _request = request;
            Text = "Cập nhật phần mềm " + request.NewVersion;
            ClientSize = new Size(460, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Padding = new Padding(10);
            // With Dock Top the last added control ends up on top, so status, file and bar read
            // from top to bottom.
            Controls.Add(progressBar);
            Controls.Add(lblFile);
            Controls.Add(lblStatus);
            // Starting on Shown ensures the handle exists before callbacks invoke on it; as a
            // background thread, it does not keep the process alive.
            Shown += (s, e) => new Thread(RunUpdate) { IsBackground = true }.Start();
        }

        private void RunUpdate()
        {
            var service = new UpdateService(
                status => OnUi(() => lblStatus.Text = status),
                progress => OnUi(() => progressBar.Value = Math.Max(0, Math.Min(100, progress))),
                file => OnUi(() => lblFile.Text = file));
            try
            {
                service.Execute(_request);
            }
            catch (Exception ex)
            {
                Logger.Error("Cập nhật thất bại.", ex);
                OnUi(() => MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error));
            }
            OnUi(Close);
        }

        private void OnUi(Action action)
        {
            // Updates after disposal are dropped, and Invoke makes the worker wait until the UI
            // thread has run the action.
            if (IsDisposed) return;
            if (InvokeRequired) Invoke(action);
            else action();
        }
    }
}
