/*
 * Holds busy-indicator state: visibility, text, and an optional cancel action whose presence alone
 * makes ShowCancel true.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TimeClockAdmin.DTO
{
  public class Busy
  {

    public bool ShowBusy
    {
      get; 
      set;
    }

    public string Content
    {
      get;
      set;
    }

    public bool ShowCancel
    {
      get { return CommandAction != null; }
    }

    public Action CommandAction
    {
      get;
      set;
    }
  }
}
