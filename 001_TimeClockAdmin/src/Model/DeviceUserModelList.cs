using Galderex.Devices.ZK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TimeClockAdmin.Model
{
    /// <summary>
    /// A list of user model which can detect if any items of the list is modified. This object actually wraps around
    /// a list of device ZKUser object but allows us to keep track of modifications made to the users via
    /// model properties and methods.
    /// </summary>
    public class DeviceUserModelList : ModelListBase<DeviceUserModel>
    {
        public long MaxIdLength { get; set; }
        public bool AlphanumericIdSupported { get; set; } = false;

        public event EventHandler<PropertyChangedEventArgs> DeviceUserPropertyChanged;

        /// <summary>
        /// Each initial user is subscribed, so edits to any user are raised as
        /// DeviceUserPropertyChanged on the list.
        /// </summary>
        public DeviceUserModelList(IEnumerable<DeviceUserModel> list) : base(list)
        {
            foreach (DeviceUserModel model in list)
                model.PropertyChanged += model_PropertyChanged;
        }

        public DeviceUserModelList() : base()
        {
        }

        /// <summary>
        /// This hides the base Add rather than overriding it, so only calls made through a
        /// DeviceUserModelList reference attach the change handler.
        /// </summary>
        public new void Add(DeviceUserModel model)
        {
            base.Add(model);
            model.PropertyChanged += model_PropertyChanged;
        }

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property name is forwarded; handlers receive the list as sender, not the
            // user that changed.
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(e.PropertyName);
            DeviceUserPropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// The first user whose ID matches by ordinal string comparison is returned, or null if
        /// none matches.
        /// </summary>
        public DeviceUserModel FindByID(string id)
        {
            foreach (DeviceUserModel model in this)
            {
                if (model.ID == id)
                    return model;
            }

            return null;
        }

        public bool IsCardNumberUsed(long? cardNumber)
        {
            // A null card number never counts as used.
            if (cardNumber == null)
                return false;

            foreach (DeviceUserModel model in this)
            {
                if (model.CardNumber == cardNumber)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Users from newUsers whose ID is unknown are marked new and added. Known users are
        /// overwritten only when their DeviceUser differs. Users absent from newUsers are kept as
        /// they are.
        /// </summary>
        public void Merge(DeviceUserModelList newUsers)
        {
            foreach (DeviceUserModel newModel in newUsers)
            {
                var model = FindByID(newModel.ID);

                // no matching ID in current users - add new user
                if (model == null)
                {
                    newModel.IsNew = true;
                    Add(newModel);
                }
                else if (model.DeviceUser.Equals(newModel.DeviceUser) == false)
                {
                    model.Name = newModel.Name;
                    model.Privilege = newModel.Privilege;
                    model.Password = newModel.Password;
                    model.CardNumber = newModel.CardNumber;
                    model.DeviceUser.Face = newModel.DeviceUser.Face;
                    // Fingerprints are cloned and replace the existing collection.
                    model.DeviceUser.Fingerprints = newModel.DeviceUser.Fingerprints.Select(f => f.Clone()).ToList();
                    model.TimeZone = newModel.TimeZone;
                }
            }
        }

        /// <summary>
        /// Returns a new list holding the same items as the current list.
        /// </summary>
        /// <returns>A copy of current list.</returns>
        public override DeviceUserModelList Clone()
        {
            // The new list holds the same model instances, so edits through either list are seen
            // by both.
            return new DeviceUserModelList(this);
        }

        /// <summary>
        /// Return a sub-list of the current list, which only contains users that have been modified.
        /// </summary>
        /// <returns>A sub-list of the current list, which only contains user models that have been modified.</returns>
        public DeviceUserModelList GetModifiedUsers()
        {
            // The filtered list shares its model instances with this list.
            return new DeviceUserModelList(this.Where(u => u.Modified == true));
        }
    }
}
