/*
 * Lazily loads one value and caches it, running a single load however many callers ask while it is
 * pending. The first Get starts the load and queues its callback, and later Gets queue behind it.
 * When the load completes, every queued callback gets the result and the queue is emptied.
 */
using System;

namespace Vellatix
{
    public class CachedResource<T> where T : class
    {
        private T _value;

        private Action<Action<T>> _load;
        private event Action<T> _wait;

        public CachedResource(Action<Action<T>> loadAction)
        {
            _load = loadAction;
        }

        public void Clear()
        {
            // An in-flight load is not cancelled, so one that finishes after Clear still stores
            // its result.
            _value = null;
        }

        public void Get(Action<T> completed)
        {
            if (_value != null)
            {
                completed(_value);
            }
            else
            {
                if (_wait == null)
                {
                    _wait += completed;
                    _load((res) =>
                    {
                        // A null result is not cached, so the next Get starts a fresh load.
                        _value = res;
                        if (_wait != null)
                        {
                            // The queue is emptied before the callbacks run, so a callback that
                            // calls Get again is queued for a fresh load instead of being wiped.
                            var wait = _wait;
                            _wait = null;
                            wait(_value);
                        }
                    });
                }
                else
                {
                    _wait += completed;
                }
            }
        }
    }
}
