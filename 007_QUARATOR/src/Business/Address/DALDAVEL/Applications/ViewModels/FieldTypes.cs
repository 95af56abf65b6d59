/*
 * Fixed list of the two template row types: code "A" for a field and "D" for a separator. These
 * are the same codes that FieldTypeConverter turns into text.
 */
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Interface.SQLBuilder;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    public class FieldTypes : List<TypeContent>
    {
        public FieldTypes() : base()
        {
            
            this.Add(new TypeContent("A", "Поле"));
            this.Add(new TypeContent("D", "Разделитель"));
        }
    }
}
