using System;

namespace Galderex.Common.BusinessObjects.BusinessRules
{
	/// <summary>
	/// A rule on one property of a business object, read by name.
	/// </summary>
	[Serializable]
	public abstract class BusinessRule
	{
		protected BusinessRule(string propertyName, string errorMessage)
		{
			PropertyName = propertyName;
			ErrorMessage = errorMessage;
		}

		public string PropertyName { get; }
		public string ErrorMessage { get; }

		public abstract bool Validate(BusinessObject businessObject);

		protected object GetPropertyValue(BusinessObject businessObject)
		{
			return businessObject.GetType().GetProperty(PropertyName).GetValue(businessObject, null);
		}
	}

	public enum ValidationDataType
	{
		Decimal
	}

	/// <summary>
	/// The value must be a number of the data type that lies between min and max, both included.
	/// </summary>
	[Serializable]
	public class ValidateRange : BusinessRule
	{
		private readonly decimal _Min;
		private readonly decimal _Max;

		public ValidateRange(string propertyName, decimal min, decimal max, ValidationDataType dataType)
			: base(propertyName, $"{propertyName} must be a number from {min} to {max}")
		{
			_Min = min;
			_Max = max;
		}

		public override bool Validate(BusinessObject businessObject)
		{
			return decimal.TryParse(GetPropertyValue(businessObject)?.ToString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out decimal value)
				&& value >= _Min && value <= _Max;
		}
	}

	/// <summary>
	/// The text must be from min to max characters long; allowNull lets a null value pass.
	/// </summary>
	[Serializable]
	public class ValidateLength : BusinessRule
	{
		private readonly int _Min;
		private readonly int _Max;
		private readonly bool _AllowNull;

		public ValidateLength(string propertyName, int min, int max, bool allowNull)
			: base(propertyName, $"{propertyName} must be from {min} to {max} characters long")
		{
			_Min = min;
			_Max = max;
			_AllowNull = allowNull;
		}

		public override bool Validate(BusinessObject businessObject)
		{
			string value = GetPropertyValue(businessObject) as string;
			if (value == null) { return _AllowNull; }
			return value.Length >= _Min && value.Length <= _Max;
		}
	}

	/// <summary>
	/// The value must be set and be of the given type.
	/// </summary>
	[Serializable]
	public class ValidateObjectType : BusinessRule
	{
		private readonly Type _Type;

		public ValidateObjectType(string propertyName, Type type)
			: base(propertyName, $"{propertyName} must be a {type.Name}")
		{
			_Type = type;
		}

		public override bool Validate(BusinessObject businessObject)
		{
			return _Type.IsInstanceOfType(GetPropertyValue(businessObject));
		}
	}
}
