/*
 * Derives an int from a Guid as the absolute value of its hash code.
 */
using System;

namespace Clients.SailPlay.Extensions
{
    public static class GuidExtensions
    {
        public static int ToInt32(this Guid value)
        {
            return Math.Abs(value.GetHashCode());
        }
    }
}
