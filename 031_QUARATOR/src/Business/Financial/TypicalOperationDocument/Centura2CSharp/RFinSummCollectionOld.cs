using System.ComponentModel;

using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Financial.Internal.Service;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
  /// <summary>Предоставляет коллекцию объектов <see cref="RFinSummOld">учетной цены</see></summary>
  internal class RFinSummCollectionOld : RBaseObjectCollection<RFinSummOld>
  {
    #region Members

    /// <summary>
    /// This stays null when the ID-only or parameterless constructor is used, so loaded prices then
    /// get a null base document.
    /// </summary>
    private RFinancialAccountingSxema _baseDocument;
    private long _baseDocumentID;

    #endregion

    #region Constructors

    /// <summary>Создает новый экземпляр класса <see cref="RFinSummCollectionOld">RFinSummCollectionOld</see></summary>
    /// <param name="baseDocument">Базовый бухгалтерский документ, которому принадлежит коллекция учетных цен</param>
    public RFinSummCollectionOld(RFinancialAccountingSxema baseDocument)
      : base()
    {
      // baseDocument must not be null, because its BalanceBaseID is read at once.
      _baseDocument = baseDocument;
      _baseDocumentID = baseDocument.BalanceBaseID;
      // A new document has nothing stored yet, so loading is skipped and the collection starts
      // empty.
      if (!(baseDocument.New))
        LoadSumm();
    }

    /// <summary>Создает новый экземпляр класса <see cref="RFinSummCollectionOld">RFinSummCollectionOld</see></summary>
    public RFinSummCollectionOld()
      : base()
    {
    }

    /// <summary>Создает новый экземпляр класса <see cref="RFinSummCollectionOld">RFinSummCollectionOld</see></summary>
    /// <param name="baseDocumentID">Уникальный идентификатор базового бухгалтерского документа, которому принадлежит коллекция учетных цен</param>
    public RFinSummCollectionOld(long baseDocumentID)
    {
      // This path always loads from the database, whatever the ID.
      _baseDocumentID = baseDocumentID;
      LoadSumm();
    }

    #endregion

    #region Private Methods

    /// <summary>Заполняет коллекцию данными из базы данных</summary>
    private void LoadSumm()
    {
      var service = new RTypicalSummasLoadService(_baseDocumentID);

      // The provider and the reader are both disposed when the read ends, even if Load throws.
      // Rows are added in the order the reader returns them.
      using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
      using (IRDataReader reader = (IRDataReader)service.GetDataReader(provider))
      {
        while (reader.Read())
        {
          RFinSummOld summ = new RFinSummOld(_baseDocument);
          summ.Load(reader);
          Add(summ);
        }
      }
    }

    #endregion

    #region Public Methods

    /// <summary>Выполняет поиск учетной цены по ее названию</summary>
    /// <param name="summName">Название учетной цены</param>
    /// <returns>Учетная цена</returns>
    public RFinSummOld FindByName(string summName)
    {
      RFinSummOld result = null;
      for (int i = 0; i < Count; i++)
      {
        // The name is matched without regard to case, and the first match is returned, so later
        // duplicates are never found. Deleted entries are not skipped here.
        if (string.Compare(summName, this[i].Name, true) == 0)
        {
          result = this[i];
          break;
        }
      }
      return result;
    }

    #endregion

    /// <summary>Создает "вид" коллекции учетных цен</summary>
    /// <returns>Вид коллекции</returns>
    protected override ICollectionView VirtCreateView()
    {
      // The view puts base prices first and then sorts by name; deleted prices are hidden.
      return new RBaseObjectNonDeletedCollectionView(this)
        {
          SortDescriptions = { 
            new SortDescription("IsBase", ListSortDirection.Descending),
            new SortDescription("Name", ListSortDirection.Ascending)
          }
        };
    }
  }
}
