/*
 * A card group whose online parameters are set separately, adding a read-only flags value for
 * which parameters changed and a call to mark the group as new.
 */
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Documents.Serialization;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using QUARATOR.Business.Core.SmartBinding;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Validation;

namespace QUARATOR.Business.Card
{
  public interface ICardGroupSeparateParameters : ICardGroup
  {
    RCardOnlineParametersEnableFlags ChangeParameterFlag
    {
      get;
    }

    /// <summary>
    /// Takes nothing and returns nothing, so the whole reset happens inside the implementing
    /// object.
    /// </summary>
    void SetAsNew();
  }

}
