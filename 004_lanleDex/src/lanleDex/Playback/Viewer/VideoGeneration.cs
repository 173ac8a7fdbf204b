using System;
using AviFile;
using System.IO;

namespace lanleDex.Playback.Viewer {
    
    /// <summary>
    /// Generates the video file.
    /// </summary>
    internal class VideoGeneration {
        private Playback playback;

        /// <summary>
        /// Initializes a new instance of the VideoGeneration class.
        /// </summary>
        /// <param name="playback">Instance of the Playback class.</param>
        public VideoGeneration(Playback playback) {
            if (playback == null) throw new ArgumentNullException("playback");

            this.playback = playback;
        }
        
        public delegate bool GetCodecDelegate(ref CodecData codecData, ref int codecFramerate);
        /// <summary>
        /// This is called before the process begins
        /// and allows to set the codec and framerate from the user and set them in the passed parameter
        /// references.
        /// </summary>
        public event GetCodecDelegate GetCodec;

        /// <summary>
        /// Creates a video avi file with the content of the playback capture file
        /// between the start and end date times.
        /// </summary>
        /// <param name="start">The start date time of captured images.</param>
        /// <param name="end">The end date time of captured images.</param>
        /// <param name="filename">The path to the video file to be created.</param>
        /// <param name="sizeLimit">The maximum size in bytes allowed for the resulting file. Starting with this size an exception is thrown.</param>
        /// <param name="progressCallback">Function to be called when progress occurs. The return value of this function indicates
        /// if the process should stop.</param>
        public void CreateVideo(DateTime start, DateTime end, string filename, int sizeLimit, ProgressCallback progressCallback) {
            this.CreateVideo(start.TimeOfDay, end.TimeOfDay, filename, sizeLimit, progressCallback);
        }
        public virtual void CreateVideo(TimeSpan start, TimeSpan end, string filename, int sizeLimit, ProgressCallback progressCallback) {
            // A recorder that can write the file itself is checked first, so VideoDump wins when
            // both are set; with neither set nothing is written and no error is raised.
            if((this.playback.Capabilities & PlaybackCapabilities.VideoDump) != 0) {
                System.Console.WriteLine("Using direct dump");
                this.CreateVideoDump(start, end, filename, sizeLimit, progressCallback);
            } else if((this.playback.Capabilities & PlaybackCapabilities.VideoSequence) != 0) {
                this.CreateVideoSequence(start, end, filename, sizeLimit, progressCallback);
            }

        }

        /// <summary>
        /// Any existing file is removed before the recorder writes, so a stale file is never
        /// mistaken for new output.
        /// </summary>
        private void CreateVideoDump(TimeSpan start, TimeSpan end, string filename, int sizeLimit, ProgressCallback progressCallback) {
            File.Delete(filename);

            this.playback.CreateVideo(start, end, filename, sizeLimit, progressCallback);
        }

        private void CreateVideoSequence(TimeSpan start, TimeSpan end, string filename, int sizeLimit, ProgressCallback progressCallback) {
            // 
            // Get the codec and framerate
            // 
            CodecData codecData = new CodecData();
            int codecFramerate = 5;
            // With no handler attached, or when the handler returns false, the export ends quietly
            // before any file is touched; the handler may change the default of 5 frames per
            // second.
            if (this.GetCodec == null || !this.GetCodec(ref codecData, ref codecFramerate)) return;



            System.Console.WriteLine("Create Video Sequence");

            
            // Make sure the file doesn't exist.
            File.Delete(filename);


            // Get the frame count
            int frameCount = this.playback.StartVideoSequence(start, end);
            // Frames written so far, used only for the progress percentage.
            int iCount = 0;
            // Thrown before the AVI file is created, so an empty range leaves no file behind.
            if (frameCount == 0)
                throw new NoVideoFramesException();                    
        

            AviManager aviManager = null;

            VideoStream aviVideoStream = null;

            try {
                Avi.AVICOMPRESSOPTIONS aviCompressionOptions = codecData.GetCompressOptions();
                aviManager = new AviManager(filename, false);

                aviVideoStream = null;


                do {
                    System.Drawing.Bitmap frame = this.playback.GetVideoFrame();
                    // The first frame creates the stream, which takes its size and format from
                    // that bitmap; later frames are appended to it.
                    if (aviVideoStream == null) {
                        // A zero handler means no codec was chosen, so the stream is added
                        // uncompressed.
                        if (aviCompressionOptions.fccHandler == 0) {
                            aviVideoStream = aviManager.AddVideoStream(false, codecFramerate, frame);
                        } else {
                            aviVideoStream = aviManager.AddVideoStream(aviCompressionOptions, codecFramerate, frame);
                        }
                    } else {
                        aviVideoStream.AddFrame(frame);
                    }

                    // Check if the size limit was reached.
                    FileInfo fileInfo = new FileInfo(filename);
                    // The size is checked after each frame, so the file may exceed the limit by up
                    // to one frame before the exception stops the export.
                    if (fileInfo.Exists && fileInfo.Length >= sizeLimit)
                        throw new VideoSizeLimitReachedException(sizeLimit, fileInfo.Length, this.playback.GetVideoTime().TimeOfDay);


                    iCount++;
                    // Percent done, for example 30 of 120 frames gives 25; a true return from the
                    // callback ends the loop early and keeps what was written.
                    if (progressCallback((int)(((float)iCount / frameCount) * 100), "Exporting frame from " + this.playback.GetVideoTime().ToString()))
                        break;


                } while (this.playback.NextVideoFrame());

            } finally {
                if (aviManager != null) {
                    aviManager.Close();
                }

                aviVideoStream = null;
                aviManager = null;

                // Runs on every exit, including the size limit exception, so the recorder's
                // sequence is always ended after a successful start.
                this.playback.EndVideoSequence();




            }
        }
    }

    internal class NoVideoFramesException : VideoGenerationException {
        internal NoVideoFramesException() : base("There are no images between the times specified.") { }
    }
}
