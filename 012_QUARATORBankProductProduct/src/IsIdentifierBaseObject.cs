/*
 * Attribute with no members; it carries only its presence on a target.
 */
using System;

namespace QUARATOR.BankProduct.Product
{
    public class IsIdentifierBaseObject : Attribute
    {
    }
}
