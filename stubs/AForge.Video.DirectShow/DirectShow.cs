// Stand-in for AForge.Video.DirectShow (AForge.NET's DirectShow cameras), which no package
// registry serves. DirectShow is Windows only: this stand-in finds no capture device, so a
// device list is empty, a device has no capabilities and starting it reports an error.
using System;
using System.Collections.Generic;
using System.Drawing;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    public class FilterInfoCollection
    {
        readonly List<FilterInfo> filters = new List<FilterInfo>();

        /// <summary>The devices of the category present on this machine: none.</summary>
        public FilterInfoCollection(Guid category)
        {
        }

        public int Count
        {
            get { return filters.Count; }
        }

        public FilterInfo this[int index]
        {
            get { return filters[index]; }
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; private set; }
    }

    public class VideoCaptureDevice : IVideoSource
    {
        readonly string moniker;

        public VideoCaptureDevice(string deviceMoniker)
        {
            moniker = deviceMoniker;
        }

        /// <summary>No device runs, so no frame ever arrives.</summary>
        public event NewFrameEventHandler NewFrame { add { } remove { } }
        public event VideoSourceErrorEventHandler VideoSourceError;

        /// <summary>No device is found for the moniker, so it offers no frame size.</summary>
        public VideoCapabilities[] VideoCapabilities
        {
            get { return new VideoCapabilities[0]; }
        }

        public int FramesReceived
        {
            get { return 0; }
        }

        public bool IsRunning
        {
            get { return false; }
        }

        /// <summary>Opening a device that is not there fails, as the real source reports it.</summary>
        public void Start()
        {
            VideoSourceError?.Invoke(this, new VideoSourceErrorEventArgs("Failed creating device object for moniker " + moniker));
        }

        public void SignalToStop()
        {
        }

        public void WaitForStop()
        {
        }

        public void Stop()
        {
        }
    }
}
