/*
 * Keeps one slot per BaseRule kind, indexed by the rule's InstanceEnumIdentifier, so rules can be
 * stored, fetched by index with a cast, checked for completeness and filled in from a parent set.
 * The static constructor runs IdentifierHelper on BaseRule before any instance sizes its list from
 * BaseRule.EnumCount.
 */
using System;
using System.Collections.Generic;
using Delta.Utilities.Helpers;
namespace Delta.ContentSystem.MetaData
{
    public class RuleSet
    {
        public List<BaseRule> Rules { get; private set; }
        
        static RuleSet()
        {
            IdentifierHelper.AssignIdentifiers<BaseRule>("EnumIdentifier","EnumCount","TypeMap");
        }

        public RuleSet()
        {
            // The array gives the list EnumCount null entries, so SetRule can assign by index
            // without Add; a null slot marks a missing rule.
            var tempArray = new BaseRule[BaseRule.EnumCount];
            Rules = new List<BaseRule>(tempArray);
        }

        public RuleSet(bool fillDefaultRules) : this()
        {
            if (fillDefaultRules)
                foreach (var ruleType in BaseRule.TypeMap)
                    SetRule((BaseRule)Activator.CreateInstance(ruleType));
        }

        public void SetRule(BaseRule rule)
        {
            // Replaces whatever rule already sits in that slot; an identifier outside 0 to
            // EnumCount-1 throws.
            Rules[rule.InstanceEnumIdentifier] =  rule;
        }

        public T GetRule<T>(int ruleIdentifier) where T : BaseRule
        {
            // A slot holding another rule type throws InvalidCastException; an empty slot returns
            // null.
            return (T) Rules[ruleIdentifier];
        }
        
        public bool IsComplete()
        {
            foreach (var rule in Rules)
                if (rule == null)
                    return false;
            return true;
        }

        public bool MergeRule(RuleSet parentSet)
        {
            // fill in the blanks applying missing conditions with noncontradicting parent rules
            // and returns true if  a complete rule set is created
            bool completed = true;
            for (int i = 0; i < Rules.Count; i++)
            {
                if (Rules[i] == null)
                {
                    // Shares the parent's rule object rather than copying it; rules already
                    // present are never overwritten.
                    Rules[i] = parentSet.Rules[i];
                    if (Rules[i] == null)
                        completed = false;
                }
            }
            return completed;
        }
    }
}
