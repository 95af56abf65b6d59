namespace QUARATOR.Common
{
    /// <summary>
    /// Access mode of an object. Edit is zero, so it is also the default value.
    /// </summary>
    public enum ObjectUsingMode { Edit = 0, View = 1,
        // Other names under which the callers use the same modes
        New = Edit, Edited = Edit, Editing = Edit, EditSave = Edit, ReadWrite = Edit, Save = Edit,
        ReadOnly = View, Read = View, READ_ONLY = View, RoMode = View, DBReadOnly = View,
        // An object bound to the object that owns it
        Link = 2,
        None = Edit, ByRefOnly = Link,
        NotSet = None,
        // Loaded for business rules only, not for editing
        BusinessRules = View,
        // The type manager editors open the object they edit on the server side
        ServerSide = Edit,
        // The mode a cancel document opens in
        License = Edit,
        // Editable modes under the names their callers use
        Default = Edit, Control = Edit, System = Edit, Simple = Edit,
        // Read through the object manager, not edited
        UsingObjectManager = View,
        // A type manager object taken into an overloader to be edited and saved
        TypeDefinition = Edit
    }
}
