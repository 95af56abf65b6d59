/*
 * Holds one x06 row's integer id and SQL text as filled by AlgFormationFiles; it does no work
 * itself.
 */
using System.Windows.Forms;
using System.Data.OleDb;
using System.Security.Cryptography;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;
using Oracle.DataAccess.Client;
using QUARATOR.RBase;


namespace TreeProject
{
 public class ConcreteFiles
  {
  private int code;
    private string query;

    public int Code { get { return code; } set { code = value; } }
    public string Query { get { return query; } set { query = value; } }
  }
}
