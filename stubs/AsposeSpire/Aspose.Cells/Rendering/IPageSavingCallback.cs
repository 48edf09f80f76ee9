// Stand-in for Aspose.Cells' IPageSavingCallback and its two argument types, which
// src/PageSavingCallback.cs implements. The app never hands one to a save, so nothing here
// calls it.
namespace Aspose.Cells.Rendering
{
    public interface IPageSavingCallback
    {
        void PageStartSaving(PageStartSavingArgs args);

        void PageEndSaving(PageEndSavingArgs args);
    }

    public class PageStartSavingArgs
    {
    }

    public class PageEndSavingArgs
    {
    }
}
