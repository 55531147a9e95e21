/*
 * Holds one bell schedule entry as an observable object that a UI can bind to. Each property
 * setter returns early when the value is unchanged; otherwise it stores the value and raises
 * change notification under the property's name. RingToneNumAsText and BellDelayAsText have no
 * fields of their own and are recomputed on every read from Type and the ring tone or delay
 * values. So each setter for one of those inputs also raises the derived name, which lets a bound
 * text column refresh. A new entry rings an internal bell at 9:00 today on weekdays only.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using TimeClockAdmin.Services;

namespace TimeClockAdmin.Model;
public class BellSchedule : ObservableObject
{
    /// <summary>
    /// Saturday, Sunday, Index, Selected and Enabled are not set here and keep their defaults
    /// (false or 0), so a new schedule starts disabled and skips weekends.
    /// </summary>
    public BellSchedule()
    {
        // Only the hour and minute are meant to vary; the date part is today's date when the
        // object is built.
        Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 0, 0);
        Type = BellType.Internal;
        InternalRingToneNum = 1;
        InternalBellDelay = 5;
        ExternalBellDelay = 5;
        Monday = true;
        Tuesday = true;
        Wednesday = true;
        Thursday = true;
        Friday = true;
    }

    private bool _Selected;
    public bool Selected
    {
        get { return _Selected; }
        set
        {
            // Returning early suppresses a change event when a binding writes back the same value.
            if (_Selected == value) return;
            _Selected = value;
            OnPropertyChanged("Selected");
        }
    }

    private bool _Monday;
    public bool Monday
    {
        get { return _Monday; }
        set
        {
            if (_Monday == value) return;
            _Monday = value;
            OnPropertyChanged("Monday");
        }
    }

    private bool _Tuesday;
    public bool Tuesday
    {
        get { return _Tuesday; }
        set
        {
            if (_Tuesday == value) return;
            _Tuesday = value;
            OnPropertyChanged("Tuesday");
        }
    }

    private bool _Wednesday;
    public bool Wednesday
    {
        get { return _Wednesday; }
        set
        {
            if (_Wednesday == value) return;
            _Wednesday = value;
            OnPropertyChanged("Wednesday");
        }
    }

    private bool _Thursday;
    public bool Thursday
    {
        get { return _Thursday; }
        set
        {
            if (_Thursday == value) return;
            _Thursday = value;
            OnPropertyChanged("Thursday");
        }
    }
    private bool _Friday;
    public bool Friday
    {
        get { return _Friday; }
        set
        {
            if (_Friday == value) return;
            _Friday = value;
            OnPropertyChanged("Friday");
        }
    }
    private bool _Saturday;
    public bool Saturday
    {
        get { return _Saturday; }
        set
        {
            if (_Saturday == value) return;
            _Saturday = value;
            OnPropertyChanged("Saturday");
        }
    }
    private bool _Sunday;
    public bool Sunday
    {
        get { return _Sunday; }
        set
        {
            if (_Sunday == value) return;
            _Sunday = value;
            OnPropertyChanged("Sunday");
        }
    }

    private int _Index;
    public int Index
    {
        get { return _Index; }
        set
        {
            if (_Index == value) return;
            _Index = value;
            OnPropertyChanged("Index");
        }
    }

    /// <summary>
    /// Enabled is separate from Selected: Selected tracks row selection, while Enabled is the
    /// schedule's own on/off flag.
    /// </summary>
    private bool _Enabled;
    public bool Enabled
    {
        get { return _Enabled; }
        set
        {
            if (_Enabled == value) return;
            _Enabled = value;
            OnPropertyChanged("Enabled");
        }
    }

    private DateTime _Time;
    public DateTime Time
    {
        get { return _Time; }
        set
        {
            // DateTime equality compares the full date and time, so a value with the same clock
            // time on a different day still counts as a change.
            if (_Time == value) return;
            _Time = value;
            OnPropertyChanged("Time");
        }
    }

    private int _InternalRingToneNum;
    public int InternalRingToneNum
    {
        get { return _InternalRingToneNum; }
        set
        {
            if (_InternalRingToneNum == value) return;
            _InternalRingToneNum = value;
            OnPropertyChanged("InternalRingToneNum");
            // The event for RingToneNumAsText is raised even when Type is External, where that
            // text stays empty.
            OnPropertyChanged("RingToneNumAsText");
        }
    }

    /// <summary>
    /// Example: with InternalRingToneNum 3, this gives "3" for Internal and for
    /// InternalAndExternal, and "" for External.
    /// </summary>
    public string RingToneNumAsText
    {
        get
        {
            if (Type == BellType.External) return "";
            else return $"{InternalRingToneNum}";
        }
    }

    private BellType _Type;
    public BellType Type
    {
        get { return _Type; }
        set
        {
            // Type feeds both derived texts, so a change here must refresh both even though no
            // number changed.
            if (_Type == value) return;
            _Type = value;
            // Both text columns depend on the type, so they are raised with it.
            OnPropertyChanged("Type");
            OnPropertyChanged("RingToneNumAsText");
            OnPropertyChanged("BellDelayAsText");
        }
    }

    private int _InternalBellDelay;
    public int InternalBellDelay
    {
        get { return _InternalBellDelay; }
        set
        {
            if (_InternalBellDelay == value) return;
            _InternalBellDelay = value;
            OnPropertyChanged("InternalBellDelay");
            // BellDelayAsText is raised for every Type, including External, where this value is
            // not shown.
            OnPropertyChanged("BellDelayAsText");
        }
    }
    private int _ExternalBellDelay;
    public int ExternalBellDelay
    {
        get { return _ExternalBellDelay; }
        set
        {
            if (_ExternalBellDelay == value) return;
            _ExternalBellDelay = value;
            OnPropertyChanged("ExternalBellDelay");
            OnPropertyChanged("BellDelayAsText");
        }
    }

    /// <summary>
    /// Example: with InternalBellDelay 5 and ExternalBellDelay 10, this gives "5" for Internal,
    /// "10" for External and "5/10" for both. Any other BellType value gives "".
    /// </summary>
    public string BellDelayAsText
    {
        get
        {
            switch (Type)
            {
                case BellType.Internal: return $"{InternalBellDelay}";
                case BellType.External: return $"{ExternalBellDelay}";
                case BellType.InternalAndExternal: return $"{InternalBellDelay}/{ExternalBellDelay}";
                default:
                    return "";
            }
        }
    }
}
