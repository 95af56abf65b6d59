/*
 * Attribute that marks a member and carries an integer Order.
 */
using System;

namespace QUARATOR.BankProduct.Product
{
    public class IsCollectionPropertyAttribute : Attribute
    {
        public int Order { get; set; }
    }
}
