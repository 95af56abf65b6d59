using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.Address;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Параметр для условия правила схемы работ.
    /// </summary>
    /// <example>
    /// Например объект календарь можно добавить параметр [calendar], и его значения 
    /// </example>
    [RLoadProcedure("DUMMY", AutoAddErrorParam = false)]
    public class RScheduleConditionParameter : RBaseObject, IScheduleConditionParameter
    {
        /// <summary>
        /// Конструктор, создает условие с параметрами
        /// </summary>
        /// <param name="shortName">Короткое имя параметра</param>
        /// <param name="name">Длинное имя параметра</param>
        /// <param name="type">Тип параметра</param>
        public RScheduleConditionParameter(string shortName, string name, RScheduleConditionParameterTypes type)
        {
            this.Name = name;
            // The property is named ShotName; the constructor puts the short name there.
            this.ShotName = shortName;
            this.Type = type;        
        }

        string name;
        /// <summary>
        /// Длинное имя параметра
        /// </summary>
        public string Name
        {
            get
            { 
                CheckLoad();
                // Null becomes an empty string, so Name never returns null.
                if (string.IsNullOrEmpty(name)) name = string.Empty;
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }


        string shortName;
        /// <summary>
        /// Короткое имя параметра для использования в шаблоне
        /// </summary>
        public string ShotName
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(shortName)) shortName = string.Empty;
                return shortName;
            }
            set
            {
                shortName = value;
                RaisePropertyChanged(() => ShotName);
            }
        }

        RScheduleConditionParameterTypes type;
        /// <summary>
        /// Тип параметра
        /// </summary>
        public RScheduleConditionParameterTypes Type
        {
            get
            {
                CheckLoad();
                return type; 
            }
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
            }
        }


        Dictionary<string,string> values;
        /// <summary>
        /// Словарь возможных значений
        /// </summary>
        /// <example>
        /// Для календаря:
        /// key="1", value="Календарь работников вычислительного оборудования сО"
        /// key="2", value="Календарь работников передачи данных"
        /// "3", "Календарь работников эксплуатации ЛВС"
        /// "4", "Календарь работников отдела сопровождения системы информационной безопасности" 
        /// "5", "Календарь работников поддержки операционных систем" 
        /// "6", "Календарь работников поддержки почтовых систем" 
        /// "7", "Календарь работников СУБД Oracle" 
        /// "8", "Календарь работников 1С" 
        /// "9", "Календарь администраторов" 
        /// </example>
        public Dictionary<string, string> Values
        {
            get
            {
                // Created on first access and filled by callers; the dictionary is returned by
                // reference, so changes made by a caller are kept.
                if (values == null)
                    values = new Dictionary<string, string>();
                return values; 
            }
        }

        /// <summary>
        /// Проверка, имеет ли ипараметр предопределенные значения
        /// </summary>
        public bool HasValues
        {
            get 
            {
                CheckLoad();
                // True only after at least one value has been added to Values.
                return Values.Count > 0;  
            }
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            //Ничего нет
        }
    }

    
}
