using System;
namespace TreeProject
{
    /// <summary>
    /// Represents nullable string .Net type.
    /// In some cases using this type is more convenient then Nullable type(Nullable(String)).
    /// For example workin with Record containing this field.
    /// </summary>
    internal class RNullableString
    {
        private string val;
        private bool isnull;

        /// <summary>
        /// Reading gives null only after null was assigned; val then holds "" instead.
        /// </summary>
        public string value
        {
            get
            {
                if (!isnull)
                    return this.val;
                else
                    return null;
            }
            set
            {
                // Assigning null sets the flag and stores "" so val itself is never null.
                if (value == null)
                {
                    this.val = "";
                    this.isnull = true;
                }
                else
                {
                    this.val = value;
                    this.isnull = false;
                }

            }
        }
    }
}
