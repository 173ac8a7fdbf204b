/*
 * A dialog that writes the frames of the day being shown, between two times, to a video file.
 * Create stops the playback and runs the generation on the UI thread. The generation asks GetCodec
 * for the frame rate and codec and reports through ShowProgress, whose DoEvents lets a Cancel
 * click set the flag it returns. SetCreating locks the inputs for the run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace lanleDex.Playback.Viewer {
    /// <summary>
    /// Makes a video file of the frames between two times of the day shown.
    /// </summary>
    internal class Video : Form {
        private readonly Playback playback;
        private bool creating;
        private bool cancelled;

        public Video(Form owner, Playback playback) {
            InitializeComponent();
            Owner = owner;
            this.playback = playback;
            DateTime time = playback.FullTime;
            StartTime.Value = time;
            // The end defaults to one second before the next midnight, which is 23:59:59 of the
            // same day.
            EndTime.Value = time.Date.AddDays(1).AddSeconds(-1);
            // Hyphens stand in the time instead of colons, which keeps the name valid as a Windows
            // file name.
            FileName.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Playback " + time.ToString("yyyy-MM-dd HH-mm-ss") + ".avi");
            Codec.SelectedIndex = 1;
        }

        private void Create_Click(object sender, EventArgs e) {
            var generation = new VideoGeneration(playback);
            generation.GetCodec += GetCodec;
            DateTime day = playback.FullTime.Date;
            SetCreating(true);
            try {
                playback.Stop();
                // Both times take only their time of day from the pickers and their date from the
                // playback. The limit is passed in bytes: 100 MB is 104,857,600, and the 2000 MB
                // maximum, 2,097,152,000, still fits in an int.
                generation.CreateVideo(day + StartTime.Value.TimeOfDay, day + EndTime.Value.TimeOfDay, FileName.Text, (int)SizeLimit.Value * 1024 * 1024, ShowProgress);
                Status.Text = cancelled ? "Cancelled." : "The video was written to " + FileName.Text;
            } catch(VideoGenerationException ex) {
                Status.Text = ex.Message;
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch(Exception ex) {
                Status.Text = ex.Message;
                MessageBox.Show(this, "The video could not be made:\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            } finally {
                SetCreating(false);
            }
        }

        /// <summary>
        /// The chosen frame rate and codec: uncompressed, or Motion JPEG.
        /// </summary>
        private bool GetCodec(ref CodecData codecData, ref int codecFramerate) {
            codecFramerate = (int)FrameRate.Value;
            if(Codec.SelectedIndex == 1) {
                // Index 1 is Motion JPEG; for Uncompressed, codecData keeps whatever the caller
                // passed in.
                codecData.FccHandler = new FourCC("MJPG");
                codecData.Quality = 7500;
            }
            return true;
        }

        private bool ShowProgress(int percent, string message) {
            // A ProgressBar throws on values outside its range, so the percentage is clamped: 120
            // shows as 100 and -5 as 0.
            Progress.Value = Math.Max(0, Math.Min(100, percent));
            Status.Text = message;
            // Pending window messages are handled here, so a Cancel click during the run sets the
            // flag that is returned.
            Application.DoEvents();
            return cancelled;
        }

        private void Cancel_Click(object sender, EventArgs e) {
            if(creating) {
                cancelled = true;
            } else {
                Close();
            }
        }

        private void SetCreating(bool on) {
            creating = on;
            if(on) {
                cancelled = false;
                Progress.Value = 0;
            }
            // Cancel is not in this list, so it stays enabled and can stop a run.
            foreach(Control control in new Control[] { StartTime, EndTime, FileName, SizeLimit, FrameRate, Codec, Create }) {
                control.Enabled = !on;
            }
        }

        private DateTimePicker StartTime;
        private DateTimePicker EndTime;
        private TextBox FileName;
        private NumericUpDown SizeLimit;
        private NumericUpDown FrameRate;
        private ComboBox Codec;
        private ProgressBar Progress;
        private Label Status;
        private Button Create;
        private Button Cancel;

        private void InitializeComponent() {
            this.StartTime = new DateTimePicker();
            this.EndTime = new DateTimePicker();
            this.FileName = new TextBox();
            this.SizeLimit = new NumericUpDown();
            this.FrameRate = new NumericUpDown();
            this.Codec = new ComboBox();
            this.Progress = new ProgressBar();
            this.Status = new Label();
            this.Create = new Button();
            this.Cancel = new Button();
            this.SuspendLayout();
            string[] labels = { "&Start", "&End", "&File", "Size &limit (MB)", "F&rame rate", "C&odec" };
            for(int i = 0; i < labels.Length; i++) {
                this.Controls.Add(new Label { Text = labels[i], Location = new Point(12, 15 + i * 27), AutoSize = true });
            }
            // 
            // StartTime, EndTime
            // 
            foreach(DateTimePicker picker in new[] { this.StartTime, this.EndTime }) {
                picker.Format = DateTimePickerFormat.Time;
                picker.ShowUpDown = true;
                picker.Size = new Size(90, 20);
            }
            this.StartTime.Location = new Point(110, 12);
            this.StartTime.Name = "StartTime";
            this.EndTime.Location = new Point(110, 39);
            this.EndTime.Name = "EndTime";
            // 
            // FileName
            // 
            this.FileName.Location = new Point(110, 66);
            this.FileName.Name = "FileName";
            this.FileName.Size = new Size(260, 20);
            // 
            // SizeLimit
            // 
            this.SizeLimit.Location = new Point(110, 93);
            this.SizeLimit.Minimum = 1;
            this.SizeLimit.Maximum = 2000;
            this.SizeLimit.Value = 100;
            this.SizeLimit.Name = "SizeLimit";
            this.SizeLimit.Size = new Size(60, 20);
            // 
            // FrameRate
            // 
            this.FrameRate.Location = new Point(110, 120);
            this.FrameRate.Minimum = 1;
            this.FrameRate.Maximum = 30;
            this.FrameRate.Value = 5;
            this.FrameRate.Name = "FrameRate";
            this.FrameRate.Size = new Size(60, 20);
            // 
            // Codec
            // 
            this.Codec.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Codec.Items.AddRange(new object[] { "Uncompressed", "Motion JPEG" });
            this.Codec.Location = new Point(110, 147);
            this.Codec.Name = "Codec";
            this.Codec.Size = new Size(140, 21);
            // 
            // Progress
            // 
            this.Progress.Location = new Point(12, 180);
            this.Progress.Name = "Progress";
            this.Progress.Size = new Size(358, 16);
            // 
            // Status
            // 
            this.Status.AutoEllipsis = true;
            this.Status.Location = new Point(12, 200);
            this.Status.Name = "Status";
            this.Status.Size = new Size(358, 16);
            // 
            // Create
            // 
            this.Create.Location = new Point(214, 224);
            this.Create.Name = "Create";
            this.Create.Size = new Size(75, 23);
            this.Create.Text = "&Create";
            this.Create.Click += new EventHandler(this.Create_Click);
            // 
            // Cancel
            // 
            this.Cancel.Location = new Point(295, 224);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new Size(75, 23);
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new EventHandler(this.Cancel_Click);
            // 
            // Video
            // 
            this.AcceptButton = this.Create;
            this.ClientSize = new Size(382, 259);
            this.Controls.AddRange(new Control[] { this.StartTime, this.EndTime, this.FileName, this.SizeLimit, this.FrameRate, this.Codec, this.Progress, this.Status, this.Create, this.Cancel });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "Video";
            this.ShowInTaskbar = false;
            this.Text = "Video generation";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
