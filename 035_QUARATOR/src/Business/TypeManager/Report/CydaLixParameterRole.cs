namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Special meanings a report parameter can have in the query; see IParameterMetaData.Role.
    /// </summary>
    public enum CydaLixParameterRole
    {
        None = 0,
        ObjectID = 1,
        TypeID = 2,
        /// <summary>
        /// Marks the sign parameter returned by IReportHelper.GetSignReportParameter.
        /// </summary>
        IsSign = 3,
        Group = 4,

        // Other names of the same roles, as the report parameters use them
        ObjectType = TypeID,
        Sign = IsSign,
        SignParameter = IsSign,
        NormalParameter = None,

        // Roles of the foundation and of a function parameter; their database codes are not given in the code
        Foundation = 5,
        Function = 6,
        // A parameter that holds a condition operation; its database code is not given in the code
        ConditionOperation = 7,
        // A sign of a multi-row parameter; its database code is not given in the code
        IsMark = 8,
        // The hierarchy parameter that the parameter form shows above all others, as the form builders use it
        HierarhyParameter = Group,
        Created = HierarhyParameter,
    }
}
