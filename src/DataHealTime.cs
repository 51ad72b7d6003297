/*
 * Holds a serializable list of times. GetNextHealTime ignores that list and returns local now plus
 * four hours, e.g. 10:00 gives 14:00.
 */
using System;
using System.Collections.Generic;

namespace BaKaAlbum
{
    [Serializable()]
    public class DataHealTime   // 回復時間記録
    {
        public List<DateTime>       m_aoTime    = new List<DateTime>();
        // コンストラクタ
        public DataHealTime()
        {
        }

        public DateTime GetNextHealTime()
        {
            DateTime timeNow        = DateTime.Now;
            timeNow                 = timeNow.AddHours(4);
            return timeNow;
        }
    }
}
