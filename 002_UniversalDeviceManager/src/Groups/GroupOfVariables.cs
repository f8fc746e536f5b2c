/*
 * An ordered, named and optionally masked collection of slave variables, exposed as IList and
 * IReadOnlyList. Every list operation is forwarded to one private List. Access codes come from
 * AGroupAccess. Lookups by mask return the first match or null. Reset is passed on to every
 * member. Clone makes a shallow copy that shares the list with the source until NewVariableList
 * gives the copy its own list, as AutoUpdatingGroup does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.Extensions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Groups
{
    public class GroupOfVariables : AGroupAccess, IList<ASlaveVariable>, IReadOnlyList<ASlaveVariable>, ICloneable
    {
        private List<ASlaveVariable> _variables;

        public string Name { get; set; }

        /// <summary>
        /// Set only by the mask-taking constructors; stays 0 otherwise.
        /// </summary>
        public uint Mask { get; private set; }

        public GroupOfVariables(uint mask, string name = "") : this()
        {
            Mask = mask;
            Name = name;
        }

        public GroupOfVariables(string name = "") : this()
        {
            Name = name;
        }

        /// <summary>
        /// The name comes from the enum value's description through the GetDescription extension.
        /// </summary>
        public GroupOfVariables(Enum groupType) : this()
        {
            Name = groupType.GetDescription();
        }

        public GroupOfVariables(uint mask, Enum groupType) : this()
        {
            Mask = mask;
            Name = groupType.GetDescription();
        }

        public GroupOfVariables()
        {
            _variables = new List<ASlaveVariable>();
        }

        #region IList<ASlaveVariable>

        public int IndexOf(ASlaveVariable item)
        {
            return _variables.IndexOf(item);
        }

        public void Insert(int index, ASlaveVariable item)
        {
            _variables.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _variables.RemoveAt(index);
        }

        public void Add(ASlaveVariable item)
        {
            _variables.Add(item);
        }

        public void Clear()
        {
            _variables.Clear();
        }

        public bool Contains(ASlaveVariable item)
        {
            return _variables.Contains(item);
        }

        public void CopyTo(ASlaveVariable[] array, int arrayIndex)
        {
            _variables.CopyTo(array, arrayIndex);
        }

        public int Count => _variables.Count;
        /// <summary>
        /// Always false, so callers may add, insert and remove members.
        /// </summary>
        public bool IsReadOnly => false;
        public bool Remove(ASlaveVariable item)
        {
            return _variables.Remove(item);
        }

        public ASlaveVariable this[int index]
        {
            get => _variables[index];
            set => _variables[index] = value;
        }

        public IEnumerator<ASlaveVariable> GetEnumerator()
        {
            return _variables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Compares each member's nullable Mask with the argument. A null Mask never matches,
        /// duplicate masks resolve to the earliest member, and no match returns null.
        /// </summary>
        public ASlaveVariable GetVariable(uint mask)
        {
            return _variables.FirstOrDefault(r => r.Mask == mask);
        }

        /// <summary>
        /// The == here is resolved on ASlaveVariable and compares references. Contains goes through
        /// List.Contains and so through Equals.
        /// </summary>
        public bool IsExisting(ASlaveVariable variable)
        {
            return _variables.Any(r => r == variable);
        }

        public void Reset()
        {
            foreach (var variable in _variables)
            {
                variable.Reset();
            }
        }

        /// <summary>
        /// Adopts the caller's list as storage rather than copying it, so later changes through
        /// either reference show in both.
        /// </summary>
        internal void NewVariableList(List<ASlaveVariable> variables)
        {
            _variables = variables;
        }

        /// <summary>
        /// Clones the current object.
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // Shallow copy: the clone shares _variables with this group, so Add or Remove on one
            // affects both until NewVariableList is called on the clone.
            return this.MemberwiseClone();
        }
    }
}
