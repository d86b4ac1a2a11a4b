using System;
using System.Threading;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class RetryHandling
    {
        public delegate void RetryDelegate();

        public delegate T RetryDelegate<out T>();

        /// <summary>
        /// Retries a func until it returns without an exception being thrown
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="retryDelegate">The func to call</param>
        /// <param name="numberOfRetries">The number of max. retries</param>
        /// <param name="msPause"></param>
        /// <returns>The result of calling Func()</returns>
        public static T Retry<T>(RetryDelegate<T> retryDelegate, int numberOfRetries = 3, int msPause = 200)
        {
            T result = default(T);
            var i = 0;
            while (true)
            {
                try
                {
                    // i counts calls before the delegate runs. With numberOfRetries = 3 the
                    // delegate is called up to 4 times, and the fourth failure is rethrown as is.
                    // With 0 or less, the first failure is rethrown.
                    i++;
                    result = retryDelegate();
                    break;
                }
                catch (Exception)
                {
                    if (i > numberOfRetries)
                        throw;

                    // A pause of 0 or less retries immediately.
                    if (msPause > 0)
                        Thread.Sleep(msPause);
                }
            }
            return result;
        }


        /// <summary>
        /// Retries the action until it will be performed with success (without an exception being thrown)
        /// Pass an action into the retry() function, along with the number of allowable conditions
        /// </summary>
        /// <param name="retryDelegate"></param>
        /// <param name="numberOfRetries"></param>
        /// <param name="msPause"></param>
        /// <returns>true indicates success</returns>
        public static bool Retry(RetryDelegate retryDelegate, int numberOfRetries = 3, int msPause = 200)
        {
            // Never returns false: success returns true and the last failure is rethrown.
            bool result = false;
            var i = 0;
            while (true)
            {
                try
                {
                    i++;
                    retryDelegate();
                    result = true;
                    break;
                }
                catch (Exception)
                {
                    if (i > numberOfRetries)
                        throw;

                    if (msPause > 0)
                        Thread.Sleep(msPause);
                }
            }
            return result;
        }
    }
}
