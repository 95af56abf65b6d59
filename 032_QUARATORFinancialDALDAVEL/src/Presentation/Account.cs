/*
 * Wraps an IAccount in an RBaseObject that raises a change notice whenever the wrapped account is
 * replaced, including in the constructor, which assigns through the setter; the collection type
 * holds these wrappers.
 */
using QUARATOR.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

public class AccountViewer : RBaseObject
{
    private IAccount account;

    public AccountViewer(IAccount account)
    {
      this.Account = account;
    }

    public IAccount Account
    {
      get
      {
        return this.account;
      }
      set
      {
        this.account = value;
        this.RaisePropertyChanged<IAccount>((System.Linq.Expressions.Expression<System.Func<IAccount>>) (() => this.Account));
      }
    }
}

public class AccountViewerCollection : RBaseObjectCollection<AccountViewer>
{
}
