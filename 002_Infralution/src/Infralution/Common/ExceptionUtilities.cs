using System;

namespace Infralution.Common
{
    /// <summary>
    /// Utility functions for exceptions
    /// </summary>
    public static class ExceptionUtilities
    {
        /// <summary>
        /// Return the innermost exception of the given exception
        /// </summary>
        /// <param name="ex">The exception to search</param>
        /// <returns>The last exception in the chain of inner exceptions (ex if it has none)</returns>
        public static Exception GetInnermostException(Exception ex)
        {
            while (ex != null && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }
    }
}
