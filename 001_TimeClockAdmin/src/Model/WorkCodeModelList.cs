/*
 * A collection of work-code models; Clone builds a new list holding the same items, and FindByCode
 * returns the first model with a matching code, or null.
 */
using System.Collections.Generic;
using System.Linq;

namespace TimeClockAdmin.Model
{
    public class WorkCodeModelList : ModelListBase<WorkCodeModel>
    {
        public WorkCodeModelList(IEnumerable<WorkCodeModel> list) : base(list) { }
        public WorkCodeModelList() : base() { }

        public override WorkCodeModelList Clone() => new WorkCodeModelList(this);

        public WorkCodeModel FindByCode(int code) => this.FirstOrDefault(c => c.Code == code);
    }
}
