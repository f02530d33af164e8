/*
 * Message-only ApplicationException; inside MW3 its name hides the System.Threading type.
 */
using System;

namespace MW3
{
    internal class ThreadInterruptedException : ApplicationException
    {
        public ThreadInterruptedException(string problem) : base(problem)
        {
        }
    }
}
