namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Pairs the reference an object had before loading with the reference that replaces it.
    /// </summary>
    public struct RecoveryObjectStruct
    {
        public IBDObjectReference PrevObjectRef { get; set; }

        public IBDObjectReference NewObjectRef { get; set; }

        /// <summary>
        /// Why the reference could not be restored; empty when it can be
        /// </summary>
        public string Error { get; set; }
    }
}
