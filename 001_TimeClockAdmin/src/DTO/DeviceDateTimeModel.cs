/*
 * Holds a device's date and time, date format and 24-hour time flag, each paired with a boolean
 * marking whether it was retrieved, plus error text.
 */
using Galderex.Devices.ZK;
using System;
using System.ComponentModel.DataAnnotations;

namespace TimeClockAdmin.DTO
{
  public class DeviceDateTimeModel
  {
    public DateTime DateAndTime
    {
      get; set;
    }

    public bool DateAndTimeRetrieved
    {
      get; set;
    }

    public ZKDateFormat DateFormat
    {
      get;
      set;
    }

    public bool DateFormatRetrieved
    {
      get;
      set;
    }

    public bool TimeFormat24
    {
      get;
      set;
    }

    public bool TimeFormatRetrieved
    {
      get;
      set;
    }

    public string Errors
    {
      get;
      set;
    }

  }
}
