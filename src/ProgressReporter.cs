/*
 * Aspose.Slides callback that maps a step's progress into a sub-range of an overall percentage.
 */
using System;

namespace OFD_Prisabex;

public class ProgressReporter : Aspose.Slides.IProgressCallback
{
    private readonly IProgress<int> _progress;
    private readonly int _baseProgress;
    private readonly double _weight;

    public ProgressReporter(IProgress<int> progress, int baseProgress = 0, double weight = 1.0)
    {
        _progress = progress;
        _baseProgress = baseProgress;
        _weight = weight;
    }
    
    public void Reporting(double progressValue)
    {
        // With base 50 and weight 0.5, a value of 40 reports 50 + 20 = 70.
        int totalProgress = _baseProgress + Convert.ToInt32(progressValue * _weight);
        _progress?.Report(totalProgress);
    }
}
