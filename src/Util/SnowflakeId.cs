using System;

namespace DramaSnip.Util
{
    /// <summary>
    /// 雪花ID: milliseconds since 2020-01-01 UTC (41 bits), the data-centre id (5 bits), the worker
    /// id (5 bits) and a sequence within the millisecond (12 bits). The last time and the sequence
    /// are shared by every instance in the process, so ids stay unique and increasing across
    /// instances; a full millisecond, or a clock that goes back, goes on from the last time used.
    /// </summary>
    public class SnowflakeId
    {
        private const long Epoch = 1577836800000L;
        private const long SequenceMask = 4095L;
        private static readonly object IdLock = new object();
        private static long lastTimestamp = -1L;
        private static long sequence;
        private readonly long workerId;
        private readonly long datacenterId;

        public SnowflakeId(long workerId, long datacenterId)
        {
            this.workerId = workerId;
            this.datacenterId = datacenterId;
        }

        public long NextId()
        {
            lock (IdLock)
            {
                var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                if (timestamp > lastTimestamp)
                {
                    sequence = 0;
                }
                else
                {
                    sequence = (sequence + 1) & SequenceMask;
                    timestamp = sequence == 0 ? lastTimestamp + 1 : lastTimestamp;
                }
                lastTimestamp = timestamp;
                return ((timestamp - Epoch) << 22) | (datacenterId << 17) | (workerId << 12) | sequence;
            }
        }
    }
}
