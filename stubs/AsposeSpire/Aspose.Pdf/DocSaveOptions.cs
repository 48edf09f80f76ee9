// Stand-in for Aspose.Pdf's DocSaveOptions: what Document.Save(path, options) writes as DOCX, and
// the progress events it reports.
using System;

namespace Aspose.Pdf
{
    public class DocSaveOptions
    {
        public enum DocFormat
        {
            DocX
        }

        public enum RecognitionMode
        {
            Flow
        }

        public DocFormat Format { get; set; }

        public bool RecognizeBullets { get; set; }

        public bool TryMergeAdjacentSameBackgroundImages { get; set; }

        public bool AddReturnToLineEnd { get; set; }

        public RecognitionMode Mode { get; set; }

        public Action<ProgressEventInfo> CustomProgressHandler { get; set; }
    }

    public enum ProgressEventType
    {
        TotalProgress
    }

    /// <summary>
    /// One progress event: TotalProgress with the share of the work done, 0 to 100.
    /// </summary>
    public class ProgressEventInfo
    {
        internal ProgressEventInfo(ProgressEventType eventType, double value)
        {
            EventType = eventType;
            Value = value;
        }

        public ProgressEventType EventType { get; }

        public double Value { get; }
    }
}
