using System.Collections.Generic;

namespace RenreVex
{
    /// <summary>
    /// Holds the rules the wizard commits and the search runs, and the rule a new rule starts from.
    /// </summary>
    public class RulesManager
    {
        private List<Rule> m_rules = new List<Rule>();
        private Rule m_def_rule = new Rule();

        public List<Rule> Rules
        {
            get { return m_rules; }
            set { m_rules = value; }
        }

        /// <summary>
        /// The rule dialog edits a clone of it, so it keeps the Rule defaults.
        /// </summary>
        public Rule DefRule
        {
            get { return m_def_rule; }
        }
    }
}
