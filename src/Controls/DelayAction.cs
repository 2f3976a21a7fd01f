using System;
using System.Threading;
using System.Windows;

namespace Melriria.WPF.Controls
{
    // class for performing delayed actions
    public class DelayAction : IDisposable
    {
        // timer
        private Timer _timer;
        // timeout state
        private bool _pending;

        // initializes action
        public static DelayAction Initialize(Action action)
        {
            // ensure delay action exist
            if (action == null)
                throw new ArgumentNullException("DeferredAction Initialize NULL excpetion");
            // create & return deffered action class
            return new DelayAction(action);
        }

        // gets whether pending
        public bool IsPending
        {
            get { return _pending; }
        }

        // constructor
        private DelayAction(Action action)
        {
            _pending = false;
            // Created without a due time, so nothing fires before Wait. The callback runs on a
            // pool thread; Invoke runs the action on the UI thread and blocks, so _pending clears
            // only after the action has finished.
            _timer = new Timer(delegate(object state)
              {
                  Application.Current.Dispatcher.Invoke(action);
                  _pending = false;
              });
        }

        // waits the specified time
        public void Wait(TimeSpan delay)
        {
            _pending = true;
            // An infinite period fires once. Calling Wait again before it elapses restarts the
            // countdown, so a burst of calls yields one action, run the delay after the last call.
            _timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        private bool disposedValue = false;

        // dispose
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
            this.disposedValue = true;
        }

        // dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
