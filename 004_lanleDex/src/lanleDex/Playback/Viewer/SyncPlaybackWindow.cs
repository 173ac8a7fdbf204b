/*
 * Builds one window over every feed in Program.Info. Each feed gets a grid pane that shows its own
 * images, and one control bar drives a SyncPlayback that moves all feeds to the same time. Errors
 * from any feed stop the shared playback and are shown. Closing the window stops the playback,
 * detaches it from the control and disposes it, which disposes the feeds too.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace lanleDex.Playback.Viewer {
    /// <summary>
    /// Plays several sources together: a pane each, titled with its feed name, and one control
    /// driving them all.
    /// </summary>
    internal class SyncPlaybackWindow : Form {
        private SyncPlayback playback;

        public SyncPlaybackWindow() {
            InitializeComponent();
            Icon = Properties.Resources.application;
        }

        private void SyncPlaybackWindow_Load(object sender, EventArgs e) {
            try {
                Text = String.Join(", ", Program.Info.Select(info => info.FeedName)) + " - Synchronised playback";
                var sources = new List<Playback>();
                // A grid of panes, as near square as they go.
                Panes.ColumnCount = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(Program.Info.Count)));
                // Columns are the square root of the feed count rounded up, and rows are the count
                // divided by the columns rounded up: five feeds give 3 columns and (5 + 2) / 3 = 2
                // rows; with no feeds both stay at 1.
                Panes.RowCount = Math.Max(1, (Program.Info.Count + Panes.ColumnCount - 1) / Panes.ColumnCount);
                for(int i = 0; i < Panes.ColumnCount; i++) Panes.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / Panes.ColumnCount));
                for(int i = 0; i < Panes.RowCount; i++) Panes.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / Panes.RowCount));
                foreach(PlaybackInfo info in Program.Info) {
                    Playback source = info.CreatePlayback();
                    sources.Add(source);
                    var image = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, Name = "Image" + sources.Count };
                    var pane = new GroupBox { Dock = DockStyle.Fill, Text = info.FeedName, Name = "Pane" + sources.Count };
                    pane.Controls.Add(image);
                    Panes.Controls.Add(pane);
                    // Each iteration's lambda captures its own source and image, so a feed's new
                    // frame goes only to that feed's pane.
                    source.NewImage += (s, args) => image.Image = source.GetImage();
                    source.PlayException += playback_PlayException;
                }

                playback = new SyncPlayback(sources);
                playback.LoadingFinished += playback_LoadingFinished;
                PlaybackControls.Playback = playback;
                // The control and the LoadingFinished handler are both in place before the
                // requested date is loaded.
                Program.LoadRequestedDate(playback);
            } catch(Exception ex) {
                // Any failure while building is shown and the window closes; playback may still be
                // null at that point.
                MessageBox.Show(this, "There was a problem loading the playback:\r\n" + ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        private void playback_LoadingFinished(object sender, EventArgs e) {
            if(playback.HasImages == false) {
                MessageBox.Show(this, "There is no data to play back for this date.", "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void playback_PlayException(object sender, PlayExceptionEventArgs e) {
            playback.Stop();
            MessageBox.Show(this, "An error occurred while playing:\r\n" + e.Exception.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Only an expired remote session also closes the window; after any other error it
            // stays open with playback stopped.
            if(e.Exception is RemoteSessionExpiredException) {
                Close();
            }
        }

        private void PlaybackControls_ControlException(object sender, ControlExceptionEventArgs e) {
            MessageBox.Show(this, e.Exception.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void SyncPlaybackWindow_FormClosed(object sender, FormClosedEventArgs e) {
            if(playback != null) {
                // Stop first, then detach from the control, then dispose; SyncPlayback.Dispose
                // disposes every feed as well.
                playback.Stop();
                PlaybackControls.Playback = null;
                playback.Dispose();
                playback = null;
            }
        }

        private TableLayoutPanel Panes;
        private PlaybackControl PlaybackControls;

        /// <summary>
        /// Panes is added before PlaybackControls, so the bottom-docked bar takes its strip first
        /// and the fill-docked grid gets the rest.
        /// </summary>
        private void InitializeComponent() {
            this.Panes = new TableLayoutPanel();
            this.PlaybackControls = new PlaybackControl();
            this.SuspendLayout();
            // 
            // Panes
            // 
            this.Panes.Dock = DockStyle.Fill;
            this.Panes.Name = "Panes";
            // 
            // PlaybackControls
            // 
            this.PlaybackControls.Dock = DockStyle.Bottom;
            this.PlaybackControls.Name = "PlaybackControls";
            this.PlaybackControls.ShowResizeHandle = true;
            this.PlaybackControls.ControlException += new EventHandler<ControlExceptionEventArgs>(this.PlaybackControls_ControlException);
            // 
            // SyncPlaybackWindow
            // 
            this.ClientSize = new Size(720, 540);
            this.Controls.Add(this.Panes);
            this.Controls.Add(this.PlaybackControls);
            this.MinimumSize = new Size(490, 300);
            this.Name = "SyncPlaybackWindow";
            this.Load += new EventHandler(this.SyncPlaybackWindow_Load);
            this.FormClosed += new FormClosedEventHandler(this.SyncPlaybackWindow_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
