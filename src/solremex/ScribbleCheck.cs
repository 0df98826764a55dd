using System;

namespace solremex
{
    /// <summary>
    /// Decides when enough of a canvas is painted (or washed off): the share of the paintable pixels
    /// done since the last Reset must reach threshold. It reports completion once until Reset.
    /// </summary>
    [Serializable]
    public class ScribbleCheck
    {
        public float threshold = 0.6f;

        private bool m_IsComplete;
        private int m_BaseCount;
        private int m_LastCount;

        /// <summary>True the first time count, out of total, reaches the threshold.</summary>
        public bool Check(int count, int total)
        {
            m_LastCount = count;
            if (m_IsComplete || total - m_BaseCount <= 0)
            {
                return false;
            }
            if ((float)(count - m_BaseCount) / (total - m_BaseCount) < threshold)
            {
                return false;
            }
            m_IsComplete = true;
            return true;
        }

        /// <summary>Starts a new measure from what is done now.</summary>
        public void Reset()
        {
            m_IsComplete = false;
            m_BaseCount = m_LastCount;
        }
    }
}
