using System.Linq;
using Galderex.Devices.ZK;

namespace TimeClockAdmin.Model
{
    /// <summary>
    /// Wraps a ZKUser for editing. Setters write straight through to the wrapped user, and changes
    /// are tracked against the copy taken by MakeBackup.
    /// </summary>
    public class DeviceUserModel : ModelBase
    {
        /// <summary>
        /// Defines a delegate for the CardNumberChanging event.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Data for event.</param>
        public delegate void CardNumberChangingHandler(DeviceUserModel sender, DeviceUserEventArgs e);
        /// <summary>
        /// Occurs when the user card number is changing.
        /// </summary>
        public event CardNumberChangingHandler CardNumberChangingEvent;

        /// <summary>
        /// Baseline for change tracking. It stays null until MakeBackup is called.
        /// </summary>
        private ZKUser _BackupUser;

        /// <summary>
        /// Gets or sets the underlying ZKUser object.
        /// </summary>
        public ZKUser DeviceUser { get; set; }

        public override bool Modified
        {
            get
            {
                // Before MakeBackup runs, this compares against null, so the result rests on how
                // ZKUser.Equals treats a null argument.
                return !DeviceUser.Equals(_BackupUser);
            }
        }

        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        public string ID
        {
            get
            {
                return DeviceUser.ID;
            }
            set
            {
                if (DeviceUser.ID != value)
                {
                    DeviceUser.ID = value;

                    OnPropertyChanged("ID");
                    OnPropertyChanged("Modified");
                }
            }
        }

        /// <summary>
        /// Gets or sets the user's name.
        /// </summary>
        public string Name
        {
            get
            {
                return DeviceUser.Name;
            }
            set
            {
                if (DeviceUser.Name != value)
                {
                    DeviceUser.Name = value;

                    OnPropertyChanged("Name");
                    // Modified is computed, not stored, so it is raised with each edited property
                    // or bindings to it would not refresh.
                    OnPropertyChanged("Modified");
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Gets or sets if user is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return DeviceUser.Enabled;
            }
            set
            {
                if (DeviceUser.Enabled != value)
                {
                    DeviceUser.Enabled = value;

                    OnPropertyChanged("Enabled");
                    OnPropertyChanged("Modified");
                }

                return;
            }
        }

        #region 'Has' Properties - These properties are to avoid copying biometric data when it's not needed.

        /// <summary>
        /// Gets if user has face.
        /// </summary>
        public bool HasFace
        {
            get
            {
                // Face is a string and Palm an array, hence the two different emptiness checks.
                if (string.IsNullOrEmpty(DeviceUser.Face))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Raises HasFace property.
        /// </summary>
        public void RaiseHasFaceProperty()
        {
            OnPropertyChanged("HasFace");
        }

        /// <summary>
        /// Gets if user has palm.
        /// </summary>
        public bool HasPalm
        {
            get
            {
                if (DeviceUser.Palm == null || DeviceUser.Palm.Length == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Raises HasPalm property.
        /// </summary>
        public void RaiseHasPalmProperty()
        {
            OnPropertyChanged("HasPalm");
        }

        /// <summary>
        /// Gets if user has fingerprint one.
        /// </summary>
        public bool HasFingerprint1
        {
            get
            {
                // Fingerprint indexes are zero-based, so HasFingerprint1 checks index 0. An entry
                // with an empty template counts as absent.
                return DeviceUser.Fingerprints.Any(f => f.Index == 0 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint two.
        /// </summary>
        public bool HasFingerprint2
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 1 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint three.
        /// </summary>
        public bool HasFingerprint3
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 2 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint four.
        /// </summary>
        public bool HasFingerprint4
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 3 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint five.
        /// </summary>
        public bool HasFingerprint5
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 4 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint six.
        /// </summary>
        public bool HasFingerprint6
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 5 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint seven.
        /// </summary>
        public bool HasFingerprint7
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 6 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint eight.
        /// </summary>
        public bool HasFingerprint8
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 7 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint nine.
        /// </summary>
        public bool HasFingerprint9
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 8 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Gets if user has fingerprint ten.
        /// </summary>
        public bool HasFingerprint10
        {
            get
            {
                return DeviceUser.Fingerprints.Any(f => f.Index == 9 && !string.IsNullOrEmpty(f.Template));
            }
        }

        /// <summary>
        /// Raises HasFingerprint properties (1 through 10).
        /// </summary>
        public void RaiseHasFingerprintProperties()
        {
            // Builds the names HasFingerprint1 to HasFingerprint10, so renaming those properties
            // silently stops these notifications.
            for (int intLoop = 1; intLoop <= 10; intLoop++)
                OnPropertyChanged("HasFingerprint" + intLoop.ToString());
        }
        #endregion

        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        public long? CardNumber
        {
            get
            {
                return DeviceUser.CardNumber;
            }
            set
            {
                if (DeviceUser.CardNumber != value)
                {
                    // Handlers can refuse the new number by setting Cancel on these event args.
                    DeviceUserEventArgs e = new DeviceUserEventArgs { CardNumber = value };

                    if (CardNumberChangingEvent != null)
                    {
                        CardNumberChangingEvent(this, e);

                        // After a cancel the stored number stays the same, but CardNumber and
                        // Modified are still raised. A bound control then reads the stored number
                        // back.
                        if (!e.Cancel)
                            DeviceUser.CardNumber = value;
                    }
                    else
                    {
                        DeviceUser.CardNumber = value;
                    }

                    OnPropertyChanged("CardNumber");
                    OnPropertyChanged("Modified");
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                return DeviceUser.Password;
            }
            set
            {
                if (DeviceUser.Password != value)
                {
                    DeviceUser.Password = value;

                    OnPropertyChanged("Password");
                    OnPropertyChanged("Modified");
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        public int[] TimeZone
        {
            get
            {
                return DeviceUser.TimeZones;
            }
            set
            {
                // This compares array references, not contents. A new array with equal items
                // counts as a change, while editing the current array in place raises nothing.
                if (DeviceUser.TimeZones != value)
                {
                    DeviceUser.TimeZones = value;

                    OnPropertyChanged("TimeZone");
                    OnPropertyChanged("Modified");
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Gets or sets the user privilege level.
        /// </summary>
        public int Privilege
        {
            get { return DeviceUser.Privilege.AsInt; }
            set
            {
                // A user with no privilege object gets a new one before the level is written.
                if (DeviceUser.Privilege == null)
                {
                    DeviceUser.Privilege = new ZKPrivilege();
                }

                if (DeviceUser.Privilege.AsInt != value)
                {
                    DeviceUser.Privilege.AsInt = value;

                    OnPropertyChanged("Privilege");
                    OnPropertyChanged("Modified");
                }
            }
        }

        /// <summary>
        /// Wraps an existing user. Call MakeBackup before editing so Modified has a baseline to
        /// compare against.
        /// </summary>
        public DeviceUserModel(ZKUser user)
        {
            DeviceUser = user;
            RaiseHasFingerprintProperties();
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public DeviceUserModel()
        {
            // Starts from an empty ZKUser and is flagged as new.
            DeviceUser = new ZKUser();
            this.IsNew = true;
        }

        public void MakeBackup()
        {
            // The current state becomes the new baseline. Modified is raised because the
            // comparison now runs against it. The baseline is what the terminal holds, so the
            // user is no longer new.
            IsNew = false;
            _BackupUser = DeviceUser.Clone();
            OnPropertyChanged("Modified");
        }

        /// <summary>
        /// Validates the data of the user.
        /// </summary>
        /// <returns>True if valid; otherwise, false.</returns>
        public bool Validate()
        {
            return DeviceUser.Validate();
        }
    }
}
