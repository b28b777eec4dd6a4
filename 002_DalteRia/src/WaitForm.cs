/*
 * Shows a centred dialog with a message and a Cancel button, but no close box. Pressing Cancel
 * only sets a flag and changes the message; the code doing the work must read CancelRequested and
 * stop by itself. That code may call UpdateInfo from another thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalteRia
{
    public class WaitForm : Form
    {
        private Label lblInfo;
        private Button btnCancel;
        /// <summary>
        /// Marked volatile so a worker thread polling CancelRequested sees the write made on the UI
        /// thread.
        /// </summary>
        private volatile bool _cancelRequested;

        public bool CancelRequested => _cancelRequested;

        public WaitForm(string infoText = "Processing, please wait...")
        {
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Please wait...";

            const int MIN_WIDTH = 500;
            const int MIN_HEIGHT = 250;

            lblInfo = new Label
            {
                Text = infoText,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            Controls.Add(lblInfo);

            btnCancel = new Button { Text = "Cancel", AutoSize = true };
            Controls.Add(btnCancel);

            // The width is the wider of the label and the button plus 40 px, with a floor of 500.
            // For example, a 620 px label gives a width of 660.
            int labelWidth = Math.Max(lblInfo.PreferredWidth, btnCancel.PreferredSize.Width) + 40;
            int windowWidth = Math.Max(MIN_WIDTH, labelWidth);
            int windowHeight = Math.Max(MIN_HEIGHT, lblInfo.PreferredHeight + btnCancel.PreferredSize.Height + 60);
            ClientSize = new Size(windowWidth, windowHeight);

            lblInfo.Left = 20;
            lblInfo.Top = 30;

            btnCancel.Left = (ClientSize.Width - btnCancel.PreferredSize.Width) / 2;
            // Uses the outer window height rather than ClientSize, so the button sits 100 px above
            // the form's bottom edge.
            btnCancel.Top = Size.Height - 100;

            btnCancel.Click += (s, e) =>
            {
                _cancelRequested = true;
                btnCancel.Enabled = false;
                lblInfo.Text = "Cancelling, please wait...";
            };
        }

        public void UpdateInfo(string text)
        {
            if (lblInfo.InvokeRequired)
            {
                lblInfo.Invoke(new Action(() => lblInfo.Text = text));
            }
            else
            {
                lblInfo.Text = text;
            }
        }
    }
}
