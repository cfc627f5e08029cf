namespace Storage.Dynamic
{
    /// <summary>
    /// Layout of an extent on a dynamic disk
    /// </summary>
    public enum ExtentLayoutName : byte
    {
        /// <summary>
        /// Striped layout
        /// </summary>
        Stripe = 1,

        /// <summary>
        /// Concatenated layout
        /// </summary>
        Concatenated = 2,

        /// <summary>
        /// RAID-5 layout
        /// </summary>
        RAID5 = 3
    }
}
