// STAND-IN, not AForge.NET: a small replacement for the members of AForge.NET's video libraries
// that WebCamRecorder.cs calls, since no registry here serves them and DirectShow needs Windows
// and a camera. The camera is a picture file: when the environment variable STUB_CAMERA names
// one, a single camera is listed, and its frames are that picture read anew about ten times a
// second. With STUB_CAMERA unset, no camera is listed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string MonikerString { get; set; }
    }

    /// <summary>
    /// Lists the one picture camera that STUB_CAMERA names, or none.
    /// </summary>
    public class FilterInfoCollection
    {
        readonly List<FilterInfo> cameras = new List<FilterInfo>();

        public FilterInfoCollection(Guid category)
        {
            string picture = Environment.GetEnvironmentVariable("STUB_CAMERA");
            if (category == FilterCategory.VideoInputDevice && !string.IsNullOrEmpty(picture))
                cameras.Add(new FilterInfo { MonikerString = picture });
        }

        public int Count { get { return cameras.Count; } }

        public FilterInfo this[int index] { get { return cameras[index]; } }
    }

    /// <summary>
    /// A camera whose frames are read from the picture file that the moniker names.
    /// </summary>
    public class VideoCaptureDevice
    {
        readonly string picture;
        Thread thread;
        ManualResetEvent stop = new ManualResetEvent(false);

        public VideoCaptureDevice(string moniker)
        {
            picture = moniker;
        }

        public event NewFrameEventHandler NewFrame;

        public void Start()
        {
            if (thread != null)
                return;
            stop.Reset();
            thread = new Thread(() =>
            {
                do
                {
                    using (Bitmap frame = new Bitmap(picture))
                    {
                        NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    }
                } while (!stop.WaitOne(100));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            if (thread == null)
                return;
            stop.Set();
            thread.Join();
            thread = null;
        }
    }
}
