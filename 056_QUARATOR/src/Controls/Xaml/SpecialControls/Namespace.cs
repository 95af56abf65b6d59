// The namespace of the property comparison control, whose view the build lacks; the report list
// imports it and uses no type from it, so it is declared here, empty, for that import to resolve.
namespace QUARATOR.Controls.Xaml.SpecialControls { }
