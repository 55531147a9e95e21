/*
 * Describes one card format record whose data-annotation limits are checked by IsValid, and
 * renders it through ToDataRowText as a single row of tab-separated key=value pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Galderex.Devices.ZK.CardFormat
{
	public class ZKCardFormat
	{
		public int ID { get; set; }
		[Required]
		[Range(26, 256)]
		public int Bits { get; set; }
		[Required]
		[MaxLength(24)]
		public string Name { get; set; }
		[Required]
		[MaxLength(64)]
		public string Format { get; set; }
		[Required]
		[MaxLength(64)]
		public string FirstEven { get; set; }
		[MaxLength(64)]
		public string SecondEven { get; set; }
		[Required]
		[MaxLength(64)]
		public string FirstOdd { get; set; }
		[MaxLength(64)]
		public string SecondOdd { get; set; }
		[Required]
		[Range(1, 3)]
		public int Type { get; set; }
		[Required]
		[Range(0, 1)]
		public int Status { get; set; }
		/// <summary>
		/// A null optional field, such as SecondEven, prints as empty text after its key, so all
		/// nine keys always appear in the same order.
		/// </summary>
		public string ToDataRowText()
		{
			return $"Card_Bit={Bits}\tFormat_Name={Name}\tCard_Format={Format}" +
			$"\tFirst_Even={FirstEven}\tSecond_Even={SecondEven}\tFirst_Odd={FirstOdd}\tSecond_Odd={SecondOdd}" +
			$"\tFormat_Type={Type}\tStatus={Status}";

		}
		/// <summary>
		/// Passing true checks Range and MaxLength as well as Required. Only the pass or fail
		/// outcome is returned to the caller.
		/// </summary>
		public bool IsValid()
		{
			List<ValidationResult> results = new List<ValidationResult>();
			ValidationContext context = new ValidationContext(this);
			return Validator.TryValidateObject(this, context, results, true);
		}
	}
}
