namespace QUARATOR.Common
{
	/// <summary>
	/// Параметр контекста исполнения операции, подставляемый в процедуры сохранения
	/// </summary>
	public enum RContextParameter
	{
		EMID,
		ODDT,
		OFID,
		OPID,
		OWID,
		PHID,
		SEID
	}
}
