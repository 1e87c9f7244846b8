using System;

namespace RenreVex
{
    /// <summary>
    /// Tag of one row of the results list: the found item, the object whose property matched and
    /// the matched property, with the outcome of its replacement.
    /// </summary>
    public class ItemTag
    {
        private IFound m_found;
        private TargetProps m_target_props;
        private ITargetInfo m_target_info;
        private bool m_replaced;
        private Exception m_status;

        public ItemTag(IFound found, TargetProps target_props, ITargetInfo target_info)
        {
            m_found = found;
            m_target_props = target_props;
            m_target_info = target_info;
        }

        public IFound Found
        {
            get { return m_found; }
        }

        public TargetProps TargetProps
        {
            get { return m_target_props; }
        }

        public ITargetInfo TargetInfo
        {
            get { return m_target_info; }
        }

        public bool Replaced
        {
            get { return m_replaced; }
            set { m_replaced = value; }
        }

        /// <summary>
        /// The exception a failed replacement returned; null on success.
        /// </summary>
        public Exception Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
    }
}
