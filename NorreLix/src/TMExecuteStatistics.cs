#define StatisticsDetail
using System;
using System.Collections.Generic;

namespace NorreLix
{
    /// <summary>
    /// Being a struct, passing it copies every counter, so updates made to a copy never reach the
    /// caller's totals.
    /// </summary>
    public struct TMExecuteStatistics
    {
        public Int64 LinesScanned;      // Counter of what is read. BTW, we have no idea what is read until we read it.
        public Int64 LinesProcessed;    // Counter of what is worth look at
        public Int64 LinesInvalid;      // Counter of what is wrong

        public DateTime StartTime;
        public DateTime EndTime;

        public Int64 TotalBytes;        // Logic size of the file if we have it will say here.
        /// <summary>
        /// For percent done, guard TotalBytes of zero: 250 of 1000 gives 25%.
        /// </summary>
        public Int64 ProcessedBytes;    // to find out how what % of the file have we finished processing.

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<Int32[]> ListOfCounters;
    }
}
