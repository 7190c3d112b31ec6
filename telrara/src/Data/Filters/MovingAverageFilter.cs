/*
 * Smooths a series with a centered moving average and returns clones, so the input records keep
 * their values. For index i the window spans i - WindowSize/2 to i + WindowSize/2, clipped to the
 * list, so fewer points are averaged near the ends. With a window of 20 and 100 records, i = 3
 * averages indices 0 to 13 (14 points). Because of integer division, sizes 4 and 5 both average 5
 * points. Records are taken in list order, not sorted by time.
 */
using System.Collections.Generic;

namespace telrara.Data.Filters
{
    public class MovingAverageFilter : IDataFilter
    {
        private int _windowSize = 20;

        public List<IDataRecord> filter(List<IDataRecord> records)
        {
            List<IDataRecord> outRecords = new List<IDataRecord>(); 
            if (records == null)
            {
                return outRecords;
            }

            for (int i = 0; i < records.Count; i++)
            {
                IDataRecord outRecord = (IDataRecord)records[i].Clone();
                outRecords.Add(outRecord);
                int start = i - _windowSize / 2;
                if (start < 0)
                {
                    start = 0;
                }

                int end = i + _windowSize / 2;
                if (end > records.Count - 1)
                {
                    end = records.Count - 1;
                }

                int div = (end - start + 1);
                if (div != 0)
                {
                    double Sum = 0;
                    for (int k = start; k <= end; k++)
                    {
                        Sum += (records[k].Value / div);
                    }

                    outRecord.Value = Sum;
                }
            }

            return outRecords;
        }

        public int WindowSize
        {
            get
            {
                return _windowSize;
            }

            set
            {
                _windowSize = value;
            }
        }
    }
}
