/*
 * A WPF content control that shows one legal-entity client: its legal address, registration codes
 * and bank block. Setting the Client dependency property runs a coerce callback. That callback
 * caches the client in a field and raises change notifications, so bindings inside InerGrid read
 * the fresh values. The legal address is found lazily on first read and cached until the next
 * client arrives.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Address;
using QUARATOR.Business.Legal;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
  /// <summary>
  /// Interaction logic for LegalClient.xaml
  /// </summary>
  public partial class LegalClient : RObservableContentControl
  {
    public LegalClient()
    {
      this.InitializeComponent();
      // Bindings inside the grid resolve against this control's own properties, such as
      // LegalAddress and VisibilBankInfo.
      InerGrid.DataContext = this;
    }

    #region строительный материал
    RLegal u_client;

    /// <summary>
    /// Registered under the name "Client", which matches the CLR wrapper below rather than this
    /// field's name.
    /// </summary>
    public static readonly DependencyProperty LegalClientProperty =
        DependencyProperty.Register("Client", typeof(RLegal), typeof(LegalClient), new FrameworkPropertyMetadata() { CoerceValueCallback = pr_ClientSet });

    public RLegal _client
    {
      get
      {
        if (u_client != null)
          return u_client;
        else
          return null;
      }
    }

    RAddress u_address;

    public RLegal Client
    {
      get { return (RLegal)GetValue(LegalClientProperty); }
      set { SetValue(LegalClientProperty, value); }
    }

    /// <summary>
    /// Only a non-null RLegal reaches the instance handler, so setting Client to null leaves the
    /// previously cached client displayed; the value itself is returned unchanged.
    /// </summary>
    private static object pr_ClientSet(DependencyObject d, object value)
    {
      RLegal P = value as RLegal;
      if (P != null)
      {
        LegalClient FW = d as LegalClient;
        if (FW != null)
        {
          FW.pr_ClentSet(P);
        }
      }
      return value;
    }
    #endregion строительный материал
    public RAddress LegalAddress
    {
      get
      {
        // Rescans on each read while no match has been cached, so a client with no matching
        // address yields null each time.
        if (u_address == null)
        {
          if (_client != null)
          {
            foreach (RAddress item in _client.Addresses)
            {
              // The first address whose type has OwnerType 99 wins; later matches are ignored.
              if (item.AddressType != null && (item.AddressType.OwnerType == 99))
              {
                u_address = item;
                return u_address;
              }
            }
          }
        }
        return u_address;
      }
    }


    public Visibility VisibilBankInfo
    {
      get
      {
        // Visible only when a client is set and it has a Bank.
        if (_client != null && u_client.Bank != null)
          return Visibility.Visible;
        return Visibility.Collapsed;
      }
    }


    void pr_ClentSet(RLegal client)
    {
      u_client = client;
      RaisePropertyChanged<RLegal>(() => _client);
      RaisePropertyChanged<Visibility>(() => VisibilBankInfo);
      RaisePropertyChanged<string>(() => _client.Name);
      // Clearing the cache before raising LegalAddress makes the getter rescan the new client's
      // addresses instead of returning the old one.
      u_address = null;
      RaisePropertyChanged<RAddress>(() => LegalAddress);
      RaisePropertyChanged<string>(() => _client.RussianGovernmentRegistrationNumber);
      RaisePropertyChanged<string>(() => _client.CodeOfRegistration);
      RaisePropertyChanged<string>(() => _client.INN);
      RaisePropertyChanged<string>(() => _client.CodeOfForeignOrganization);
    }
  }
}
