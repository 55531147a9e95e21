using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TimeClockAdmin.Model
{
    /// <summary>
    /// Observable list of models with aggregate selection and modification checks.
    /// </summary>
    public abstract class ModelListBase<T> : ObservableCollection<T> where T : ModelBase
    {
        public ModelListBase() : base() { }
        public ModelListBase(IEnumerable<T> list) : base(list) { }

        /// <summary>
        /// Returns true if at least one item has been selected
        /// </summary>
        public bool IsAnySelected
        {
            // Returns false for an empty list.
            get
            {
                foreach (ModelBase model in this)
                {
                    if (model.Selected)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true if all items have selected = true, otherwise false
        /// </summary>
        public bool IsAllSelected
        {
            // Returns true for an empty list, since no item is unselected.
            get
            {
                foreach (ModelBase model in this)
                {
                    if (!model.Selected)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns true if at least one of the user models in the list is modified
        /// </summary>
        public bool IsAnyUserModified
        {
            // These aggregates are recomputed on each read and raise no change notification of
            // their own.
            get
            {
                foreach (ModelBase model in this)
                {
                    if (model.Modified)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns a copy of the current list
        /// </summary>
        /// <returns></returns>
        public abstract ModelListBase<T> Clone();
    }
}
