namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Clone is shallow: Tag, Mask and other references are shared with the copy.
    /// </summary>
    public abstract class AVariable
    {
        public uint? Mask;                  // Mask of variable, can be nullabled

        public string Name;                 // Name of variable

        public string Description;          // Description of variable

        public TransactionResult LastTransactionResult;

        public object Tag;

        public virtual bool IsLoaded { get; set; }

        /// <summary>
        /// Clones the current object.
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public virtual void Reset()
        {
            LastTransactionResult = TransactionResult.Undefined;
        }
    }
}
