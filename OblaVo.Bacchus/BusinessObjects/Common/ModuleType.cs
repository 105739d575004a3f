namespace OblaVo.Bacchus.BusinessObjects.Common
{
	/// <summary>
	/// The product's modules; the IDs the module, event and watch lists give. Module 0 is "General".
	/// </summary>
	public enum ModuleType
	{
		Incidents = 1,
		ERO = 2,
		Order = 3,
		IncidentsHelp = 4,
		CriticalityMatrix = 5,
		Administration = 6,
		Configuration = 7,
		ConfigurationHelp = 8,
		Measures = 9,
		ImprovementPlan = 10,
		Registry = 11,
		IncidentPlugin = 12,
		ERODuplication = 13,
		ERODPPlugin = 14,
		Meta = 15
	}
}
