// Stand-in for the Welririx platform: rules for cloning a component with its child collections.
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core.Business;

namespace Welririx.Core
{
	public class CloningRule
	{
		public CloningRule(string propertyName)
		{
			PropertyName = propertyName;
			m_oReferenceRepairItems = new ArrayList();
			ChildRules = new List<CloningRule>();
		}

		public string PropertyName { get; private set; }
		public Predicate<IComponent> Filter { get; set; }
		public ArrayList m_oReferenceRepairItems;
		public List<CloningRule> ChildRules { get; private set; }

		public void AddChildCloningRule(CloningRule rule)
		{
			ChildRules.Add(rule);
		}
	}
}
