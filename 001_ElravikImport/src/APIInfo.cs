/*
 * Plain data holder: a request date range, a processed-transaction count and a done flag.
 */
using System;

namespace Elravik.Import
{
    public class APIInfo
    {
        public DateTime RequestDateFrom { get; set; }
        public DateTime RequestDateTo { get; set; }
        public int ProcessedTransactions { get; set; }
        public bool RequestDone { get; set; }
    }
}
