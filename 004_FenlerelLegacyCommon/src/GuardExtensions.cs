/*
 * Throws ArgumentNullException carrying the given parameter name when the extended object is null,
 * and otherwise does nothing.
 */
using System;

namespace Fenlerel.Legacy.Common
{
    public static class GuardExtensions
    {
        public static void CheckArgumentIsNull(this object o, string name)
        {
            if (o == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
