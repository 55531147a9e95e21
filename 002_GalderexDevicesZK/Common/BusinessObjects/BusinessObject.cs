using System;
using System.Collections.Generic;
using Galderex.Common.BusinessObjects.BusinessRules;

namespace Galderex.Common.BusinessObjects
{
	/// <summary>
	/// Base of objects that carry business rules; Validate checks every rule and lists the broken
	/// ones in ValidationErrors.
	/// </summary>
	[Serializable]
	public abstract class BusinessObject
	{
		private readonly List<BusinessRule> _Rules = new List<BusinessRule>();

		public List<string> ValidationErrors { get; } = new List<string>();

		protected void AddRule(BusinessRule rule)
		{
			_Rules.Add(rule);
		}

		public bool Validate()
		{
			ValidationErrors.Clear();
			foreach (var rule in _Rules)
			{
				if (!rule.Validate(this)) { ValidationErrors.Add(rule.ErrorMessage); }
			}
			return ValidationErrors.Count == 0;
		}
	}
}
