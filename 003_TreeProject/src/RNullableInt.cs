using System;

namespace TreeProject
{
    /// <summary>
    /// An int that can be marked empty, for a record field read as NULL.
    /// Assigning a value clears the mark; IsNull = true sets it.
    /// </summary>
    public class RNullableInt
    {
        private int val;
        private bool isnull;

        public int value
        {
            get { return this.val; }
            set
            {
                this.val = value;
                this.isnull = false;
            }
        }

        public bool IsNull
        {
            get { return this.isnull; }
            set { this.isnull = value; }
        }
    }
}
