using CommunityToolkit.Mvvm.ComponentModel;

namespace TimeClockAdmin.Model
{
    public abstract class ModelBase : ObservableObject
    {
        private bool _Selected = false;

        public bool Selected
        {
            get => _Selected;

            set
            {
                // The event is raised only on a real change, so setting the same value again
                // causes no refresh.
                if (_Selected != value)
                {
                    _Selected = value;
                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        /// <summary>
        /// Indicates whether this model object is modified (from the initial state).
        /// To be implement in derived classes.
        /// </summary>
        public abstract bool Modified { get; }

        /// <summary>
        /// Merge sets this for users that were not present before.
        /// </summary>
        public bool IsNew { get; set; } = false;
    }
}
