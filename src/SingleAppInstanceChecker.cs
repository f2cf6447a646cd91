/*
 * A named mutex, created owned when the class is first touched, makes IsNotRunning true only in
 * the process holding it.
 */
using System;
using System.Threading;
        
namespace ObsaTra
{
    public static class SingleAppInstanceChecker
    {
        public static bool IsNotRunning()
        {
            return _mutex.WaitOne(TimeSpan.Zero, true);
        }

        private static Mutex _mutex = new Mutex(initiallyOwned: true, name: "4B21be61-026f-3Cc3-bdae-e218ddee9609");
    }
}
