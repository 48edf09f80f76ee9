using System;

namespace OFD_Prisabex
{
    // Summary:
    //     Provides a mechanism for receiving progress updates.
    //
    // Type parameters:
    //   T:
    //     The type of progress update value.
    public interface IProgress<T>
    {
        // Summary:
        //     Reports a progress update.
        //
        // Parameters:
        //   value:
        //     The value of the updated progress.
        void Report(T value);
    }
}
