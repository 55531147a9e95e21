/*
 * Wraps a device work code for editing and keeps a cloned backup so the row can report whether it
 * is new, over the code limit, modified or unchanged, and can undo edits. MakeBackup sets the
 * baseline that the live work code is compared against, and until it runs the row counts as new.
 * The setters and backup calls raise change notices so bound row-state texts refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galderex.Devices.ZK;
using System;
using TimeClockAdmin.Converters;

namespace TimeClockAdmin.Model
{
    public class WorkCodeModel : ModelBase
    {
        // backup object
        ZKWorkCode _WorkCodeBackup;

        public ZKWorkCode WorkCode { get; private set; }

        public override bool Modified => WorkCode.Equals(_WorkCodeBackup) == false;

        public RowState RowState
        {
            get
            {
                // The checks run in order, and a row with no backup is new, split by whether its
                // code reaches the limit. For example, code 1000 with no backup gives
                // NewExceedsLimit, while code 999 gives New.
                if (_WorkCodeBackup == null && !ExceedsLimit) return RowState.New;
                if (_WorkCodeBackup == null && ExceedsLimit) return RowState.NewExceedsLimit;
                if (!WorkCode.Equals(_WorkCodeBackup)) return RowState.Modified;
                return RowState.Unchanged;
            }
        }

        public string RowStateText
        {
            get
            {
                if (RowState == RowState.New) return "New Work Code";
                if (RowState == RowState.NewExceedsLimit) return "New Work Code, but cannot be uploaded to device because device limit exceeded";
                if (RowState == RowState.Modified) return "Work Code Modified";
                return "";
            }
        }

        private int _WorkCodeLimit = 1000;
        /// <summary>
        /// Codes from 1000 up exceed the limit.
        /// </summary>
        public bool ExceedsLimit => (Code >= _WorkCodeLimit);

        public int Code
        {
            get => WorkCode.Code;
            set
            {
                if (WorkCode.Code == value) return;
                WorkCode.Code = value;
                RaiseAllPropertiesChanged();
            }
        }

        public string Name
        {
            get => WorkCode.Name;

            set
            {
                if (WorkCode.Name == value) return;
                WorkCode.Name = value;
                RaiseAllPropertiesChanged();
            }
        }

        // constructors
        public WorkCodeModel(ZKWorkCode workCode)
        {
            WorkCode = workCode;
        }

        public WorkCodeModel()
        {
            WorkCode = new ZKWorkCode();
        }

        // public methods

        public void MakeBackup()
        {
            _WorkCodeBackup = WorkCode.Clone();
            RaiseAllPropertiesChanged();
        }

        public void RollbackChanges()
        {
            // The backup object becomes the live work code, and MakeBackup then stores
            // WorkCode.Clone() as the backup instead of leaving both fields on one object.
            WorkCode = _WorkCodeBackup;
            MakeBackup();
            RaiseAllPropertiesChanged();
        }

        private void RaiseAllPropertiesChanged()
        {
            OnPropertyChanged(nameof(WorkCode));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(RowState));
            OnPropertyChanged(nameof(RowStateText));
        }

        public bool Validate()
        {
            return WorkCode.Validate();
        }
    }
}
