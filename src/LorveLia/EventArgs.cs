/*
 * Event payloads for reporting errors and the progress of reading, writing, drawing and plotting,
 * each holding only the values passed to its constructor. Seven classes have internal
 * constructors, so only this assembly can create them. The five data-less start and end markers
 * have public parameterless constructors. Properties keep public setters, so any handler can
 * overwrite a value after the event is raised.
 */
using System;

namespace LorveLia
{
    public class ErrorEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }

        public string ErrorString { get; set; }

        /// <summary>
        /// Stores the numeric code and its text as given, with no check that they match or are
        /// non-null.
        /// </summary>
        internal ErrorEventArgs(int errorCode, string errorString)
        {
            ErrorCode = errorCode;
            ErrorString = errorString;
        }
    }

    public class ReadStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Stored as passed, with no range check, and likewise for the other Progress properties.
        /// </summary>
        public int Progress { get; set; }

        internal ReadStatusEventArgs(int progress)
        {
            Progress = progress;
        }
    }

    public class WriteStatusEventArgs : EventArgs
    {
        public int Progress { get; set; }

        internal WriteStatusEventArgs(int progress)
        {
            Progress = progress;
        }
    }

    public class DrawingStatusEventArgs : EventArgs
    {
        public int Progress { get; set; }

        internal DrawingStatusEventArgs(int progreess)
        {
            Progress = progreess;
        }
    }

    public class StartDrawingEventArgs : EventArgs
    {
        public StartDrawingEventArgs()
        {
        }
    }

    public class EndDrawingEventArgs : EventArgs
    {
        public EndDrawingEventArgs()
        {
        }
    }

    public class PlotStatusEventArgs : EventArgs
    {
        public int Progress { get; set; }

        internal PlotStatusEventArgs(int progress)
        {
            Progress = progress;
        }
    }

    public class EndPlotEventArgs : EventArgs
    {
        public EndPlotEventArgs()
        {
        }
    }

    public class StartPlotEventArgs : EventArgs
    {
        /// <summary>
        /// Set once when plotting starts.
        /// </summary>
        public int TotalEntities { get; set; }

        internal StartPlotEventArgs(int totalEntities)
        {
            TotalEntities = totalEntities;
        }
    }

    public class StartReadEventArgs : EventArgs
    {
        /// <summary>
        /// A long, so byte totals above int.MaxValue still fit.
        /// </summary>
        public long TotalBytes { get; set; }

        internal StartReadEventArgs(long totalBytes)
        {
            TotalBytes = totalBytes;
        }
    }

    public class EndReadEventArgs : EventArgs
    {
        public EndReadEventArgs()
        {
        }
    }

    public class StartWriteEventArgs : EventArgs
    {
        public StartWriteEventArgs()
        {
        }
    }
}
