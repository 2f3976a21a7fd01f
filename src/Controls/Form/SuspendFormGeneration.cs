/*
 * Suspends form generation on an ItemForm for the lifetime of this object and is meant for a using
 * block: construction saves the suspended state and disposal restores it.
 */
using System;
namespace Melriria.WPF.Controls.Form
{
    public class SuspendFormGeneration : IDisposable
    {
        private ItemForm _form;
        public SuspendFormGeneration(ItemForm form)
        {
            _form = form;
            form.SaveSuspendFormGeneration(true);
        }
        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _form.RestoreSuspendFormGeneration();
                }
            }
            // Setting the flag here means repeated Dispose calls restore the form only once.
            disposedValue = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
