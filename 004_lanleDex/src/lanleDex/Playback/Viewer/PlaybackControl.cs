/*
 * Connects a Playback object to a panel of WinForms widgets: toolbar buttons, date and time
 * pickers, a minute slider, a speed slider and a clickable timeline image. User actions become
 * calls on the Playback, and its Playing, Stopped, NewTime, UpdateTimeline and LoadingFinished
 * events update the same widgets. Assigning the Playback property moves the event subscriptions to
 * the new object and enables or shows widgets from its Controls and Capabilities flags. The
 * settingTime flag keeps NewTime's writes from looking like user input, and newDate holds a picked
 * day until it is loaded. The cached timeline arrays serve both for drawing and for snapping mouse
 * positions to tripwire crossings.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using AviFile;
using System.ComponentModel.Design;

using lanleDex.Playback;
using calteTor;
using lanleDex.Playback.Viewer.Properties;

namespace lanleDex.Playback.Viewer
{
    /// <summary>
    /// The widget fields are created in InitializeComponent, so every handler below assumes the
    /// constructor has already run.
    /// </summary>
    [ToolboxBitmap("p:\\iCatcher Console\\Graphics\\Playback\\play foward.gif")]
    public class PlaybackControl : UserControl
    {
        /// <summary>
        /// Starts with no picked date and empty timeline caches, so timeline code sees empty arrays
        /// rather than null before any Playback is assigned.
        /// </summary>
        public PlaybackControl()
        {
            // DateTime.MinValue.Date is the sentinel for "no date picked"; every date handler
            // compares against it.
            newDate = DateTime.MinValue.Date;
            timelineData = new int[0];
            timelineCrossData = new DateTime[0];

            InitializeComponent();

            // Has to follow InitializeComponent, because Timeline is created there; the cursor is
            // built from the Selection resource bytes.
            Timeline.Cursor = new Cursor( new MemoryStream( Resources.Selection ) );
        }


        /// <summary>
        /// May be null; every handler that touches it checks first.
        /// </summary>
        private Playback playback;
        public Playback Playback
        {
            get
            {
                return playback;
            }
            // The old object is unsubscribed before the field is replaced, so its events stop
            // reaching this control. With a null value, the buttons and options keep their last
            // state and only the timeline is cleared.
            set
            {
                if ( playback != null )
                {
                    playback.Playing -= new EventHandler<PlayingEventArgs>( playback_Playing );
                    playback.Stopped -= new EventHandler<StoppedEventArgs>( playback_Stopped );
                    playback.UpdateTimeline -= new EventHandler( playback_UpdateTimeline );
                    playback.NewTime -= new EventHandler<NewTimeEventArgs>( playback_NewTime );
                    playback.LoadingFinished -= new EventHandler( playback_LoadingFinished );
                }

                playback = value;

                if ( playback != null )
                {
                    playback.Playing += new EventHandler<PlayingEventArgs>( playback_Playing );
                    playback.Stopped += new EventHandler<StoppedEventArgs>( playback_Stopped );
                    playback.UpdateTimeline += new EventHandler( playback_UpdateTimeline );
                    playback.NewTime += new EventHandler<NewTimeEventArgs>( playback_NewTime );
                    playback.LoadingFinished += new EventHandler( playback_LoadingFinished );

                    // Each button is enabled only if its flag is set in the Controls bitmask; for
                    // example PlayStop|PlayForwards enables just those two buttons.
                    PlaybackControls controls = playback.Controls;
                    EndBackwards.Enabled = ( ( controls & PlaybackControls.EndBackwards ) != PlaybackControls.None );
                    StepBackwards.Enabled = ( ( controls & PlaybackControls.StepBackwards ) != PlaybackControls.None );
                    PlayBackwards.Enabled = ( ( controls & PlaybackControls.PlayBackwards ) != PlaybackControls.None );
                    PlayStop.Enabled = ( ( controls & PlaybackControls.PlayStop ) != PlaybackControls.None );
                    PlayForwards.Enabled = ( ( controls & PlaybackControls.PlayForwards ) != PlaybackControls.None );
                    StepForwards.Enabled = ( ( controls & PlaybackControls.StepForwards ) != PlaybackControls.None );
                    EndForwards.Enabled = ( ( controls & PlaybackControls.EndForwards ) != PlaybackControls.None );

                    // The loop button, label and spinner appear only when the playback reports
                    // MultiplePlayback.
                    LoopPlay.Visible = ( ( playback.Capabilities & PlaybackCapabilities.MultiplePlayback ) != PlaybackCapabilities.None );
                    LoopLabel.Visible = LoopPlay.Visible;
                    LoopCount.Visible = LoopPlay.Visible;

                    MotionOnly.Visible = ( ( playback.Capabilities & PlaybackCapabilities.AlarmOnlyPlayback ) != PlaybackCapabilities.None );
                    // Index 0 is "Motion only" and 1 is "All video", in the order given in
                    // InitializeComponent. Changing the index raises
                    // MotionOnly_SelectedIndexChanged, which writes the value back to the new
                    // playback.
                    MotionOnly.SelectedIndex = playback.MotionOnly ? 0 : 1;

                    UpdateSpeedSlider( );

                    // The calendar shows in bold the days that have recordings.
                    DateControl.BoldedDates = new System.Collections.Generic.List<DateTime>( playback.AvailableDates ).ToArray();
                }

                // Clearing both caches makes UpdateTimeline fetch fresh data. With a null
                // playback, timelineCrossData stays null, and SnapToTripwireCross then returns
                // times unchanged.
                timelineData = null;
                timelineCrossData = null;
                UpdateTimeline( true );
            }
        }

        /// <summary>
        /// A finished load can change the speed range, so the slider limits and marker are
        /// recomputed.
        /// </summary>
        private void playback_LoadingFinished( object sender, EventArgs e )
        {
            UpdateSpeedSlider();
        }

        /// <summary>
        /// Dereferences playback without a check; it is called only from the setter's non-null
        /// branch and from the playback's own event.
        /// </summary>
        private void UpdateSpeedSlider()
        {
            SpeedSlider.Minimum = playback.MinSpeed;
            SpeedSlider.Maximum = playback.MaxSpeed;

            SetNativeSpeedPosition();
        }

        /// <summary>
        /// Places the marker over the tick for slider value 0. TBM_GETTICPOS counts only the inner
        /// ticks, so index 0 is value Minimum+1, and index -Minimum-1 is value 0. For example,
        /// Minimum -4 gives index 3, which is value 0. The message returns -1 when that index is
        /// out of range, for example when 0 is an end value; the marker is then hidden.
        /// </summary>
        private void SetNativeSpeedPosition()
        {
            int sliderPosition = -SpeedSlider.Minimum - 1;

            int xPosition = User32.SendMessage( SpeedSlider.Handle, User32.TBM_GETTICPOS, new IntPtr( sliderPosition ), IntPtr.Zero ).ToInt32();

            if ( xPosition == -1 )
            {
                SpeedNativeMarker.Visible = false;
            }
            else
            {
                SpeedNativeMarker.Visible = true;
                // The tick position is relative to the slider, so the slider's X is added.
                // Subtracting 2 centres the 5-pixel-wide marker on the tick.
                SpeedNativeMarker.Location = new Point( SpeedSlider.Location.X + xPosition - 2, SpeedNativeMarker.Location.Y );
            }
        }


        /// <summary>
        /// The day picked in the calendar but not yet loaded; MinValue.Date means none.
        /// </summary>
        private DateTime newDate;

        /// <summary>
        /// Reset on each drop-down, so closing the calendar without choosing a day loads nothing.
        /// </summary>
        private void DateControl_DropDown( object sender, EventArgs e )
        {
            newDate = DateTime.MinValue.Date;
        }

        private bool settingTime = false;
        /// <summary>
        /// settingTime is true only inside playback_NewTime, so dates written from frames never
        /// count as a pick.
        /// </summary>
        private void DateControl_ValueChanged( object sender, EventArgs e )
        {
            // This is set here to prevent also accidentally invoking on timeline updates
            if ( !settingTime )
                newDate = DateControl.Value.Date;
        }

        /// <summary>
        /// Loads only a day picked during this drop-down. newDate is left set, so a later Goto on
        /// the same day sees it equal FullTime.Date and does not reload.
        /// </summary>
        private void DateControl_CloseUp( object sender, EventArgs e )
        {
            try
            {
                if ( newDate != DateTime.MinValue.Date && playback != null )
                {
                    playback.Load( newDate );
                }
            }
            catch ( Exception exception )
            {
                OnControlException( exception );
            }
        }


        private void TimeControl_ValueChanged( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// While the time field has focus, Goto is shown as the default button; KeyDown turns
        /// Return into a click on it.
        /// </summary>
        private void TimeControl_Enter( object sender, EventArgs e )
        {
            TimeGoto.NotifyDefault( true );
        }

        private void TimeControl_Leave( object sender, EventArgs e )
        {
            TimeGoto.NotifyDefault( false );
        }

        private void TimeControl_KeyDown( object sender, KeyEventArgs e )
        {
            if ( e.KeyCode == Keys.Return )
            {
                TimeGoto.PerformClick();
            }
        }

        /// <summary>
        /// Loads the picked day first, if one was picked and it differs from the loaded day, then
        /// seeks to the entered time of day on the loaded day.
        /// </summary>
        private void TimeGoto_Click( object sender, EventArgs e )
        {
            try
            {
                if ( playback != null )
                {
                    // Read before a new day's first frame overwrites the time field.
                    TimeSpan time = TimeControl.Value.TimeOfDay;
                    if ( newDate != DateTime.MinValue.Date )
                    {
                        // Skips the reload when the picked day is already loaded, so only the seek
                        // happens.
                        if ( newDate != playback.FullTime.Date )
                            playback.Load( newDate );
                    }

                    playback.Time = time;
                }
            }
            catch ( Exception exception )
            {
                OnControlException( exception );
            }
        }

        private void SpeedSlider_Scroll( object sender, EventArgs e )
        {
            try
            {
                if ( playback != null )
                {
                    // The slider's range was set from MinSpeed and MaxSpeed, so the raw value is
                    // passed through unchanged.
                    playback.Speed = SpeedSlider.Value;
                }
            }
            catch ( Exception exception )
            {
                OnControlException( exception );
            }
        }

        /// <summary>
        /// Shared by the seven transport buttons; it dispatches on the Name strings set in
        /// InitializeComponent, so renaming a button breaks its case.
        /// </summary>
        private void PlaybackControl_Click( object sender, EventArgs e )
        {
            try
            {
                if ( playback != null )
                {
                    switch ( ( (ToolStripButton)sender ).Name )
                    {
                        case "EndBackwards":
                            playback.SeekEnd( PlaybackDirection.Backward );
                            break;
                            
                        case "StepBackwards":
                            // Holding Ctrl sets Seek's second argument; the step count is always
                            // 1.
                            playback.Seek( PlaybackDirection.Backward, ( ModifierKeys & Keys.Control ) != 0, 1 );
                            break;

                        case "PlayBackwards":
                            // PlayBackwards has CheckOnClick, so Checked already holds the new
                            // state here: checked means start playing, unchecked means stop.
                            if ( PlayBackwards.Checked )
                                playback.Play( PlaybackDirection.Backward );
                            else
                                playback.Stop();
                            break;

                        case "PlayStop":
                            playback.Stop();
                            break;

                        case "PlayForwards":
                            if ( PlayForwards.Checked )
                                playback.Play( PlaybackDirection.Forward );
                            else
                                playback.Stop();
                            break;

                        case "StepForwards":
                            playback.Seek( PlaybackDirection.Forward, ( ModifierKeys & Keys.Control ) != 0, 1 );
                            break;

                        case "EndForwards":
                            playback.SeekEnd( PlaybackDirection.Forward );
                            break;
                    }
                }
            }
            catch ( Exception exception )
            {
                // When Play fails, the button that was just toggled on is unchecked again, so it
                // does not show playing.
                if ( ( (ToolStripButton)sender ).Name == "PlayBackwards" && PlayBackwards.Checked )
                    PlayBackwards.Checked = false;
                if ( ( (ToolStripButton)sender ).Name == "PlayForwards" && PlayForwards.Checked )
                    PlayForwards.Checked = false;

                OnControlException( exception );
            }
        }

        /// <summary>
        /// LoopPlay is not CheckOnClick, so it is toggled here. Loop mode disables the date, time
        /// and seek widgets and enables the loop count; PlayForwards and PlayStop keep their state.
        /// </summary>
        private void LoopPlay_Click( object sender, EventArgs e )
        {
            LoopPlay.Checked = !LoopPlay.Checked;

            TimeSlider.Enabled = !LoopPlay.Checked;
            // The labels are locals in InitializeComponent, so they are found by their Name in
            // Controls.
            Controls[ "DateLabel" ].Enabled = !LoopPlay.Checked;
            DateControl.Enabled = !LoopPlay.Checked;
            Controls[ "TimeLabel" ].Enabled = !LoopPlay.Checked;
            TimeControl.Enabled = !LoopPlay.Checked;
            TimeGoto.Enabled = !LoopPlay.Checked;
            EndBackwards.Enabled = !LoopPlay.Checked;
            StepBackwards.Enabled = !LoopPlay.Checked;
            PlayBackwards.Enabled = !LoopPlay.Checked;
            StepForwards.Enabled = !LoopPlay.Checked;
            EndForwards.Enabled = !LoopPlay.Checked;
            LoopLabel.Enabled = LoopPlay.Checked;
            LoopCount.Enabled = LoopPlay.Checked;

            if ( playback != null )
            {
                // The spinner allows 1 to 30, so loop mode sends 1 to 30 and leaving it sends 0.
                playback.LoopCount = (uint)( LoopPlay.Checked ? LoopCount.Value : 0 );
            }
        }

        /// <summary>
        /// The count is sent as it changes; the spinner is enabled only in loop mode.
        /// </summary>
        private void LoopCount_ValueChanged( object sender, EventArgs e )
        {
            if ( playback != null )
                playback.LoopCount = (uint)LoopCount.Value;
        }

        /// <summary>
        /// settingTime is held during the writes, so the picker and slider handlers ignore them.
        /// The slider holds minutes since midnight; 13:45:30 gives 825. It is left alone while
        /// SliderTimer runs, so a pending drag is not overwritten.
        /// </summary>
        private void playback_NewTime( object sender, NewTimeEventArgs e )
        {
            DateTime time = e.Time;

            settingTime = true;

            DateControl.Value = time.Date;
            TimeControl.Value = time;
            if ( !SliderTimer.Enabled )
                TimeSlider.Value = (int)time.TimeOfDay.TotalMinutes;

            settingTime = false;
        }

        /// <summary>
        /// Only unchecks a checked button whose direction does not match; it never checks one. For
        /// example, a Backward event unchecks a checked PlayForwards.
        /// </summary>
        private void playback_Playing( object sender, PlayingEventArgs e )
        {
            if ( PlayBackwards.Checked )
                PlayBackwards.Checked = ( e.Direction == PlaybackDirection.Backward );
            if ( PlayForwards.Checked )
                PlayForwards.Checked = ( e.Direction == PlaybackDirection.Forward );
        }

        private void playback_Stopped( object sender, StoppedEventArgs e )
        {
            if ( PlayBackwards.Checked )
                PlayBackwards.Checked = false;
            if ( PlayForwards.Checked )
                PlayForwards.Checked = false;
        }

        /// <summary>
        /// The activity data drawn on the timeline; it is refetched when empty.
        /// </summary>
        int[] timelineData;
        /// <summary>
        /// Tripwire crossing times. SnapToTripwireCross stops scanning early, which relies on these
        /// being in ascending order.
        /// </summary>
        DateTime[] timelineCrossData;
        /// <summary>
        /// Chooses the image source: a blank bitmap with no playback, the playback's own image when
        /// HasTimelineImage is set, or else a render of the cached data with a lime marker for each
        /// crossing. With updateData false, the cache is reused unless empty.
        /// </summary>
        private void UpdateTimeline( bool updateData )
        {
            try
            {
                Image timelineImage;
                if ( playback == null )
                    timelineImage = new Bitmap( Timeline.ClientSize.Width, Timeline.ClientSize.Height );
                else if ( ( playback.Capabilities & PlaybackCapabilities.HasTimelineImage ) != PlaybackCapabilities.None )
                    timelineImage = playback.TimelineImage( Timeline.ClientSize );
                else
                {
                    if ( updateData || timelineData == null || timelineData.Length == 0 )
                    {
                        timelineData = playback.TimelineData;
                        timelineCrossData = playback.TimelineTripwireData;
                    }

                    TimelineMarker[] markers = new TimelineMarker[ timelineCrossData.Length ];
                    for ( int i = 0; i < timelineCrossData.Length; ++i )
                        markers[ i ] = new TimelineMarker( timelineCrossData[ i ], Color.Lime );
                    timelineImage = lanleDex.Playback.Timeline.TimelineImage( timelineData, Timeline.ClientSize, markers );
                }

                // The new image is set before the old one is disposed, so the PictureBox never
                // shows a disposed image. Any exception is swallowed and the previous image stays.
                Image oldImage = Timeline.Image;
                Timeline.Image = timelineImage;
                if ( oldImage != null )
                    oldImage.Dispose();
            }
            catch
            {}
        }

        private void playback_UpdateTimeline( object sender, EventArgs e )
        {
            UpdateTimeline( true );
        }

        /// <summary>
        /// A resize redraws at the new size from the cache, without fetching data.
        /// </summary>
        private void Timeline_ClientSizeChanged( object sender, EventArgs e )
        {
            UpdateTimeline( false );
        }

        /// <summary>
        /// Maps x linearly onto the day; width 400 and x 100 give 0.25 of 86,400,000 ms, which is
        /// 06:00:00. Float arithmetic limits precision to a few milliseconds.
        /// </summary>
        internal static TimeSpan TimelineTime( int x, int width )
        {
            float percentOfDay = (float)x / width;
            int totalMillisecondsOfDay = (int)( (float)TimeSpan.FromDays( 1 ).TotalMilliseconds * percentOfDay );
            return new TimeSpan( 0, 0, 0, 0, totalMillisecondsOfDay );
        }

        /// <summary>
        /// Accepts crossings from 2 pixels before the time to 3 pixels after it and returns the
        /// closest, keeping the earlier one on a tie. At width 480 a pixel is 180,000 ms: a time of
        /// 12:00 with crossings at 11:57 and 12:05 gives diffs +180,000 and -300,000, so 11:57
        /// wins. Only the time of day of each crossing is compared.
        /// </summary>
        private TimeSpan SnapToTripwireCross( TimeSpan time, int width )
        {
            if ( timelineCrossData == null )
                return time;

            int millisecondDiff = (int)( (float)TimeSpan.FromDays( 1 ).TotalMilliseconds * ( 2f / width ) );
            int millisecondMaxPrev = (int)( (float)TimeSpan.FromDays( 1 ).TotalMilliseconds * ( 3f / width ) );

            int bestCrossIndex = -1;
            int bestCrossMilliseconds = 0;

            for ( int i = 0; i < timelineCrossData.Length; ++i )
            {
                TimeSpan crossTime = timelineCrossData[ i ].TimeOfDay;
                int diff = (int)time.Subtract( crossTime ).TotalMilliseconds;

                // The crossing lies more than 3 pixels after the time, and with ascending data
                // every later one does too, so the scan stops.
                if ( diff < -millisecondMaxPrev )
                    break;

                if ( diff <= millisecondDiff )
                {
                    if ( bestCrossIndex == -1 || Math.Abs( diff ) < bestCrossMilliseconds )
                    {
                        bestCrossMilliseconds = Math.Abs( diff );
                        bestCrossIndex = i;
                    }
                }
            }

            if ( bestCrossIndex == -1 )
                return time;

            return timelineCrossData[ bestCrossIndex ].TimeOfDay;
        }

        /// <summary>
        /// Ctrl turns off snapping. The tooltip is reset only when the target time changes, and
        /// shows tenths of a second: 12:34:56.789 becomes "12:34:56.7".
        /// </summary>
        private void Timeline_MouseMove( object sender, MouseEventArgs e )
        {
            TimeSpan timelineTime = TimelineTime( e.X, ( (PictureBox)sender ).ClientSize.Width );

            TimeSpan nearestTripwire = timelineTime;
            if ( ( ModifierKeys & Keys.Control ) == 0 )
                nearestTripwire = SnapToTripwireCross( nearestTripwire, ( (PictureBox)sender ).ClientSize.Width );

            if ( lastTimelineToolTip != nearestTripwire )
            {
                lastTimelineToolTip = nearestTripwire;
                string tip = String.Format( "{0:D2}:{1:D2}:{2:D2}.{3:D1}",
                                            nearestTripwire.Hours, nearestTripwire.Minutes, nearestTripwire.Seconds, nearestTripwire.Milliseconds / 100 );
                if ( timelineTime != nearestTripwire )
                    tip += " (nearest tripwire crossing)";

                TimelineToolTip.SetToolTip( (Control)sender, tip );
            }
        }

        /// <summary>
        /// Uses the same mapping and snapping as the tooltip, so a click seeks to the time just
        /// shown.
        /// </summary>
        private void Timeline_MouseDown( object sender, MouseEventArgs e )
        {
            TimeSpan nearestTripwire = TimelineTime( e.X, ( (PictureBox)sender ).ClientSize.Width );
            if ( ( ModifierKeys & Keys.Control ) == 0 )
                nearestTripwire = SnapToTripwireCross( nearestTripwire, ( (PictureBox)sender ).ClientSize.Width );

            try
            {
                if ( playback != null )
                {
                    playback.Time = nearestTripwire;
                }
            }
            catch ( Exception exception )
            {
                OnControlException( exception );
            }
        }


        /// <summary>
        /// The time behind the current tooltip text, compared in Timeline_MouseMove.
        /// </summary>
        TimeSpan lastTimelineToolTip;

        /// <summary>
        /// Hides only the image strip; the TimelineTimes labels below it stay visible.
        /// </summary>
        [Category( "Appearance" ), DefaultValue( true )]
        public bool ShowTimeline
        {
            get
            {
                return Timeline.Visible;
            }
            set
            {
                Timeline.Visible = value;
            }
        }

        /// <summary>
        /// Debounces dragging: each scroll pauses rendering and restarts the 150 ms timer, so the
        /// seek happens only after the slider has been still for that long.
        /// </summary>
        private void TimeSlider_Scroll( object sender, EventArgs e )
        {
            if ( !settingTime )
            {
                if ( playback != null )
                    playback.PauseRendering();
                SliderTimer.Stop();
                SliderTimer.Start();
            }
        }

        /// <summary>
        /// The timer is stopped first, so it fires once per pause. Slider minutes become a time of
        /// day; 825 gives 13:45:00.
        /// </summary>
        private void SliderTimer_Tick( object sender, EventArgs e )
        {
            SliderTimer.Stop();
            if ( !settingTime )
            {
                TimeSpan newTime = new TimeSpan( 0, TimeSlider.Value, 0 );
                try
                {
                    if ( playback != null )
                    {
                        playback.Time = newTime;
                    }
                }
                catch ( Exception exception )
                {
                    OnControlException( exception );
                }
            }
        }

        /// <summary>
        /// Index 0 ("Motion only") maps to true; any other index maps to false.
        /// </summary>
        private void MotionOnly_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( playback != null )
                playback.MotionOnly = MotionOnly.SelectedIndex == 0;
        }

        /// <summary>
        /// Passes through to the SizeHandle's visibility.
        /// </summary>
        [Category( "Appearance" ), DefaultValue( false )]
        public bool ShowResizeHandle
        {
            get
            {
                return ResizeHandle.Visible;
            }
            set
            {
                ResizeHandle.Visible = value;
            }
        }

        public event EventHandler<ControlExceptionEventArgs> ControlException;
        /// <summary>
        /// Raised on the thread that caught the exception; with no handler attached, the exception
        /// is dropped.
        /// </summary>
        protected void OnControlException( Exception exception )
        {
            if ( ControlException != null )
                ControlException( this, new ControlExceptionEventArgs( exception ) );
        }


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components holds only the ToolTip and the Timer; the child controls are disposed by
            // base.Dispose through the Controls collection.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PlaybackControl ) );
            Label DateLabel;
            Label TimeLabel;
            Label SpeedLabel;
            Label SpeedLabelSlower;
            Label SpeedLabelFaster;
            this.ControlsToolbar = new System.Windows.Forms.ToolStrip();
            this.EndBackwards = new System.Windows.Forms.ToolStripButton();
            this.StepBackwards = new System.Windows.Forms.ToolStripButton();
            this.PlayBackwards = new System.Windows.Forms.ToolStripButton();
            this.PlayStop = new System.Windows.Forms.ToolStripButton();
            this.PlayForwards = new System.Windows.Forms.ToolStripButton();
            this.StepForwards = new System.Windows.Forms.ToolStripButton();
            this.EndForwards = new System.Windows.Forms.ToolStripButton();
            this.LoopPlay = new System.Windows.Forms.ToolStripButton();
            this.LoopLabel = new System.Windows.Forms.Label();
            this.TimeControl = new System.Windows.Forms.DateTimePicker();
            this.TimeSlider = new System.Windows.Forms.TrackBar();
            this.SpeedSlider = new System.Windows.Forms.TrackBar();
            this.TimeGoto = new System.Windows.Forms.Button();
            this.LoopCount = new System.Windows.Forms.NumericUpDown();
            this.TimelineToolTip = new System.Windows.Forms.ToolTip( this.components );
            this.MotionOnly = new System.Windows.Forms.ComboBox();
            this.SliderTimer = new System.Windows.Forms.Timer( this.components );
            this.Timeline = new System.Windows.Forms.PictureBox();
            this.SpeedNativeMarker = new System.Windows.Forms.PictureBox();
            this.TimelineTimes = new lanleDex.Playback.Viewer.TimelineTimes();
            this.ResizeHandle = new calteTor.SizeHandle();
            this.DateControl = new calteTor.DateTimePickerEx();
            DateLabel = new System.Windows.Forms.Label();
            TimeLabel = new System.Windows.Forms.Label();
            SpeedLabel = new System.Windows.Forms.Label();
            SpeedLabelSlower = new System.Windows.Forms.Label();
            SpeedLabelFaster = new System.Windows.Forms.Label();
            this.ControlsToolbar.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.TimeSlider ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.SpeedSlider ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.LoopCount ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.Timeline ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.SpeedNativeMarker ) ).BeginInit();
            this.SuspendLayout();
            // 
            // DateLabel
            // 
            DateLabel.AutoSize = true;
            DateLabel.Location = new System.Drawing.Point( 3, 66 );
            DateLabel.Name = "DateLabel";
            DateLabel.Size = new System.Drawing.Size( 30, 13 );
            DateLabel.TabIndex = 2;
            DateLabel.Text = "Date";
            // 
            // TimeLabel
            // 
            TimeLabel.AutoSize = true;
            TimeLabel.Location = new System.Drawing.Point( 3, 92 );
            TimeLabel.Name = "TimeLabel";
            TimeLabel.Size = new System.Drawing.Size( 30, 13 );
            TimeLabel.TabIndex = 4;
            TimeLabel.Text = "Time";
            // 
            // SpeedLabel
            // 
            SpeedLabel.AutoSize = true;
            SpeedLabel.Location = new System.Drawing.Point( 127, 66 );
            SpeedLabel.Name = "SpeedLabel";
            SpeedLabel.Size = new System.Drawing.Size( 38, 13 );
            SpeedLabel.TabIndex = 7;
            SpeedLabel.Text = "Speed";
            // 
            // SpeedLabelSlower
            // 
            SpeedLabelSlower.AutoSize = true;
            SpeedLabelSlower.Location = new System.Drawing.Point( 168, 100 );
            SpeedLabelSlower.Name = "SpeedLabelSlower";
            SpeedLabelSlower.Size = new System.Drawing.Size( 39, 13 );
            SpeedLabelSlower.TabIndex = 9;
            SpeedLabelSlower.Text = "Slower";
            // 
            // SpeedLabelFaster
            // 
            SpeedLabelFaster.AutoSize = true;
            SpeedLabelFaster.Location = new System.Drawing.Point( 232, 100 );
            SpeedLabelFaster.Name = "SpeedLabelFaster";
            SpeedLabelFaster.Size = new System.Drawing.Size( 36, 13 );
            SpeedLabelFaster.TabIndex = 10;
            SpeedLabelFaster.Text = "Faster";
            SpeedLabelFaster.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ControlsToolbar
            // 
            this.ControlsToolbar.Dock = System.Windows.Forms.DockStyle.None;
            this.ControlsToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ControlsToolbar.ImageScalingSize = new System.Drawing.Size( 12, 13 );
            this.ControlsToolbar.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.EndBackwards,
            this.StepBackwards,
            this.PlayBackwards,
            this.PlayStop,
            this.PlayForwards,
            this.StepForwards,
            this.EndForwards,
            this.LoopPlay} );
            this.ControlsToolbar.Location = new System.Drawing.Point( 271, 63 );
            this.ControlsToolbar.Name = "ControlsToolbar";
            this.ControlsToolbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ControlsToolbar.Size = new System.Drawing.Size( 187, 25 );
            this.ControlsToolbar.TabIndex = 11;
            this.ControlsToolbar.TabStop = true;
            this.ControlsToolbar.Text = "toolStrip1";
            // 
            // EndBackwards
            // 
            this.EndBackwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.EndBackwards.Image = ( (System.Drawing.Image)( resources.GetObject( "EndBackwards.Image" ) ) );
            this.EndBackwards.ImageTransparentColor = System.Drawing.Color.White;
            this.EndBackwards.Name = "EndBackwards";
            this.EndBackwards.Size = new System.Drawing.Size( 23, 22 );
            this.EndBackwards.ToolTipText = "Go to the first frame";
            this.EndBackwards.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // StepBackwards
            // 
            this.StepBackwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.StepBackwards.Image = ( (System.Drawing.Image)( resources.GetObject( "StepBackwards.Image" ) ) );
            this.StepBackwards.ImageTransparentColor = System.Drawing.Color.White;
            this.StepBackwards.Name = "StepBackwards";
            this.StepBackwards.Size = new System.Drawing.Size( 23, 22 );
            this.StepBackwards.ToolTipText = "Step backwards";
            this.StepBackwards.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // PlayBackwards
            // 
            this.PlayBackwards.CheckOnClick = true;
            this.PlayBackwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PlayBackwards.Image = ( (System.Drawing.Image)( resources.GetObject( "PlayBackwards.Image" ) ) );
            this.PlayBackwards.ImageTransparentColor = System.Drawing.Color.White;
            this.PlayBackwards.Name = "PlayBackwards";
            this.PlayBackwards.Size = new System.Drawing.Size( 23, 22 );
            this.PlayBackwards.ToolTipText = "Play backwards";
            this.PlayBackwards.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // PlayStop
            // 
            this.PlayStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PlayStop.Image = ( (System.Drawing.Image)( resources.GetObject( "PlayStop.Image" ) ) );
            this.PlayStop.ImageTransparentColor = System.Drawing.Color.White;
            this.PlayStop.Name = "PlayStop";
            this.PlayStop.Size = new System.Drawing.Size( 23, 22 );
            this.PlayStop.ToolTipText = "Stop playing";
            this.PlayStop.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // PlayForwards
            // 
            this.PlayForwards.CheckOnClick = true;
            this.PlayForwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PlayForwards.Image = ( (System.Drawing.Image)( resources.GetObject( "PlayForwards.Image" ) ) );
            this.PlayForwards.ImageTransparentColor = System.Drawing.Color.White;
            this.PlayForwards.Name = "PlayForwards";
            this.PlayForwards.Size = new System.Drawing.Size( 23, 22 );
            this.PlayForwards.ToolTipText = "Play forwards";
            this.PlayForwards.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // StepForwards
            // 
            this.StepForwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.StepForwards.Image = ( (System.Drawing.Image)( resources.GetObject( "StepForwards.Image" ) ) );
            this.StepForwards.ImageTransparentColor = System.Drawing.Color.White;
            this.StepForwards.Name = "StepForwards";
            this.StepForwards.Size = new System.Drawing.Size( 23, 22 );
            this.StepForwards.ToolTipText = "Step forwards";
            this.StepForwards.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // EndForwards
            // 
            this.EndForwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.EndForwards.Image = ( (System.Drawing.Image)( resources.GetObject( "EndForwards.Image" ) ) );
            this.EndForwards.ImageTransparentColor = System.Drawing.Color.White;
            this.EndForwards.Name = "EndForwards";
            this.EndForwards.Size = new System.Drawing.Size( 23, 22 );
            this.EndForwards.ToolTipText = "Go to the last frame";
            this.EndForwards.Click += new System.EventHandler( this.PlaybackControl_Click );
            // 
            // LoopPlay
            // 
            this.LoopPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LoopPlay.Image = ( (System.Drawing.Image)( resources.GetObject( "LoopPlay.Image" ) ) );
            this.LoopPlay.ImageTransparentColor = System.Drawing.Color.White;
            this.LoopPlay.Name = "LoopPlay";
            this.LoopPlay.Size = new System.Drawing.Size( 23, 22 );
            this.LoopPlay.Text = "toolStripButton1";
            this.LoopPlay.ToolTipText = "Enable loop playback mode";
            this.LoopPlay.Click += new System.EventHandler( this.LoopPlay_Click );
            // 
            // LoopLabel
            // 
            this.LoopLabel.AutoSize = true;
            this.LoopLabel.Enabled = false;
            this.LoopLabel.Location = new System.Drawing.Point( 268, 93 );
            this.LoopLabel.Name = "LoopLabel";
            this.LoopLabel.Size = new System.Drawing.Size( 61, 13 );
            this.LoopLabel.TabIndex = 12;
            this.LoopLabel.Text = "Loop count";
            // 
            // TimeControl
            // 
            this.TimeControl.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.TimeControl.Location = new System.Drawing.Point( 39, 92 );
            this.TimeControl.Name = "TimeControl";
            this.TimeControl.ShowUpDown = true;
            this.TimeControl.Size = new System.Drawing.Size( 82, 20 );
            this.TimeControl.TabIndex = 5;
            this.TimeControl.ValueChanged += new System.EventHandler( this.TimeControl_ValueChanged );
            this.TimeControl.Leave += new System.EventHandler( this.TimeControl_Leave );
            this.TimeControl.Enter += new System.EventHandler( this.TimeControl_Enter );
            this.TimeControl.KeyDown += new System.Windows.Forms.KeyEventHandler( this.TimeControl_KeyDown );
            // 
            // TimeSlider
            // 
            this.TimeSlider.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.TimeSlider.AutoSize = false;
            this.TimeSlider.LargeChange = 60;
            this.TimeSlider.Location = new System.Drawing.Point( 0, 31 );
            this.TimeSlider.Margin = new System.Windows.Forms.Padding( 3, 0, 3, 0 );
            this.TimeSlider.Maximum = 1439;
            this.TimeSlider.Name = "TimeSlider";
            this.TimeSlider.Size = new System.Drawing.Size( 469, 32 );
            this.TimeSlider.TabIndex = 1;
            this.TimeSlider.TickFrequency = 60;
            this.TimeSlider.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.TimeSlider.Scroll += new System.EventHandler( this.TimeSlider_Scroll );
            // 
            // SpeedSlider
            // 
            this.SpeedSlider.AutoSize = false;
            this.SpeedSlider.LargeChange = 1;
            this.SpeedSlider.Location = new System.Drawing.Point( 171, 66 );
            this.SpeedSlider.Maximum = 4;
            this.SpeedSlider.Minimum = -4;
            this.SpeedSlider.Name = "SpeedSlider";
            this.SpeedSlider.Size = new System.Drawing.Size( 97, 31 );
            this.SpeedSlider.TabIndex = 8;
            this.SpeedSlider.Scroll += new System.EventHandler( this.SpeedSlider_Scroll );
            // 
            // TimeGoto
            // 
            this.TimeGoto.Location = new System.Drawing.Point( 125, 92 );
            this.TimeGoto.Name = "TimeGoto";
            this.TimeGoto.Size = new System.Drawing.Size( 40, 20 );
            this.TimeGoto.TabIndex = 6;
            this.TimeGoto.Text = "Goto";
            this.TimeGoto.UseVisualStyleBackColor = true;
            this.TimeGoto.Click += new System.EventHandler( this.TimeGoto_Click );
            // 
            // LoopCount
            // 
            this.LoopCount.Enabled = false;
            this.LoopCount.Location = new System.Drawing.Point( 335, 90 );
            this.LoopCount.Maximum = new decimal( new int[] {
            30,
            0,
            0,
            0} );
            this.LoopCount.Minimum = new decimal( new int[] {
            1,
            0,
            0,
            0} );
            this.LoopCount.Name = "LoopCount";
            this.LoopCount.Size = new System.Drawing.Size( 44, 20 );
            this.LoopCount.TabIndex = 13;
            this.LoopCount.Value = new decimal( new int[] {
            5,
            0,
            0,
            0} );
            this.LoopCount.ValueChanged += new System.EventHandler( this.LoopCount_ValueChanged );
            // 
            // TimelineToolTip
            // 
            this.TimelineToolTip.AutomaticDelay = 0;
            // 
            // MotionOnly
            // 
            this.MotionOnly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MotionOnly.FormattingEnabled = true;
            this.MotionOnly.Items.AddRange( new object[] {
            "Motion only",
            "All video"} );
            this.MotionOnly.Location = new System.Drawing.Point( 271, 91 );
            this.MotionOnly.Name = "MotionOnly";
            this.MotionOnly.Size = new System.Drawing.Size( 156, 21 );
            this.MotionOnly.TabIndex = 14;
            this.MotionOnly.SelectedIndexChanged += new System.EventHandler( this.MotionOnly_SelectedIndexChanged );
            // 
            // SliderTimer
            // 
            this.SliderTimer.Interval = 150;
            this.SliderTimer.Tick += new System.EventHandler( this.SliderTimer_Tick );
            // 
            // Timeline
            // 
            this.Timeline.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.Timeline.BackColor = System.Drawing.Color.White;
            this.Timeline.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Timeline.Location = new System.Drawing.Point( 11, 3 );
            this.Timeline.Margin = new System.Windows.Forms.Padding( 11, 3, 11, 0 );
            this.Timeline.Name = "Timeline";
            this.Timeline.Size = new System.Drawing.Size( 447, 16 );
            this.Timeline.TabIndex = 0;
            this.Timeline.TabStop = false;
            this.Timeline.MouseMove += new System.Windows.Forms.MouseEventHandler( this.Timeline_MouseMove );
            this.Timeline.MouseDown += new System.Windows.Forms.MouseEventHandler( this.Timeline_MouseDown );
            this.Timeline.ClientSizeChanged += new System.EventHandler( this.Timeline_ClientSizeChanged );
            // 
            // SpeedNativeMarker
            // 
            this.SpeedNativeMarker.Image = ( (System.Drawing.Image)( resources.GetObject( "SpeedNativeMarker.Image" ) ) );
            this.SpeedNativeMarker.Location = new System.Drawing.Point( 217, 93 );
            this.SpeedNativeMarker.Name = "SpeedNativeMarker";
            this.SpeedNativeMarker.Size = new System.Drawing.Size( 5, 4 );
            this.SpeedNativeMarker.TabIndex = 16;
            this.SpeedNativeMarker.TabStop = false;
            // 
            // TimelineTimes
            // 
            this.TimelineTimes.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.TimelineTimes.Location = new System.Drawing.Point( 11, 19 );
            this.TimelineTimes.Margin = new System.Windows.Forms.Padding( 11, 0, 11, 0 );
            this.TimelineTimes.MinimumSize = new System.Drawing.Size( 0, 11 );
            this.TimelineTimes.Name = "TimelineTimes";
            this.TimelineTimes.Size = new System.Drawing.Size( 447, 12 );
            this.TimelineTimes.TabIndex = 0;
            // 
            // ResizeHandle
            // 
            this.ResizeHandle.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.ResizeHandle.BackColor = System.Drawing.SystemColors.Control;
            this.ResizeHandle.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.ResizeHandle.Location = new System.Drawing.Point( 453, 105 );
            this.ResizeHandle.Margin = new System.Windows.Forms.Padding( 0 );
            this.ResizeHandle.Name = "ResizeHandle";
            this.ResizeHandle.Size = new System.Drawing.Size( 16, 16 );
            this.ResizeHandle.TabIndex = 15;
            // 
            // DateControl
            // 
            this.DateControl.BoldedDates = new System.DateTime[0];
            this.DateControl.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateControl.Location = new System.Drawing.Point( 39, 66 );
            this.DateControl.Name = "DateControl";
            this.DateControl.Size = new System.Drawing.Size( 82, 20 );
            this.DateControl.TabIndex = 3;
            this.DateControl.ValueChanged += new System.EventHandler( this.DateControl_ValueChanged );
            this.DateControl.DropDown += new System.EventHandler( this.DateControl_DropDown );
            this.DateControl.CloseUp += new System.EventHandler( this.DateControl_CloseUp );
            // 
            // PlaybackControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.SpeedNativeMarker );
            this.Controls.Add( this.TimelineTimes );
            this.Controls.Add( this.MotionOnly );
            this.Controls.Add( this.ResizeHandle );
            this.Controls.Add( this.LoopLabel );
            this.Controls.Add( this.LoopCount );
            this.Controls.Add( this.TimeGoto );
            this.Controls.Add( SpeedLabelFaster );
            this.Controls.Add( SpeedLabelSlower );
            this.Controls.Add( SpeedLabel );
            this.Controls.Add( TimeLabel );
            this.Controls.Add( DateLabel );
            this.Controls.Add( this.SpeedSlider );
            this.Controls.Add( this.TimeSlider );
            this.Controls.Add( this.ControlsToolbar );
            this.Controls.Add( this.DateControl );
            this.Controls.Add( this.TimeControl );
            this.Controls.Add( this.Timeline );
            this.MinimumSize = new System.Drawing.Size( 469, 117 );
            this.Name = "PlaybackControl";
            this.Size = new System.Drawing.Size( 469, 121 );
            this.ControlsToolbar.ResumeLayout( false );
            this.ControlsToolbar.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.TimeSlider ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.SpeedSlider ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.LoopCount ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.Timeline ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.SpeedNativeMarker ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        /// <summary>
        /// Its Image belongs to this control and is replaced and disposed in UpdateTimeline.
        /// </summary>
        private System.Windows.Forms.PictureBox Timeline;
        private System.Windows.Forms.DateTimePicker TimeControl;
        private calteTor.DateTimePickerEx DateControl;
        private System.Windows.Forms.ToolStripButton EndBackwards;
        private System.Windows.Forms.ToolStripButton StepBackwards;
        /// <summary>
        /// PlayBackwards and PlayForwards use CheckOnClick, so their Checked state is the play
        /// state that PlaybackControl_Click and the playback events read and correct.
        /// </summary>
        private System.Windows.Forms.ToolStripButton PlayBackwards;
        private System.Windows.Forms.ToolStripButton PlayStop;
        private System.Windows.Forms.ToolStripButton PlayForwards;
        private System.Windows.Forms.ToolStripButton StepForwards;
        private System.Windows.Forms.ToolStripButton EndForwards;
        /// <summary>
        /// Value is minutes since midnight, from 0 to 1439.
        /// </summary>
        private System.Windows.Forms.TrackBar TimeSlider;
        /// <summary>
        /// The designer range of -4 to 4 is replaced by the playback's MinSpeed and MaxSpeed.
        /// </summary>
        private System.Windows.Forms.TrackBar SpeedSlider;
        private System.Windows.Forms.Button TimeGoto;
        private System.Windows.Forms.ToolStripButton LoopPlay;
        private System.Windows.Forms.NumericUpDown LoopCount;
        private System.Windows.Forms.Label LoopLabel;
        private System.Windows.Forms.ToolStrip ControlsToolbar;
        private System.Windows.Forms.ToolTip TimelineToolTip;
        private calteTor.SizeHandle ResizeHandle;
        private System.Windows.Forms.ComboBox MotionOnly;
        /// <summary>
        /// The 150 ms debounce for TimeSlider drags; while it is enabled, NewTime does not move the
        /// slider.
        /// </summary>
        private System.Windows.Forms.Timer SliderTimer;
        private TimelineTimes TimelineTimes;
        private System.Windows.Forms.PictureBox SpeedNativeMarker;

        #endregion
    }
}
