/*
 * Holds a mutable start and end DateTime. Nothing checks their order, and the parameterless
 * constructor leaves both at default(DateTime), which is DateTime.MinValue.
 */
using System;

namespace Galderex.Devices.ZK
{
	public class DateTimePair
	{
		private DateTime _DateFrom;
		private DateTime _DateTo;

		public DateTimePair()
		{
		}

		public DateTimePair(DateTime from, DateTime to)
		{
			_DateFrom = from;
			_DateTo = to;

		}

		public DateTime DateFrom
		{
			get
			{
				return _DateFrom;
			}
			set
			{
				_DateFrom = value;
			}
		}

		public DateTime DateTo
		{
			get
			{
				return _DateTo;
			}
			set
			{
				_DateTo = value;
			}
		}


		
	}
}
