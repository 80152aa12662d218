// Stand-in for the anti-spam plug-in's type library: the interface the service hands out for the
// plug-in, with the members and the call forms that the site's pages use.
using System;

namespace tiantispam
{
    public interface ITIAntiSpamController
    {
        /// <summary>
        /// The letters the plug-in saw in [from, to), oldest first, as XML: a Messages element
        /// holding one Message element per letter with the attributes id, tag (1 good, -1 bad,
        /// 0 undefined), date, sender, subject and receiver. A non-empty sender or receiver keeps
        /// only the letters of that address.
        /// </summary>
        string ListMessages(DateTime from, DateTime to, string sender, string receiver);

        /// <summary>Tags a letter 1 (good), -1 (bad) or 0 (undefined); false for no such letter.</summary>
        bool TagMessage(string messageId, int tag);

        /// <summary>
        /// The rules in the order they are applied, as XML: a Rules element holding one Rule
        /// element per rule with the attributes id, context (fields searched: 1 body, 2 subject,
        /// 4 sender, 8 receiver), expr, tag, owner and note. A non-empty owner keeps only that
        /// owner's rules, a non-empty filter only the rules whose expression contains it.
        /// </summary>
        string ListRules(string owner, string filter);

        /// <summary>
        /// Adds a rule at the end of the list and returns its id, or the all-zero id when the rule
        /// searches no field or has no expression.
        /// </summary>
        string AddRule(string owner, int context, string expr, int tag, string note);

        /// <summary>
        /// Sets a rule's fields, expression, tag and note, and with move 1 moves it one place up,
        /// with -1 one place down; false for no such rule, an empty rule or a move past either
        /// end.
        /// </summary>
        bool ChangeRule(string ruleId, int context, string expr, int tag, int move, string note);

        /// <summary>Removes a rule; false for no such rule.</summary>
        bool RemoveRule(string ruleId);
    }
}
