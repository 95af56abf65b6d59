using System;
using System.Windows.Markup;
using QUARATOR.ViewModel.Core;
using System.Windows;
namespace QUARATOR.View.Core
{
    /// <summary>
    /// Método que crea la View.
    /// </summary>
    /// <returns></returns>
    public delegate IView CreateViewHandler();
    /// <summary>
    /// Deletate que obtiene el objeto que puede manejar los sub-elementos que tiene un Panel.
    /// </summary>
    /// <returns></returns>
    public delegate IAddChild GetChildContainerHandler();
    /// <summary>
    /// Delegate que obtiene el DataContext de la RView.
    /// </summary>
    /// <returns>Retorna el ViewModel actual del DataContext</returns>
    public delegate IViewModel GetDataContextDelegate();
    /// <summary>
    /// Delegate para acceder a un valor <see cref="bool"/> del ViewModel.
    /// </summary>
    /// <param name="value">Valor a establecer</param>
    public delegate void SetBooleanDelegate(bool value);
    /// <summary>
    /// Delegate que establece el DataContext de la RView.
    /// </summary>
    /// <param name="value">ViewModel</param>
    public delegate void SetDataContextDelegate(IViewModel value);
}
