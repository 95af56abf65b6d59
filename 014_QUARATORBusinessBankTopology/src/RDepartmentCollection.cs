/*
 * Loads department rows from the database into lists of department objects. Each loader adds
 * filters to RDepartment.SQLStatement_Select, takes a provider from the environment's
 * save-provider pool and reads the whole result into a DataTableReader. For each row it gets the
 * department object for the t28owid value from RDepartment.GetDepartment, and fills it from the
 * row only when it is not loaded yet. The static DepartmentsCollection property builds and loads
 * one full collection on first use, then returns that same instance on every later read.
 */
namespace QUARATOR.Business.BankTopology
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using Common;
  using System.Linq;


  public class RDepartmentCollection : List<IDepartment>
  {
    /// <summary>
    /// Cache behind DepartmentsCollection. It stays null until the first read of that property
    /// succeeds.
    /// </summary>
    private static RDepartmentCollection m_hashDepartments;

    public static RDepartmentCollection DepartmentsCollection
    {
      get
      {
        // Works on a local copy and stores it only after Load returns, so if Load throws the field
        // stays null and the next read tries again.
        RDepartmentCollection departments = m_hashDepartments;
        if (departments == null)
        {
          departments = new RDepartmentCollection();
          departments.Load();
          m_hashDepartments = departments;
        }
        return departments;
      }
    }

    public RDepartmentCollection()
    {
    }

    public RDepartmentCollection(IEnumerable<IDepartment> coll)
      : base(coll)
    {
    }

    /// <summary>
    /// The borrowed provider is returned to the pool in the finally block, even when loading
    /// throws.
    /// </summary>
    public void Load()
    {
      var connection = REnvironment.Current.SaveProviderPool.GetProvider();
      try
      {
        this.Load(connection);
      }
      finally
      {
        REnvironment.Current.SaveProviderPool.ReleaseProvider(connection);
      }
    }

    public virtual void Load(IRSaveProvider pConnection)
    {
      // No extra filter is added here, so every row the base select returns is loaded, sorted by
      // owid and then by the three parent columns.
      string sql = RDepartment.SQLStatement_Select + " ORDER BY t28owid, t28paro, t28par1, t28par2";
      var command = new RBaseCommand(sql);
      using (var reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
      {
        RDepartment department;
        decimal ObjID;
        using (var dataTableReader = new DataTableReader(reader.FetchInDataTable(int.MaxValue)))
          while (dataTableReader.Read())
          {
            ObjID = Convert.ToDecimal(dataTableReader["t28owid"]);
            // An object whose IsLoad is already true keeps its current data, and the row is not
            // applied to it.
            department = RDepartment.GetDepartment(ObjID);
            if (!department.IsLoad)
            {
              department.Load(dataTableReader);
            }
            // Nothing clears the list first, so calling Load twice on the same instance adds every
            // department a second time.
            this.Add(department);
          }
      }
    }

    public IDepartment Find(decimal p_nOWID)
    {
      // First throws InvalidOperationException when no element has that ID. It never returns null.
      return this.First<IDepartment>(p => p.ID == p_nOWID);
    }

    public IList<IDepartment> GetFilialChildDepartments(IDepartment filialDepartment)
    {
      // Narrows the base select to the listed T28OWST codes, to rows that INITSUBJ.isVisibleE
      // reports as 1, and to rows whose T28PAR1 equals the given department's ID. ORDER BY 1 sorts
      // by the first selected column.
      string sql = RDepartment.SQLStatement_Select +
                   " AND T28OWST in (130,131,132,133)" +
                   " AND INITSUBJ.isVisibleE(T28OWID, 1) = 1" +
                   " AND T28PAR1 = :nPAR1 ORDER BY 1";
      IList<IDepartment> departments = new List<IDepartment>();
      RBaseCommand command = new RBaseCommand(sql);
      // A null filialDepartment throws here, before any provider is taken.
      command.Parameters.Add("nPAR1", filialDepartment.ID);
      // This provider is disposed by the using block rather than passed to ReleaseProvider as in
      // Load().
      using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        using (var reader = connection.ExecuteReader(command.SQL, command.Parameters))
        {
          RDepartment department;
          decimal objId;
          using (var dataTableReader = new DataTableReader(reader.FetchInDataTable(int.MaxValue)))
          {
            while (dataTableReader.Read())
            {
              objId = Convert.ToDecimal(dataTableReader["t28owid"]);
              department = RDepartment.GetDepartment(objId);
              if (!department.IsLoad)
              {
                department.Load(dataTableReader);
              }
              departments.Add(department);
            }
          }
        }
      }
      // Returns a new list on each call, and an empty list when no row matches. The result is not
      // cached.
      return departments;
    }

    public IList<IDepartment> GetSettlementBankDepartments()
    {
      // Keeps only the first two of the status codes used for filial children and has no parent
      // filter, so it covers every visible row with those codes.
      string sql = RDepartment.SQLStatement_Select +
                   " AND T28OWST in (130,131)" +
                   " AND INITSUBJ.isVisibleE(T28OWID, 1) = 1" +
                   " ORDER BY 1";
      IList<IDepartment> departments = new List<IDepartment>();
      RBaseCommand command = new RBaseCommand(sql);
      using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        using (var reader = connection.ExecuteReader(command.SQL, command.Parameters))
        {
          RDepartment department;
          decimal objId;
          using (var dataTableReader = new DataTableReader(reader.FetchInDataTable(int.MaxValue)))
          {
            while (dataTableReader.Read())
            {
              objId = Convert.ToDecimal(dataTableReader["t28owid"]);
              department = RDepartment.GetDepartment(objId);
              if (!department.IsLoad)
              {
                department.Load(dataTableReader);
              }
              departments.Add(department);
            }
          }
        }
      }
      return departments;
    }

  }
}
