/*
 * Two exceptions Money throws, each with a fixed message: one when no region is given, one when
 * values span regions or there are none.
 */
using System;

namespace Hybrid
{
    public class MissingRegionException : Exception
    {
        public MissingRegionException()
            : base("A region is required for a Money value; none was given.")
        {
        }
    }

    public class RegionMismatchException : Exception
    {
        public RegionMismatchException()
            : base("The Money values are not all in one region, or there are none.")
        {
        }
    }
}
