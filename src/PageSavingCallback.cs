/*
 * Aspose.Cells callback that counts pages as they finish saving and reports the share done as a
 * whole percentage.
 */
using System;
using Aspose.Cells.Rendering;

namespace OFD_Prisabex;

public class PageSavingCallback : IPageSavingCallback
{
    private readonly IProgress<int> _progress;
    private int _totalPages;
    private int _savedPages;

    public PageSavingCallback(IProgress<int> progress,int totalPages)
    {
        _progress = progress;
        _totalPages = totalPages;
        _savedPages = 0;
    }

    public void PageStartSaving(PageStartSavingArgs args)
    {
    }
 
    public void PageEndSaving(PageEndSavingArgs args)
    {   
        _savedPages++;
        // Integer division truncates: 1 of 3 pages reports 33; totalPages must be nonzero.
        int progressPercentage = (_savedPages * 100) / _totalPages;
        _progress?.Report(progressPercentage); // 报告进度
    }
}
