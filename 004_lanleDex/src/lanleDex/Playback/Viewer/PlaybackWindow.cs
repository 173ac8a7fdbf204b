/*
 * Hosts a playback viewer form that shows frames from a Playback object created from
 * Program.Info[0], with toolbar zoom, image enhancement, audio, copy/print/gallery export and a
 * video window. When Program.ConsoleHandle is non-zero, it acts as a child of a console window.
 * Load announces the form with a VIEWER message, and WndProc handles show/hide, zoom-mode, reload,
 * go-to-time, position and settings messages. FormClosed sends the position and settings back
 * through WM_COPYDATA and then signals closure. Playback events drive the UI: LoadingStarted and
 * LoadingFinished lock and unlock the controls, and NewImage swaps the frame and triggers
 * first-time sizing. Zoom either pans playback.Zoom within the image or scales the window, as
 * chosen by inPlaceZoom. blockImageResize stops ImageFrame from following imageContainer while the
 * code resizes the window itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using calteTor;
using MessageBox = System.Windows.Forms.MessageBox;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;

namespace lanleDex.Playback.Viewer {
    internal class PlaybackWindow:iCatcherForm {
        /// <summary>
        /// Created in Load and nulled in FormClosed; the Resize, Move and Activated handlers check
        /// it for null because they can fire before Load or after close.
        /// </summary>
        private Playback playback;
        /// <summary>
        /// Set by the VIEWER_ZOOM_STATE message; when true it inverts the meaning of holding Ctrl
        /// in inPlaceZoom.
        /// </summary>
        private bool zoomWindow;
        /// <summary>
        /// While true, imageContainer_Resize leaves ImageFrame alone, so code that resizes the
        /// whole window can set the frame size explicitly.
        /// </summary>
        private bool blockImageResize;
        /// <summary>
        /// Tick count of the last right-button press, used by ImageFrame_DoubleClick to ignore
        /// double-clicks that arrive right after a right click.
        /// </summary>
        private long lastClick;

        /// <summary>
        /// The single open Video window, or null; cleared again by videoWindow_FormClosed.
        /// </summary>
        private Video videoWindow;
        /// <summary>
        /// Set at the start of FormClosed so the exception handlers stop showing dialogs and only
        /// end a remote session while the playback is being torn down.
        /// </summary>
        private bool formClosing;
        /// <summary>
        /// Stays true until the first non-empty playback.Size has sized the window, or until the
        /// console supplies a size through VIEWER_POSITION2.
        /// </summary>
        private bool needsInitialSize = true;
        /// <summary>
        /// Difference between ImageFrame's outer and client size (its 3D border), added back
        /// whenever a client size for the image is turned into a control size.
        /// </summary>
        private Size imageBorderSize = Size.Empty;

        /// <summary>
        /// Key/value settings received from the console in VIEWER_SETTINGS and sent back unchanged
        /// on close by SendWindowSettings.
        /// </summary>
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        /// <summary>
        /// Window message identifiers used with the console window; apart from the standard
        /// WM_COPYDATA, both sides must use the same values.
        /// </summary>
        private static class Messages {
            public const uint WM_COPYDATA = 74;
            public const uint VIEWER_CLOSED = 33225;
            public const uint WM_CLOSE_VIEWER = 33232;
            public const uint VIEWER = 33292;
            public const uint VIEWER_VISIBLE = 33293;
            public const uint VIEWER_POSITION2 = 33294;
            public const uint VIEWER_ZOOM_STATE = 33295;
            public const uint VIEWER_RELOAD = 33296;
            public const uint VIEWER_GOTO_TIME = 33297;
            public const uint VIEWER_POSITION = 33302;
            public const uint VIEWER_SETTINGS = 33307;
        }

        public PlaybackWindow() {
            InitializeComponent();
            Icon = Properties.Resources.application;
            WireFrameControl = wireFramePanel;
            // Measured after InitializeComponent so that the designer border style is in place.
            imageBorderSize = ImageFrame.Size - ImageFrame.ClientSize;

            // With no console handle the viewer runs standalone, so it takes a normal taskbar
            // entry, sizable border and minimize box. Set before the window exists, as changing
            // them later recreates it.
            if(Program.ConsoleHandle == IntPtr.Zero) {
                ShowInTaskbar = true;
                FormBorderStyle = FormBorderStyle.Sizable;
                MinimizeBox = true;
            }
        }

        private void PlaybackWindow_Load(object sender, EventArgs e) {
            try {
                // Reads the feed name before anything else, so an empty Program.Info lands in the
                // generic catch and closes the form.
                Text = Program.Info[0].FeedName + " - Playback";

                // tell our parent that we're alive
                if(Program.ConsoleHandle != IntPtr.Zero) {
                    // Passes this window's handle so the console can post the messages handled in
                    // WndProc.
                    User32.SendMessage(Program.ConsoleHandle, Messages.VIEWER, Handle, IntPtr.Zero);
                }

                // All four handlers are attached before the playback is handed to the controls or
                // loaded, so no loading or image event is missed.
                playback = Program.Info[0].CreatePlayback();
                playback.NewImage += playback_NewImage;
                playback.LoadingStarted += playback_LoadingStarted;
                playback.LoadingFinished += playback_LoadingFinished;
                playback.PlayException += playback_PlayException;

                if((playback.Capabilities & PlaybackCapabilities.PreviewWindow) != 0) {
                    // we can directly draw in an overlay, so set it up to do so
                    playback.PreviewWindow = ImageFrame.Handle;
                    // With an overlay the playback paints the frame directly, so the PictureBox
                    // keeps no image of its own.
                    ImageFrame.Image = null;
                }

                // load the playback
                PlaybackControls.Playback = playback;
                // Sets the toolbar buttons from the initial capabilities; LoadingFinished
                // refreshes them once data arrives.
                UpdateStates();

                // Associate playback with control
                PlaybackControls.Playback = playback;

                // Shown before the requested date is loaded, so the loading message and wait
                // cursor are visible during that load.
                Show();

                // We want to end up at the last date the console was at
                Program.LoadRequestedDate(playback);

                // size if necessary
                if(needsInitialSize) {
                    // Polls every 250 ms until playback.Size is known; playback_NewImage can also
                    // complete the sizing earlier.
                    SizeTimer.Enabled = true;
                }
            } catch(PlaybackException ex) {
                // A PlaybackException carries a user-facing message, so it is shown as is; any
                // other failure gets a generic prefix. Both close the form.
                MessageBox.Show(this, ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            } catch(Exception ex) {
                MessageBox.Show(this, "There was a problem loading the playback:\r\n" + ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        private void playback_LoadingStarted(object sender, EventArgs e) {
            // Disables the toolbar and controls while loading, so no new request starts mid-load;
            // Refresh paints the message at once.
            Toolbar.Enabled = false;
            PlaybackControls.Enabled = false;
            UseWaitCursor = true;
            LoadingMessage.Visible = true;
            LoadingMessage.Refresh();
        }

        private void playback_LoadingFinished(object sender, EventArgs e) {
            Toolbar.Enabled = true;
            PlaybackControls.Enabled = true;
            UseWaitCursor = false;
            LoadingMessage.Visible = false;
            // Capabilities and image availability can change with each load, so the buttons are
            // re-evaluated here.
            UpdateStates();

            // With no images the frame is emptied and painted white directly, so the last frame of
            // the previous date is not left on screen.
            if(playback.HasImages == false) {
                ImageFrame.Image = null;
                ImageFrame.Refresh();
                using(Graphics g = ImageFrame.CreateGraphics()) {
                    g.Clear(Color.White);
                }
                MessageBox.Show(this, "There is no data to play back for this date.", "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void playback_PlayException(object sender, PlayExceptionEventArgs e) {
            // During close, errors from stopping the playback are not shown; a remote session is
            // just terminated.
            if(formClosing) {
                if( playback is Remote) {
                    (playback as Remote).TerminateSession();
                }
                return;
            }
            // Network errors let the user choose. Yes ends the session and closes the form. No
            // leaves StopPlaying untouched, so the playback may keep going.
            if(e.Exception is System.Net.WebException) {
                Logging.LogEntry("An error occurred while playing: " + e.Exception.Message, LogFeatures.PlaybackConsole, LogStatus.Recoverable);
                if(MessageBox.Show(this, String.Format("An error occurred while playing:\r\n{0}\r\n\r\nDo you want to close the playback session? Pressing no will try and keep the session open.", e.Exception.Message), "iCatcher Playback", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
                    if(playback is Remote) {
                        (playback as Remote).TerminateSession();
                    }
                    Close();
                    return;
                }
            } else if(e.Exception is RemoteSessionExpiredException) {
                // An expired remote session cannot continue, so playing stops and the form closes.
                e.StopPlaying = true;
                MessageBox.Show(e.Exception.Message);
                Close();
                return;
            } else {
                // Any other error stops playing but keeps the form open, and shows the full
                // exception text.
                e.StopPlaying = true;
                MessageBox.Show("An error occurred while playing.\r\n" + e.Exception.ToString());
            }
        }

        /// <summary>
        /// Mirrors playback_PlayException for errors raised by the playback controls. This handler
        /// never sets StopPlaying, and a PlaybackException only shows its message, without closing.
        /// </summary>
        private void PlaybackControls_ControlException(object sender,ControlExceptionEventArgs e) {
            if(formClosing) {
                if( playback is Remote) {
                    (playback as Remote).TerminateSession();
                }
                return;
            }

            if(e.Exception is System.Net.WebException) {
                Logging.LogEntry("An error occurred while playing: " + e.Exception.Message, LogFeatures.PlaybackConsole, LogStatus.Recoverable);
                if(MessageBox.Show(this, String.Format("An error occurred while playing:\r\n{0}\r\n\r\nDo you want to close the playback session? Pressing no will try and keep the session open.", e.Exception.Message), "iCatcher Playback", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
                    if(playback is Remote) {
                        (playback as Remote).TerminateSession();
                    }
                    Close();
                    return;
                }
            } else if(e.Exception is RemoteSessionExpiredException) {
                MessageBox.Show(e.Exception.Message);
                Close();
                return;
            } else if(e.Exception is PlaybackException) {
                MessageBox.Show(this, e.Exception.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            } else {
                MessageBox.Show("An error occurred:\r\n" + e.Exception.ToString());
            }
        }

        /// <summary>
        /// Enables buttons from the playback's capability flags and whether any image exists. Video
        /// needs images plus Forward or Backward; enhancement needs images plus Enhancement.
        /// </summary>
        private void UpdateStates() {
            PlaybackCapabilities capabilities = playback.Capabilities;
            bool hasImages = playback.HasImages;

            ToolbarAudio.Enabled = (capabilities & PlaybackCapabilities.Audio) != 0;
            ToolbarCopy.Enabled = hasImages;
            ToolbarPrint.Enabled = hasImages;
            ToolbarEnhancement.Enabled = hasImages && (capabilities & PlaybackCapabilities.Enhancement) != 0;
            ToolbarVideo.Enabled = hasImages && (capabilities & (PlaybackCapabilities.Forward | PlaybackCapabilities.Backward)) != 0;
            ToolbarGallery.Enabled = hasImages;
        }

        /// <summary>
        /// Only acts while the image frame has focus. Setting IsInputKey claims a key so it is
        /// treated as input rather than navigation; End is matched but does nothing.
        /// </summary>
        private void ImageFrame_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if(ActiveControl == ImageFrame) {
                switch(e.KeyCode) {
                    case Keys.End:
                        break;
                    case Keys.Next: // PgDn
                        // zoom out
                        ToolbarZoom_Click(ToolbarZoomOut, EventArgs.Empty);
                        e.IsInputKey = true;
                        break;
                    case Keys.Home:
                        // original size
                        ToolbarZoom_Click(ToolbarZoomNative, EventArgs.Empty);
                        e.IsInputKey = true;
                        break;
                    case Keys.Prior: // PgUp
                        // zoom in
                        ToolbarZoom_Click(ToolbarZoomIn, EventArgs.Empty);
                        e.IsInputKey = true;
                        break;
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                        // Arrow keys pan only in in-place zoom mode, by a tenth of the zoom
                        // rectangle per press. For example, Right on a 320x240 zoom shifts X by
                        // 32, and validateZoom then keeps it inside the image.
                        if(inPlaceZoom) {
                            Rectangle zoom = playback.Zoom;
                            switch(e.KeyCode) {
                                case Keys.Up:
                                    zoom.Offset(0, -(zoom.Height / 10));
                                    break;
                                case Keys.Down:
                                    zoom.Offset(0, zoom.Height / 10);
                                    break;
                                case Keys.Left:
                                    zoom.Offset(-(zoom.Width / 10), 0);
                                    break;
                                case Keys.Right:
                                    zoom.Offset(zoom.Width / 10, 0);
                                    break;
                            }
                            validateZoom(ref zoom);
                            playback.Zoom = zoom;
                            e.IsInputKey = true;
                        }
                        break;
                }
            }
        }

        private void ImageFrame_DoubleClick(object sender, EventArgs e) {
            // Acts only if more than the system double-click time has passed since the last
            // right-button press. Right-clicks used for recentering then do not also toggle
            // WireFrame.
            if(DateTime.Now.Ticks - lastClick > (SystemInformation.DoubleClickTime * TimeSpan.TicksPerMillisecond)) {
                blockImageResize = true;
                WireFrame = !WireFrame;

                // fixup the size, making sure it's large enough to include the control panel
                var size = new Size(Math.Max(ImageFrame.Size.Width, MinimumSize.Width), Math.Max(ImageFrame.Size.Height, MinimumSize.Height));
                var sizeDiff = size - imageContainer.ClientSize;
                // Changing Size by the container's shortfall moves the window frame;
                // blockImageResize keeps the image frame from being reset to the container
                // meanwhile.
                Size += sizeDiff;
                blockImageResize = false;
            }
        }

        private void ImageFrame_Click(object sender, EventArgs e) {
            ((Control)sender).Focus();
        }

        /// <summary>
        /// Each new frame replaces the PictureBox image; while first sizing is pending, the timer
        /// tick is run at once instead of waiting up to 250 ms.
        /// </summary>
        private void playback_NewImage(object sender, EventArgs e) {
            Image img = playback.GetImage();
            ImageFrame.Image = img;

            if(needsInitialSize) {
                SizeTimer_Tick(null, EventArgs.Empty);
            }
        }

        private void ImageFrame_Resize(object sender, EventArgs e) {
            // Centers the loading label. For example, a 400x300 client and a 120x30 label give
            // (140, 135).
            Size size = ImageFrame.ClientSize - LoadingMessage.Size;
            LoadingMessage.Location = new Point(size.Width / 2, size.Height / 2);

            // Resize, Move and Activated all ask the playback to realign its overlay preview
            // window, when one is used, with ImageFrame.
            if(playback != null) playback.UpdatePreviewWindow();
        }

        private void PlaybackWindow_Move(object sender, EventArgs e) {
            if(playback != null) playback.UpdatePreviewWindow();
        }

        private void PlaybackWindow_Activated(object sender, EventArgs e) {
            if(playback != null) playback.UpdatePreviewWindow();
        }

        /// <summary>
        /// Shared by the three zoom buttons and the keyboard handler, and branches on the sender's
        /// Name. In-place mode resizes playback.Zoom around its center; otherwise the window is
        /// rescaled.
        /// </summary>
        private void ToolbarZoom_Click(object sender, EventArgs e) {
            if(inPlaceZoom) {
                // just modifying the zoom
                if(((ToolStripButton)sender).Name == "ToolbarZoomNative") {
                    // reset it
                    playback.Zoom = Rectangle.Empty;
                } else {
                    Rectangle zoom = playback.Zoom;
                    // An empty zoom means the whole image, so its size becomes the full
                    // playback.Size before scaling.
                    if(zoom.IsEmpty) {
                        zoom.Size = playback.Size;
                    }

                    // Zoom out enlarges the visible rectangle by 1.25, capped at the image size;
                    // zoom in shrinks it, down to a tenth of the image.
                    var newSize = (SizeF)zoom.Size;
                    switch(((ToolStripButton)sender).Name) {
                        case "ToolbarZoomOut":
                            // zoom out, but not larger than the image itself
                            newSize.Width *= 1.25f;
                            newSize.Height *= 1.25f;
                            if(newSize.Width > playback.Size.Width) newSize.Width = playback.Size.Width;
                            if(newSize.Height > playback.Size.Height) newSize.Height = playback.Size.Height;
                            break;
                        case "ToolbarZoomIn":
                            // zoom in, but not smaller than 1/10 of the native size in each direction
                            newSize.Width /= 1.25f;
                            newSize.Height /= 1.25f;
                            if(newSize.Width < playback.Size.Width / 10) newSize.Width = playback.Size.Width / 10;
                            if(newSize.Height < playback.Size.Height / 10) newSize.Height = playback.Size.Height / 10;
                            break;
                    }

                    // center the new zoom
                    Size diff = zoom.Size - newSize.ToSize();
                    zoom = new Rectangle(new Point(zoom.X + diff.Width / 2, zoom.Y + diff.Height / 2), newSize.ToSize());

                    // make sure it is still valid
                    validateZoom(ref zoom);
                    playback.Zoom = zoom;
                }
            } else {
                // scaling the window's image
                SizeF newSize = ImageFrame.ClientSize;

                Size idealSize = playback.Size;
                // Without a known image size, the current client size acts as the native size for
                // the limits and the reset.
                if(idealSize.IsEmpty) idealSize = newSize.ToSize();

                switch(((ToolStripButton)sender).Name) {
                    case "ToolbarZoomOut":
                        // zoom out, but not smaller than 1/10 of the native size in each direction
                        newSize.Width /= 1.25f;
                        newSize.Height /= 1.25f;
                        if(newSize.Width < idealSize.Width / 10) newSize.Width = idealSize.Width / 10;
                        if(newSize.Height < idealSize.Height / 10) newSize.Height = idealSize.Height / 10;
                        break;
                    case "ToolbarZoomNative":
                        // reset it
                        newSize = idealSize;
                        break;
                    case "ToolbarZoomIn":
                        // zoom in, but not larger than 4x of the native size in each direction
                        newSize.Width *= 1.25f;
                        newSize.Height *= 1.25f;
                        if(newSize.Width > idealSize.Width * 4) newSize.Width = idealSize.Width * 4;
                        if(newSize.Height > idealSize.Height * 4) newSize.Height = idealSize.Height * 4;
                        break;
                }

                // resize the window accordingly
                ImageFrame.Size = newSize.ToSize() + imageBorderSize;
                Size diff = newSize.ToSize() - (imageContainer.ClientSize - imageBorderSize);
                blockImageResize = true;
                Size += diff;
                blockImageResize = false;
            }
        }

        /// <summary>
        /// Left button: FakeMouseUp(e) is called on the frame, and then Windows.DragWindow is
        /// called with the form handle. Right button: recenters the in-place zoom on the point
        /// clicked.
        /// </summary>
        private void ImageFrame_MouseDown(object sender, MouseEventArgs e) {
            switch(e.Button) {
                case MouseButtons.Left:
                    ImageFrame.FakeMouseUp(e);
                    Windows.DragWindow(Handle, 2);
                    break;
                case MouseButtons.Right:
                    // see where the click ended up and center a zoom around there
                    if(inPlaceZoom) {
                        Rectangle zoom = playback.Zoom;
                        // Maps the click from control pixels into image pixels within the current
                        // zoom. For example, zoom (100,50,320,240) on a 640x480 frame with a click
                        // at x=480 gives image x 100+0.75*320=340, so the new X is 340-160=180.
                        Point oldClick = new Point(
                            zoom.X + (int)(e.X / (float)((PictureBox)sender).ClientSize.Width * zoom.Width),
                            zoom.Y + (int)(e.Y / (float)((PictureBox)sender).ClientSize.Height * zoom.Height));
                        zoom = new Rectangle(new Point(oldClick.X - zoom.Width / 2, oldClick.Y - zoom.Height / 2), zoom.Size);

                        validateZoom(ref zoom);
                        playback.Zoom = zoom;
                    }
                    // Recorded for every right click, even outside zoom mode, so
                    // ImageFrame_DoubleClick can ignore it.
                    lastClick = DateTime.Now.Ticks;
                    break;
            }
        }

        /// <summary>
        /// Width is the widest of the visible bottom content plus the window chrome width, for
        /// example 461 + 16 = 477; height is never constrained. With neither controls nor toolbar
        /// (wire frame), there is no minimum.
        /// </summary>
        public override Size MinimumSize {
            get {
                if( PlaybackControls.Visible) {
                    Size size = PlaybackControls.MinimumSize;
                    return new Size(size.Width + Size.Width - ClientSize.Width, 0);
                } else if(WireFrame == false) {
                    Size size = Toolbar.PreferredSize;
                    return new Size(size.Width + Size.Width - ClientSize.Width, 0);
                }
                return Size.Empty;
            }
            set {
                // The setter passes values to the base, but the getter above never reads them
                // back.
                base.MinimumSize = value;
            }
        }



        /// <summary>
        /// Precedence is (!controlDown ^ zoomWindow) &amp;&amp; canZoom. With zoomWindow false, no
        /// Ctrl means in-place zoom and Ctrl means window scaling; zoomWindow true swaps that.
        /// Without the ExactFrame capability it is always false.
        /// </summary>
        private bool inPlaceZoom {
            get {
                bool controlDown = (ModifierKeys & Keys.Control) != 0;
                bool canZoom = (playback.Capabilities & PlaybackCapabilities.ExactFrame) != 0;
                return !controlDown ^ zoomWindow && canZoom;
            }
        }

        /// <summary>
        /// Shifts the rectangle, never resizes it, so that it stays inside playback.Size. Left/top
        /// are clamped first, and then the right/bottom check may push X or Y negative again if the
        /// rectangle is larger than the image.
        /// </summary>
        private void validateZoom(ref Rectangle zoom) {
            Size maxSize = playback.Size;
            if(zoom.X < 0) zoom.X = 0;
            if(zoom.Y < 0) zoom.Y = 0;
            if(zoom.X + zoom.Width > maxSize.Width) zoom.X = maxSize.Width - zoom.Width;
            if(zoom.Y + zoom.Height > maxSize.Height) zoom.Y = maxSize.Height - zoom.Height;
        }

        /// <summary>
        /// Sizes the window once: the client area takes the image size, scaled down to fit in 95%
        /// of the working area, and the window is moved back on screen if needed. Called by the
        /// timer and by playback_NewImage.
        /// </summary>
        private void SizeTimer_Tick(object sender, EventArgs e) {
            if(needsInitialSize == false) {
                SizeTimer.Enabled = false;
                return;
            }

            if(playback != null) {
                Size desiredClientSize = playback.Size;
                if(desiredClientSize.IsEmpty == false) {
                    needsInitialSize = false;
                    SizeTimer.Enabled = false;
                    Size diff = desiredClientSize - ImageFrame.ClientSize;
                    Size desiredSize = Size + diff;
                    // The working area is taken for the screen the desired bounds would cover.
                    Rectangle screenBounds = Screen.GetWorkingArea(new Rectangle(Location, desiredSize));

                    // ensure the desired size fits, by scaling it down if necessary
                    if(desiredSize.Height > screenBounds.Height * 0.95f) {
                        int extra = (int)(screenBounds.Height * 0.95f) - desiredSize.Height;
                        float factor = ((float)desiredClientSize.Height + extra) / desiredClientSize.Height;
                        desiredClientSize = new Size((int)(desiredClientSize.Width * factor), (int)(desiredClientSize.Height * factor));
                        diff = desiredClientSize - ImageFrame.ClientSize;
                        desiredSize = Size + diff;
                    }
                    // The width check runs after the height check, on the already reduced size, so
                    // both limits end up satisfied.
                    if(desiredSize.Width > screenBounds.Width * 0.95f) {
                        int extra = (int)(screenBounds.Width * 0.95f) - desiredSize.Width;
                        float factor = ((float)desiredClientSize.Width + extra) / desiredClientSize.Width;
                        desiredClientSize = new Size((int)(desiredClientSize.Width * factor), (int)(desiredClientSize.Height * factor));
                        diff = desiredClientSize - ImageFrame.ClientSize;
                        desiredSize = Size + diff;
                    }

                    // ensure the window is on-screen
                    Point location = Location;
                    // If the window would run past the working area's bottom or right edge, it is
                    // moved to 2.5% in from the working area's top or left edge.
                    if(location.Y + desiredSize.Height > screenBounds.Bottom) location.Y = screenBounds.Top + (int)(screenBounds.Height * 0.025f);
                    if(location.X + desiredSize.Width > screenBounds.Right) location.X = screenBounds.Left + (int)(screenBounds.Width * 0.025f);

                    Bounds = new Rectangle(location, desiredSize);
                }
            }
        }

        /// <summary>
        /// Height divided by width of the playback image, for example 480/640 = 0.75; with no size
        /// yet it falls back to 0.75 as well.
        /// </summary>
        public override float AspectRatio {
            get {
                Size size = playback.Size;
                if(size.IsEmpty) return 3 / 4f;
                return (float)size.Height / size.Width;
            }
            set {
                throw new Exception("The aspect ratio can not be set.");
            }
        }

        /// <summary>
        /// Holding Ctrl while resizing skips the base aspect-ratio handling and allows free
        /// resizing.
        /// </summary>
        protected override void AspectRatioOnResizing(ResizingEventArgs e) {
            if((ModifierKeys & Keys.Control) == 0) {
                base.AspectRatioOnResizing(e);
            }
        }

        /// <summary>
        /// Keeps the frame filling its container on ordinary user resizes.
        /// </summary>
        private void imageContainer_Resize(object sender, EventArgs e) {
            if(blockImageResize == false) {
                // simulate the scale resize because the wireFrame is blocking it
                ImageFrame.Size = imageContainer.ClientSize;
            }
        }

        /// <summary>
        /// Shows or hides the controls and changes the window height by the panel's height, so the
        /// image area keeps its size.
        /// </summary>
        private void ToolbarSettings_Click(object sender, EventArgs e) {
            blockImageResize = true;
            ToolbarSettings.Checked = !ToolbarSettings.Checked;
            PlaybackControls.Visible = ToolbarSettings.Checked;
            if(ToolbarSettings.Checked) {
                Size += new Size(0, PlaybackControls.Height);
            } else {
                Size -= new Size(0, PlaybackControls.Height);
            }

            // fixup the size, making sure it's large enough to include the control panel
            var size = new Size(Math.Max(ImageFrame.Size.Width, MinimumSize.Width), Math.Max(ImageFrame.Size.Height, MinimumSize.Height));
            var sizeDiff = size - imageContainer.ClientSize;
            Size += sizeDiff;
            blockImageResize = false;
        }

        /// <summary>
        /// The button's checked state is the source of truth, pushed to the playback on each click.
        /// </summary>
        private void ToolbarAudio_Click(object sender, EventArgs e) {
            ToolbarAudio.Checked = !ToolbarAudio.Checked;
            playback.Audio = ToolbarAudio.Checked;
        }

        /// <summary>
        /// Shared by Copy, Print and Gallery. The current frame and time are read first, and
        /// invalid file name characters in the feed name become '_', for use in a temp JPEG name
        /// such as "Feed 2000-01-01 12-00-00.000.jpg".
        /// </summary>
        private void ToolbarExport_Click(object sender, EventArgs e) {
            DateTime time = playback.FullTime;
            Image img = playback.GetImage();
            string filename = Program.Info[0].FeedName;
            foreach(char c in Path.GetInvalidFileNameChars()) filename = filename.Replace(c, '_');
            string path = Path.GetTempPath() + filename + " " + time.ToString("yyyy-MM-dd HH-mm-ss.fff") + ".jpg";
            switch(((ToolStripButton)sender).Name) {
                case "ToolbarCopy":
                    img.Save(path, ImageFormat.Jpeg);

                    // we can't apparently copy the saturated image directly to the clipboard
                    var fileList = new StringCollection();
                    fileList.Add(path);
                    DataObject data = new DataObject();
                    data.SetImage(img);
                    data.SetFileDropList(fileList);
                    Clipboard.SetDataObject(data);
                    break;
                case "ToolbarPrint":
                    var doc = new PrintDocument();
                    doc.DocumentName = "Image from " + Program.Info[0].FeedName + " at " + time.ToString();
                    // Each page is drawn by PrintPageContent, which fetches the frame again when
                    // printing.
                    doc.DefaultPageSettings.Landscape = true;

                    doc.PrintPage += PrintPageContent;

                    try {
                        doc.Print();
                    } catch(Exception ex) {
                        MessageBox.Show("There was an error printing the image:\n" + ex.Message, "Playback", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case "ToolbarGallery":
                    img.Save(path, ImageFormat.Jpeg);
                    Process galleryViewer = new Process();
                    // The gallery executable comes from the registry value, falling back to
                    // Gallery.exe in the application folder when the value or its key is absent.
                    galleryViewer.StartInfo.FileName = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\dorraNo\Components", "GalleryViewer", null) ?? Application.StartupPath + @"\Gallery.exe";
                    galleryViewer.StartInfo.Arguments = "\"" + path + "\"";
                    try {
                        galleryViewer.Start();
                    } catch(Exception ex) {
                        MessageBox.Show("There was an error loading the Gallery:\n" + ex.Message, "Playback", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the current frame unscaled at the page origin and the frame time 30 units below
        /// it, then disposes the image it obtained.
        /// </summary>
        private void PrintPageContent(object sender, PrintPageEventArgs e) {
            DateTime time = playback.FullTime;
            Image img = playback.GetImage();

            // add image
            Point location = new Point(0, 0);
            e.Graphics.DrawImageUnscaled(img, location);

            // add timestamp
            location.Offset(0, img.Height + 30);
            using(Font font = new Font("Arial", 10f))
                e.Graphics.DrawString("Frame time: " + time.ToString(), font, Brushes.Black, location);
            img.Dispose();
        }

        /// <summary>
        /// Same resize pattern as ToolbarSettings_Click, for the enhancement group. When enabling,
        /// both slider handlers reapply their current values; when disabling, the neutral factor 1
        /// and brightness 0 are set.
        /// </summary>
        private void ToolbarEnhancement_Click(object sender, EventArgs e) {
            blockImageResize = true;
            ToolbarEnhancement.Checked = !ToolbarEnhancement.Checked;
            EnhancementGroup.Visible = ToolbarEnhancement.Checked;
            if(ToolbarEnhancement.Checked) {
                Size += new Size(0, EnhancementGroup.Height);
            } else {
                Size -= new Size(0, EnhancementGroup.Height);
            }

            // fixup the size, making sure it's large enough to include the control panel
            var size = new Size(Math.Max(ImageFrame.Size.Width, MinimumSize.Width), Math.Max(ImageFrame.Size.Height, MinimumSize.Height));
            var sizeDiff = size - imageContainer.ClientSize;
            Size += sizeDiff;
            blockImageResize = false;

            if(ToolbarEnhancement.Checked) {
                EnhancementGamma_Scroll(sender, e);
                EnhancementBrightness_Scroll(sender, e);
            } else {
                playback.Enhancement = 1f;
                playback.Brightness = 0;
            }
        }

        /// <summary>
        /// Slider range -40..40 maps to a factor of 0.2..5; 0 gives 1. For example, 20 gives 3 and
        /// -20 gives 1/3.
        /// </summary>
        private void EnhancementGamma_Scroll(object sender, EventArgs e) {
            float factor = 1f;
            int value = EnhancementGamma.Value;
            if(value < 0) {
                factor = 1 / ((-value + 10f) / 10);
            } else if(value > 0) {
                factor = (value + 10f) / 10;
            }
            playback.Enhancement = factor;
        }

        private void EnhancementBrightness_Scroll(object sender, EventArgs e) {
            // Slider range -25..25 becomes brightness -250..250 in steps of 10.
            playback.Brightness = EnhancementBrightness.Value * 10;
        }

        /// <summary>
        /// Opens at most one video window; a second click activates the existing one.
        /// </summary>
        private void ToolbarVideo_Click(object sender, EventArgs e) {
            if(videoWindow == null) {
                videoWindow = new Video(this, playback);
                videoWindow.FormClosed += videoWindow_FormClosed;

                // Placed against the right edge of this window. If that leaves the working area,
                // it moves left by its own width and down by this window's frame height.
                Point loc = Location;
                loc.Offset(Size.Width, 0);

                Rectangle bounds = new Rectangle(loc, videoWindow.Size);
                if(Screen.GetWorkingArea(this).Contains(bounds) == false) {
                    loc.Offset(-bounds.Width, Size.Height - ClientSize.Height);
                }

                videoWindow.Location = loc;
                videoWindow.Show(this);
            } else {
                videoWindow.Activate();
            }
        }

        private void videoWindow_FormClosed(object sender, FormClosedEventArgs e) {
            videoWindow = null;
        }

        /// <summary>
        /// Handles console messages; unknown messages and unknown WM_COPYDATA kinds go to the base
        /// WndProc.
        /// </summary>
        protected override void WndProc(ref Message m) {
            switch((uint)m.Msg) {
                case Messages.VIEWER_VISIBLE:
                    // show/hide the viewer
                    Windows.AttachWindows(Program.ConsoleHandle);
                    Visible = m.WParam.ToInt32() != 0;
                    Windows.DetachWindows(Program.ConsoleHandle);
                    break;
                case Messages.VIEWER_ZOOM_STATE:
                    // get the zoom state
                    zoomWindow = m.WParam.ToInt32() != 0;
                    break;
                case Messages.VIEWER_RELOAD:
                    // reload the playback
                    bool reload = false;
                    // WParam 0 reloads unconditionally. Otherwise WParam is a whole OLE Automation
                    // date, and only a playback on that same day reloads.
                    if(m.WParam.ToInt32() == 0) {
                        reload = true;
                    } else {
                        DateTime loadDate = DateTime.FromOADate(m.WParam.ToInt32());
                        if(playback.FullTime.Date == loadDate) {
                            reload = true;
                        }
                    }
                    if(reload) {
                        try {
                            playback.Reload();
                        } catch(PlaybackException ex) {
                            MessageBox.Show(this, ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Close();
                        } catch(Exception ex) {
                            MessageBox.Show(this, "There was a problem loading the playback:\r\n" + ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Close();
                        }
                    }

                    break;
                case Messages.VIEWER_GOTO_TIME:
                    // move to a specific time
                    try {
                        // LParam is taken as milliseconds; for example, 3600000 moves to one hour.
                        playback.Time = new TimeSpan(0, 0, 0, 0, m.LParam.ToInt32());
                    } catch(PlaybackException ex) {
                        MessageBox.Show(this, ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                    } catch(Exception ex) {
                        MessageBox.Show(this, "There was a problem during the playback:\r\n" + ex.Message, "iCatcher Playback", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                    }
                    break;
                case Messages.VIEWER_POSITION:
                    // resend the window position
                    SendWindowPosition();
                    break;
                case Messages.WM_COPYDATA: {
                    // handle passing various information
                    User32.COPYDATASTRUCT data = (User32.COPYDATASTRUCT)m.GetLParam(typeof(User32.COPYDATASTRUCT));
                    switch((uint) data.dwData) {
                        case Messages.VIEWER_POSITION2:
                            // just pass the object from one process to the other
                            WindowPosition pos = new WindowPosition(data.lpData);
                            pos.AdjustFor(this);
                            if(pos.Location.IsEmpty) {
                                StartPosition = FormStartPosition.WindowsDefaultLocation;
                            } else {
                                Location = pos.Location;
                            }
                            if(pos.Size.IsEmpty == false) {
                                Size = pos.Size;
                                needsInitialSize = false;
                            }
                            break;
                        case Messages.VIEWER_SETTINGS: {
                            // convert the string to a dictionary
                            string info = Marshal.PtrToStringUni(data.lpData, (int)(data.cbData / 2));
                            settings.Clear();
                            foreach(string setting in info.Split(new [] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
                                string[] parts = setting.Split(new [] {'='}, 2);
                                settings.Add(parts[0], parts[1]);
                            }
                        }
                            break;
                        default:
                            base.WndProc(ref m);
                            break;
                    }
                }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Copies a WindowPosition into unmanaged memory, points a COPYDATASTRUCT at it and sends
        /// both to the console. SendMessage returns only after the receiver has handled the
        /// message, so both blocks can be freed right afterwards.
        /// </summary>
        private void SendWindowPosition() {
            if(Program.ConsoleHandle != IntPtr.Zero) {
                var pos = new WindowPosition(this);
                var posData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WindowPosition)));
                Marshal.StructureToPtr(pos, posData, true);
                var copyStruct = new User32.COPYDATASTRUCT
                {
                    dwData = new UIntPtr(Messages.VIEWER_POSITION2),
                    cbData = (uint)Marshal.SizeOf(typeof(WindowPosition)),
                    lpData = posData
                };
                var copyData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(User32.COPYDATASTRUCT)));
                Marshal.StructureToPtr(copyStruct, copyData, true);
                User32.SendMessage(Program.ConsoleHandle, Messages.WM_COPYDATA, Handle, copyData);
                Marshal.FreeHGlobal(copyData);
                Marshal.FreeHGlobal(posData);
            }
        }

        /// <summary>
        /// Serializes settings in the same key=value CRLF form that the VIEWER_SETTINGS case
        /// parses. cbData counts two bytes per character and excludes the terminator.
        /// </summary>
        private void SendWindowSettings() {
            if(Program.ConsoleHandle != IntPtr.Zero) {
                string info = string.Empty;
                foreach(KeyValuePair<string, string> kvp in settings) {
                    info += kvp.Key + "=" + kvp.Value + "\r\n";
                }
                var count = (uint)(info.Length * 2);
                var data = Marshal.StringToHGlobalUni(info);
                var copyStruct = new User32.COPYDATASTRUCT {
                    dwData = new UIntPtr(Messages.VIEWER_SETTINGS),
                    cbData = count,
                    lpData = data
                };
                var copyData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(User32.COPYDATASTRUCT)));
                Marshal.StructureToPtr(copyStruct, copyData, true);
                User32.SendMessage(Program.ConsoleHandle, Messages.WM_COPYDATA, Handle, copyData);
                Marshal.FreeHGlobal(copyData);
                Marshal.FreeHGlobal(data);
            }
        }

        private void PlaybackWindow_FormClosed(object sender, FormClosedEventArgs e) {
            // Set before Stop so errors raised while stopping are silenced by the exception
            // handlers.
            formClosing = true;
            if(playback != null) {
                // force the processing to stop
                try {
                    playback.Stop();
                    // The controls are detached before Dispose so they no longer use a disposed
                    // playback; any failure during shutdown is ignored.
                    PlaybackControls.Playback = null;
                    playback.Dispose();
                } catch(Exception) {
                }
                playback = null;
            }

            if(Program.ConsoleHandle != IntPtr.Zero) {
                // Position and settings are sent before the closing notifications, while the
                // console still treats this viewer as active.
                SendWindowPosition();
                SendWindowSettings();
                // tell our parent that we are no longer used (this doesn't actually
                // close our process)
                User32.SendMessage(Program.ConsoleHandle, Messages.WM_CLOSE_VIEWER, IntPtr.Zero, IntPtr.Zero);

                // tell the main program that we closed, to clean up our mess
                User32.SendMessage(Program.ConsoleHandle, Messages.VIEWER_CLOSED, Handle, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Owns the timer and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private PlaybackControl PlaybackControls;
        private GroupBox EnhancementGroup;
        private TrackBar EnhancementBrightness;
        private TrackBar EnhancementGamma;
        private ToolStripButton ToolbarSettings;
        private ToolStripButton ToolbarZoomOut;
        private ToolStripButton ToolbarZoomNative;
        private ToolStripButton ToolbarZoomIn;
        private ToolStripButton ToolbarAudio;
        private ToolStripButton ToolbarCopy;
        private ToolStripButton ToolbarPrint;
        private ToolStripButton ToolbarEnhancement;
        private ToolStripButton ToolbarVideo;
        private ToolStripButton ToolbarGallery;
        private ToolStrip Toolbar;
        private PictureBoxContainer ImageFrame;
        private Timer SizeTimer;
        private Panel imageContainer;
        private Panel wireFramePanel;
        private Label LoadingMessage;

        /// <summary>
        /// Disposes the designer container, and with it SizeTimer, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: Toolbar on top, and wireFramePanel filling the rest with
        /// imageContainer (frame plus loading label) and bottom-docked enhancement group and
        /// controls. It sets the slider ranges used by the scroll handlers, the 250 ms size timer,
        /// and a tool-window style that the constructor overrides when running standalone.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            Label EnhancementBrightnessLabel;
            Label EnhancementGammaLabel;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PlaybackWindow));
            this.Toolbar = new ToolStrip();
            this.ToolbarSettings = new ToolStripButton();
            this.ToolbarZoomOut = new ToolStripButton();
            this.ToolbarZoomNative = new ToolStripButton();
            this.ToolbarZoomIn = new ToolStripButton();
            this.ToolbarAudio = new ToolStripButton();
            this.ToolbarCopy = new ToolStripButton();
            this.ToolbarPrint = new ToolStripButton();
            this.ToolbarEnhancement = new ToolStripButton();
            this.ToolbarVideo = new ToolStripButton();
            this.ToolbarGallery = new ToolStripButton();
            this.ImageFrame = new PictureBoxContainer();
            this.EnhancementGroup = new GroupBox();
            this.EnhancementBrightness = new TrackBar();
            this.EnhancementGamma = new TrackBar();
            this.PlaybackControls = new PlaybackControl();
            this.SizeTimer = new Timer(this.components);
            this.imageContainer = new Panel();
            this.LoadingMessage = new Label();
            this.wireFramePanel = new Panel();
            EnhancementBrightnessLabel = new Label();
            EnhancementGammaLabel = new Label();
            this.Toolbar.SuspendLayout();
            ((ISupportInitialize)(this.ImageFrame)).BeginInit();
            this.EnhancementGroup.SuspendLayout();
            ((ISupportInitialize)(this.EnhancementBrightness)).BeginInit();
            ((ISupportInitialize)(this.EnhancementGamma)).BeginInit();
            this.imageContainer.SuspendLayout();
            this.wireFramePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // EnhancementBrightnessLabel
            // 
            EnhancementBrightnessLabel.AutoSize = true;
            EnhancementBrightnessLabel.Location = new Point(12, 55);
            EnhancementBrightnessLabel.Name = "EnhancementBrightnessLabel";
            EnhancementBrightnessLabel.Size = new Size(56, 13);
            EnhancementBrightnessLabel.TabIndex = 2;
            EnhancementBrightnessLabel.Text = "&Brightness";
            // 
            // EnhancementGammaLabel
            // 
            EnhancementGammaLabel.AutoSize = true;
            EnhancementGammaLabel.Location = new Point(12, 19);
            EnhancementGammaLabel.Name = "EnhancementGammaLabel";
            EnhancementGammaLabel.Size = new Size(73, 13);
            EnhancementGammaLabel.TabIndex = 0;
            EnhancementGammaLabel.Text = "&Enhancement";
            // 
            // Toolbar
            // 
            this.Toolbar.GripStyle = ToolStripGripStyle.Hidden;
            this.Toolbar.Items.AddRange(new ToolStripItem[] {
                this.ToolbarSettings,
                this.ToolbarZoomOut,
                this.ToolbarZoomNative,
                this.ToolbarZoomIn,
                this.ToolbarAudio,
                this.ToolbarCopy,
                this.ToolbarPrint,
                this.ToolbarEnhancement,
                this.ToolbarVideo,
                this.ToolbarGallery});
            this.Toolbar.Location = new Point(0, 0);
            this.Toolbar.Name = "Toolbar";
            this.Toolbar.Size = new Size(484, 25);
            this.Toolbar.TabIndex = 0;
            // 
            // ToolbarSettings
            // 
            this.ToolbarSettings.Checked = true;
            this.ToolbarSettings.CheckState = CheckState.Checked;
            this.ToolbarSettings.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarSettings.Image = ((Image)(resources.GetObject("ToolbarSettings.Image")));
            this.ToolbarSettings.ImageTransparentColor = Color.Magenta;
            this.ToolbarSettings.Name = "ToolbarSettings";
            this.ToolbarSettings.Size = new Size(23, 22);
            this.ToolbarSettings.Text = "Show contro&ls";
            this.ToolbarSettings.ToolTipText = "Show/hide the playback controls";
            this.ToolbarSettings.Click += new EventHandler(this.ToolbarSettings_Click);
            // 
            // ToolbarZoomOut
            // 
            this.ToolbarZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarZoomOut.Image = ((Image)(resources.GetObject("ToolbarZoomOut.Image")));
            this.ToolbarZoomOut.ImageTransparentColor = Color.Magenta;
            this.ToolbarZoomOut.Name = "ToolbarZoomOut";
            this.ToolbarZoomOut.Size = new Size(23, 22);
            this.ToolbarZoomOut.Text = "Zoom &out";
            this.ToolbarZoomOut.Click += new EventHandler(this.ToolbarZoom_Click);
            // 
            // ToolbarZoomNative
            // 
            this.ToolbarZoomNative.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarZoomNative.Image = ((Image)(resources.GetObject("ToolbarZoomNative.Image")));
            this.ToolbarZoomNative.ImageTransparentColor = Color.Magenta;
            this.ToolbarZoomNative.Name = "ToolbarZoomNative";
            this.ToolbarZoomNative.Size = new Size(23, 22);
            this.ToolbarZoomNative.Text = "Original si&ze";
            this.ToolbarZoomNative.Click += new EventHandler(this.ToolbarZoom_Click);
            // 
            // ToolbarZoomIn
            // 
            this.ToolbarZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarZoomIn.Image = ((Image)(resources.GetObject("ToolbarZoomIn.Image")));
            this.ToolbarZoomIn.ImageTransparentColor = Color.Magenta;
            this.ToolbarZoomIn.Name = "ToolbarZoomIn";
            this.ToolbarZoomIn.Size = new Size(23, 22);
            this.ToolbarZoomIn.Text = "Zoom &in";
            this.ToolbarZoomIn.Click += new EventHandler(this.ToolbarZoom_Click);
            // 
            // ToolbarAudio
            // 
            this.ToolbarAudio.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarAudio.Image = ((Image)(resources.GetObject("ToolbarAudio.Image")));
            this.ToolbarAudio.ImageTransparentColor = Color.Magenta;
            this.ToolbarAudio.Name = "ToolbarAudio";
            this.ToolbarAudio.Size = new Size(23, 22);
            this.ToolbarAudio.Text = "&Audio";
            this.ToolbarAudio.Click += new EventHandler(this.ToolbarAudio_Click);
            // 
            // ToolbarCopy
            // 
            this.ToolbarCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarCopy.Image = ((Image)(resources.GetObject("ToolbarCopy.Image")));
            this.ToolbarCopy.ImageTransparentColor = Color.Magenta;
            this.ToolbarCopy.Name = "ToolbarCopy";
            this.ToolbarCopy.Size = new Size(23, 22);
            this.ToolbarCopy.Text = "&Copy";
            this.ToolbarCopy.Click += new EventHandler(this.ToolbarExport_Click);
            // 
            // ToolbarPrint
            // 
            this.ToolbarPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarPrint.Image = ((Image)(resources.GetObject("ToolbarPrint.Image")));
            this.ToolbarPrint.ImageTransparentColor = Color.Magenta;
            this.ToolbarPrint.Name = "ToolbarPrint";
            this.ToolbarPrint.Size = new Size(23, 22);
            this.ToolbarPrint.Text = "&Print";
            this.ToolbarPrint.Click += new EventHandler(this.ToolbarExport_Click);
            // 
            // ToolbarEnhancement
            // 
            this.ToolbarEnhancement.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarEnhancement.Image = ((Image)(resources.GetObject("ToolbarEnhancement.Image")));
            this.ToolbarEnhancement.ImageTransparentColor = Color.Magenta;
            this.ToolbarEnhancement.Name = "ToolbarEnhancement";
            this.ToolbarEnhancement.Size = new Size(23, 22);
            this.ToolbarEnhancement.Text = "&Enhancement";
            this.ToolbarEnhancement.ToolTipText = "Enable/disable image enhancement";
            this.ToolbarEnhancement.Click += new EventHandler(this.ToolbarEnhancement_Click);
            // 
            // ToolbarVideo
            // 
            this.ToolbarVideo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarVideo.Image = ((Image)(resources.GetObject("ToolbarVideo.Image")));
            this.ToolbarVideo.ImageTransparentColor = Color.Magenta;
            this.ToolbarVideo.Name = "ToolbarVideo";
            this.ToolbarVideo.Size = new Size(23, 22);
            this.ToolbarVideo.Text = "&Video generation";
            this.ToolbarVideo.Click += new EventHandler(this.ToolbarVideo_Click);
            // 
            // ToolbarGallery
            // 
            this.ToolbarGallery.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.ToolbarGallery.Image = ((Image)(resources.GetObject("ToolbarGallery.Image")));
            this.ToolbarGallery.ImageTransparentColor = Color.Magenta;
            this.ToolbarGallery.Name = "ToolbarGallery";
            this.ToolbarGallery.Size = new Size(23, 22);
            this.ToolbarGallery.Text = "&Gallery";
            this.ToolbarGallery.Click += new EventHandler(this.ToolbarExport_Click);
            // 
            // ImageFrame
            // 
            this.ImageFrame.BackColor = Color.White;
            this.ImageFrame.BorderStyle = BorderStyle.Fixed3D;
            this.ImageFrame.Location = new Point(0, 0);
            this.ImageFrame.Name = "ImageFrame";
            this.ImageFrame.Size = new Size(335, 283);
            this.ImageFrame.SizeMode = PictureBoxSizeMode.StretchImage;
            this.ImageFrame.TabIndex = 1;
            this.ImageFrame.TabStop = false;
            this.ImageFrame.Click += new EventHandler(this.ImageFrame_Click);
            this.ImageFrame.DoubleClick += new EventHandler(this.ImageFrame_DoubleClick);
            this.ImageFrame.MouseDown += new MouseEventHandler(this.ImageFrame_MouseDown);
            this.ImageFrame.PreviewKeyDown += new PreviewKeyDownEventHandler(this.ImageFrame_PreviewKeyDown);
            this.ImageFrame.Resize += new EventHandler(this.ImageFrame_Resize);
            // 
            // EnhancementGroup
            // 
            this.EnhancementGroup.Controls.Add(this.EnhancementBrightness);
            this.EnhancementGroup.Controls.Add(this.EnhancementGamma);
            this.EnhancementGroup.Controls.Add(EnhancementBrightnessLabel);
            this.EnhancementGroup.Controls.Add(EnhancementGammaLabel);
            this.EnhancementGroup.Dock = DockStyle.Bottom;
            this.EnhancementGroup.Location = new Point(0, 283);
            this.EnhancementGroup.Name = "EnhancementGroup";
            this.EnhancementGroup.Size = new Size(484, 91);
            this.EnhancementGroup.TabIndex = 1;
            this.EnhancementGroup.TabStop = false;
            this.EnhancementGroup.Text = "Image enhancement";
            this.EnhancementGroup.Visible = false;
            // 
            // EnhancementBrightness
            // 
            this.EnhancementBrightness.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.EnhancementBrightness.AutoSize = false;
            this.EnhancementBrightness.Location = new Point(91, 55);
            this.EnhancementBrightness.Maximum = 25;
            this.EnhancementBrightness.Minimum = -25;
            this.EnhancementBrightness.Name = "EnhancementBrightness";
            this.EnhancementBrightness.Size = new Size(381, 30);
            this.EnhancementBrightness.TabIndex = 3;
            this.EnhancementBrightness.TickFrequency = 5;
            this.EnhancementBrightness.Scroll += new EventHandler(this.EnhancementBrightness_Scroll);
            // 
            // EnhancementGamma
            // 
            this.EnhancementGamma.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.EnhancementGamma.AutoSize = false;
            this.EnhancementGamma.Location = new Point(91, 19);
            this.EnhancementGamma.Maximum = 40;
            this.EnhancementGamma.Minimum = -40;
            this.EnhancementGamma.Name = "EnhancementGamma";
            this.EnhancementGamma.Size = new Size(381, 30);
            this.EnhancementGamma.TabIndex = 1;
            this.EnhancementGamma.TickFrequency = 8;
            this.EnhancementGamma.Scroll += new EventHandler(this.EnhancementGamma_Scroll);
            // 
            // PlaybackControls
            // 
            this.PlaybackControls.Dock = DockStyle.Bottom;
            this.PlaybackControls.Location = new Point(0, 374);
            this.PlaybackControls.MinimumSize = new Size(461, 117);
            this.PlaybackControls.Name = "PlaybackControls";
            this.PlaybackControls.Playback = null;
            this.PlaybackControls.ShowResizeHandle = true;
            this.PlaybackControls.Size = new Size(484, 117);
            this.PlaybackControls.TabIndex = 2;
            this.PlaybackControls.ControlException += new EventHandler<ControlExceptionEventArgs>(this.PlaybackControls_ControlException);
            // 
            // SizeTimer
            // 
            this.SizeTimer.Interval = 250;
            this.SizeTimer.Tick += new EventHandler(this.SizeTimer_Tick);
            // 
            // imageContainer
            // 
            this.imageContainer.Controls.Add(this.LoadingMessage);
            this.imageContainer.Controls.Add(this.ImageFrame);
            this.imageContainer.Dock = DockStyle.Fill;
            this.imageContainer.Location = new Point(0, 0);
            this.imageContainer.Name = "imageContainer";
            this.imageContainer.Size = new Size(484, 283);
            this.imageContainer.TabIndex = 3;
            this.imageContainer.Resize += new EventHandler(this.imageContainer_Resize);
            // 
            // LoadingMessage
            // 
            this.LoadingMessage.AutoSize = true;
            this.LoadingMessage.BorderStyle = BorderStyle.FixedSingle;
            this.LoadingMessage.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LoadingMessage.Location = new Point(112, 108);
            this.LoadingMessage.Name = "LoadingMessage";
            this.LoadingMessage.Padding = new Padding(8);
            this.LoadingMessage.Size = new Size(119, 31);
            this.LoadingMessage.TabIndex = 2;
            this.LoadingMessage.Text = "Please wait, loading";
            this.LoadingMessage.Visible = false;
            // 
            // wireFramePanel
            // 
            this.wireFramePanel.Controls.Add(this.imageContainer);
            this.wireFramePanel.Controls.Add(this.EnhancementGroup);
            this.wireFramePanel.Controls.Add(this.PlaybackControls);
            this.wireFramePanel.Dock = DockStyle.Fill;
            this.wireFramePanel.Location = new Point(0, 25);
            this.wireFramePanel.Name = "wireFramePanel";
            this.wireFramePanel.Size = new Size(484, 491);
            this.wireFramePanel.TabIndex = 4;
            // 
            // PlaybackWindow
            // 
            this.AspectRatioControl = this.imageContainer;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(484, 516);
            this.Controls.Add(this.wireFramePanel);
            this.Controls.Add(this.Toolbar);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlaybackWindow";
            this.PreserveAspectRatio = true;
            this.ShowInTaskbar = false;
            this.Text = "Form";
            this.Activated += new EventHandler(this.PlaybackWindow_Activated);
            this.FormClosed += new FormClosedEventHandler(this.PlaybackWindow_FormClosed);
            this.Load += new EventHandler(this.PlaybackWindow_Load);
            this.Move += new EventHandler(this.PlaybackWindow_Move);
            this.Toolbar.ResumeLayout(false);
            this.Toolbar.PerformLayout();
            ((ISupportInitialize)(this.ImageFrame)).EndInit();
            this.EnhancementGroup.ResumeLayout(false);
            this.EnhancementGroup.PerformLayout();
            ((ISupportInitialize)(this.EnhancementBrightness)).EndInit();
            ((ISupportInitialize)(this.EnhancementGamma)).EndInit();
            this.imageContainer.ResumeLayout(false);
            this.imageContainer.PerformLayout();
            this.wireFramePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
