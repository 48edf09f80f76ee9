using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace OFD_Prisabex.Tests
{
    /// <summary>
    /// The progress bar of every conversion: ofdConverter.SimulateProgress, and the slide
    /// library's 0–100 put into its slice by ProgressReporter (PPT → OFD).
    /// </summary>
    public class ProgressTests
    {
        private class RecordingProgress : IProgress<int>
        {
            public readonly List<int> Values = new List<int>();
            public Action<int> OnReport;

            public void Report(int value)
            {
                Values.Add(value);
                OnReport?.Invoke(value);
            }
        }

        [Fact]
        public void SimulateProgressReportsEachValueInOrderAndStopsOnceCancelled()
        {
            var all = new RecordingProgress();
            ofdConverter.SimulateProgress(50, 54, all, CancellationToken.None);
            Assert.Equal(new[] { 50, 51, 52, 53, 54 }, all.Values);

            // The conversion finishing cancels the token; no value follows the one in flight.
            using (var source = new CancellationTokenSource())
            {
                var cancelled = new RecordingProgress { OnReport = value => source.Cancel() };
                ofdConverter.SimulateProgress(0, 50, cancelled, source.Token);
                Assert.Equal(new[] { 0 }, cancelled.Values);
            }
        }

        [Fact]
        public void ProgressReporterPutsTheLibraryPercentageIntoItsSlice()
        {
            var first = new RecordingProgress();
            new ProgressReporter(first, 0, 0.5).Reporting(80);
            var second = new RecordingProgress();
            new ProgressReporter(second, 50, 0.5).Reporting(80);

            Assert.Equal(new[] { 40 }, first.Values);
            Assert.Equal(new[] { 90 }, second.Values);
        }
    }
}
