/*
 * Wraps a callback as an IProgress<T> whose Report runs the callback on the WPF application's
 * dispatcher thread when called from another thread, and runs it directly otherwise.
 */
using System;
using System.Windows;

namespace OFD_Prisabex
{
    public class Progress<T> : IProgress<T>
    {
        private readonly Action<T> _callback;

        public Progress(Action<T> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            _callback = callback;
        }

        public void Report(T value)
        {
            if (Application.Current != null &&
                !Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke blocks the reporting thread until the callback has finished on the UI
                // thread.
                Application.Current.Dispatcher
                    .Invoke(new Action(() => { _callback.Invoke(value); }));
            }
            else
            {
                _callback.Invoke(value);
            }
        }
    }
}
