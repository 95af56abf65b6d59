/*
 * Code-behind whose only behavior is the constructor calling InitializeComponent to build the
 * control from its XAML markup, on an RContentControl base.
 */
using System.Windows;
using System.Windows.Media.Animation;
using QUARATOR.Core;

using Utility = QUARATOR.Core.RMesaTable;
using QUARATOR.ReportGeneration;

namespace QUARATOR.View.TypeManager
  {
  /// <summary>
  /// Interaction logic for TransitionEditorWindow.xaml
  /// </summary>
  public partial class TransitionEditorWindow : QUARATOR.View.Core.RContentControl
    {
    public TransitionEditorWindow()
      {
      InitializeComponent();
      }
    }
  }
