/*
 * Buffers list view items and hands them to the parent in batches of up to 47 through
 * FlushResults, so the parent gets fewer, larger updates. The caller must call Flush after the
 * last AddItem to pass on a partial batch.
 */
namespace RenreVex
{
    class ResultsListCache
    {
        IFlushResults m_parent;
        private enum Size
        {
            value = 47
        }
        System.Windows.Forms.ListViewItem[] m_cached_items = new System.Windows.Forms.ListViewItem[(int)Size.value];
        int m_cur_cached;
        public ResultsListCache(IFlushResults parent)
        {
            m_parent = parent;
        }

        public void Flush()
        {
            System.Windows.Forms.ListViewItem[] Items = new System.Windows.Forms.ListViewItem[m_cur_cached];
            int i = 0;
            for (; i < m_cur_cached; i++)
            {
                Items[i] = m_cached_items[i];
                m_cached_items[i] = null;
            }

            if (0 < i)
            {
                m_parent.FlushResults(Items);
            }
            m_cur_cached = 0;
        }

        /// <summary>
        /// Flush runs as soon as the 47th slot fills, resetting the count before the next add could
        /// pass the array's end.
        /// </summary>
        public void AddItem(System.Windows.Forms.ListViewItem item)
        {
            m_cached_items[m_cur_cached++] = item;
            if (m_cur_cached == (int)Size.value) Flush();
        }
    }
}
