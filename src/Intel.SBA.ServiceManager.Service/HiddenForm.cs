/*
 * An invisible, borderless, minimized form that subscribes the given callbacks to system
 * time-change and session-end events when it loads and removes them when it closes.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Intel.SBA.ServiceManager.Service
{
    internal class HiddenForm : Form
    {
        private readonly EventHandler _onTimeChanged;
        private readonly SessionEndedEventHandler _onSessionEnd;
        public HiddenForm(EventHandler onTimeChanged, SessionEndedEventHandler onSessionEnd)
        {
            InitializeComponent();
            _onTimeChanged = onTimeChanged;
            _onSessionEnd = onSessionEnd;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(0, 0);
            FormBorderStyle = FormBorderStyle.None;
            Name = "HiddenForm";
            Text = "HiddenForm";
            WindowState = FormWindowState.Minimized;
            ShowInTaskbar = false;
            Load += HiddenFormLoad;
            FormClosing += HiddenFormFormClosing;
            ResumeLayout(false);

        }

        private void HiddenFormLoad(object sender, EventArgs e)
        {
            SystemEvents.TimeChanged += _onTimeChanged;
            SystemEvents.SessionEnded += _onSessionEnd;
        }

        private void HiddenFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Removing the handlers on close stops the static SystemEvents from holding these
            // delegates after the form is gone.
            SystemEvents.TimeChanged -= _onTimeChanged;
            SystemEvents.SessionEnded -= _onSessionEnd;
        }
    }
    }
