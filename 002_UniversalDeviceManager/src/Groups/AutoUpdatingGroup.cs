/*
 * A variable group that can be flagged for automatic updating and carries an update callback. It
 * can report whether any member has auto-update enabled, and it can build a copy of the group
 * holding only those members.
 */
using System.Linq;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Groups
{
    public class AutoUpdatingGroup : GroupOfVariables
    {
        public UpdatingGroupDLG CallBackUpdate;

        public bool UpdateEnabled;

        public AutoUpdatingGroup(string name = "") : base(name)
        {
        }

        public bool IsVaruableAutoUpdate()
        {
            return this.Any(r => r.AutoUpdateEnabled);
        }

        public GroupOfVariables GetAutoUpdateGroup()
        {
            // MemberwiseClone keeps the runtime type and copies name, mask, codes and callback,
            // but shares this group's list. Swapping in a new list below leaves this group's
            // members untouched, though the variables themselves are shared.
            GroupOfVariables gv = this.Clone() as GroupOfVariables;

            var list = this.Where(r => r.AutoUpdateEnabled).ToList();

            gv.NewVariableList(list);

            return gv;
        }
    }
}
