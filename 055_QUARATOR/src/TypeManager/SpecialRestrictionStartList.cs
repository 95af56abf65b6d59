/*
 * Declares the two database reads behind the special-restrictions editor and the row model it
 * edits. SpecialRestrictionStartList reads the available categories and values for a type.
 * LoadStartColl reads the selections already stored for a type and INCD value.
 * SpecialRestrictionsWindow turns the rows of both into SpecialRestrictionsItem objects.
 */
using QUARATOR.Business.TypeManager;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Base;
using QUARATOR.Core.DataBase;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager
{
    #region Запрос списка специальных уточнений объекта
    /// <summary>
    /// The attribute binds this read to the TYPE_MANAGER.getAllSpecialRestrictions stored
    /// procedure, with nTypeID tagged as its service property; the window reads the rows as CODE,
    /// TEXT and ATTR columns.
    /// </summary>
    [RReadCollection(@"TYPE_MANAGER.getAllSpecialRestrictions", Method = RReadMethod.StoredProcedure,
        AutoAddErrorParam = false)]
    public class SpecialRestrictionStartList : RCollectionServiceAdapter
    {
        public SpecialRestrictionStartList(decimal nTypeID)
        {
            this.nTypeID = nTypeID;
        }

        #region Параметры

        [RServiceProperty("nTypeID")]
        decimal nTypeID { get; set; }
        #endregion
    }
    #endregion

    #region Запрос начального списка специальных уточнений
    /// <summary>
    /// Returns the same CODE, TEXT and ATTR columns, but the window parses all three as integers:
    /// category code, value code and a 0 to 3 visibility and requirement flag.
    /// </summary>
    [RReadCollection("TYPE_MANAGER.getCurrSpecialRestrictions", Method = RReadMethod.StoredProcedure, AutoAddErrorParam = false)]
    public class LoadStartColl : RCollectionServiceAdapter
    {
        public LoadStartColl(decimal nTypeID, decimal nINCD)
        {
            this.nINCD = nINCD;
            this.nTypeID = nTypeID;
        }


        [RServiceProperty("nTypeID")]
        decimal nTypeID { get; set; }

        [RServiceProperty("nINCD")]
        decimal nINCD { get; set; }
    }
    #endregion
    #region Модель
    //Модель для сбора данных в лист 
    public class SpecialRestrictionsItem : QUARATOR.Business.TypeManager.ISpecialRestrictionsItem
    {
        /// <summary>
        /// idCat goes to RECT and idVal to RECV; Visible, Required and REFL start at their defaults
        /// and are filled in later by the window.
        /// </summary>
        public SpecialRestrictionsItem(long nMBST,
                                       int nINCD,
                                       int idCat,
                                       int idVal,
                                       string nameCat,
                                       string nameVal)
        {
            this.MBST = nMBST;
            this.INCD = nINCD;
            this.RECV = idVal; //значения
            this.RECT = idCat; //категории
            this.nameVal = nameVal;
            this.nameCat = nameCat;
        }
        public long MBST { get; set; } //ид типа
        public int INCD { get; set; } //ИД проводки
        public int RECV { get; set; } //код значения
        public int RECT { get; set; } //код категории
        public string nameCat { get; set; }//имя код категории
        public string nameVal { get; set; }//имя код значения
        public int REFL { get; set; } //0 если видимо = false и требовалось = false, 
                                      //1 если видимо = true и требовалось = false, 
                                      //2 если видимо = false и требовалось = true, 
                                      //3 если видимо = true и требовалось = true
        public bool Visible { get; set; }
        /// <summary>
        /// REFL is derived from these two flags when the window closes: Visible counts 1 and
        /// Required counts 2, so Visible false with Required true gives 2.
        /// </summary>
        public bool Required { get; set; }
    }
    #endregion
}
